/*
 * Dims a skinned mesh's material colour over the day: each frame the time of day, real or the
 * lighting manager's debug time, is mapped through LightCurve, and the squared result scales the
 * starting colour.
 */
using System;
using MoreMountains.Tools;
using UnityEngine;

public class LuminousController : MonoBehaviour
{
    public Material material;
    public SkinnedMeshRenderer skinnedMeshRenderer;
    public AnimationCurve LightCurve;
    Color color;
    // Start is called before the first frame update
    void Start()
    {
        // Reading .material gives this renderer its own material instance.
        material = skinnedMeshRenderer.material;
        color = material.color;
    }

    // Update is called once per frame
    void Update()
    {
        bool debugFlag = MMSingleton<RealTimeLightingManager>.Instance.DebugFlag;
        var now = DateTime.Now;
        int second = (now.Hour * 3600 + now.Minute * 60 + now.Second);
        if (debugFlag)
        {
            second = (MMSingleton<RealTimeLightingManager>.Instance.DebugHour * 3600 + MMSingleton<RealTimeLightingManager>.Instance.DebugMinute * 60 + MMSingleton<RealTimeLightingManager>.Instance.DebugSecond);
        }
        // The day fraction runs from 0 to 1; 12:00 gives 43200 / 86400 = 0.5. A curve value of 0.5
        // squared dims the colour to a quarter, and alpha becomes 1.
        float ratio = (float)second / 86400;
        float x = Mathf.Pow(LightCurve.Evaluate(ratio), 2);
        material.color = new Color(color.r * x, color.g * x, color.b * x);
    }
}
