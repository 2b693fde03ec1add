/*
 * Drives lighting from the clock every frame. The time of day, real or taken from the debug hour,
 * minute and second, becomes a fraction of a day from 0 to 1. That fraction samples the main
 * light's colour gradient and intensity curve, each extra light's own pair, and the skybox tint
 * gradient. Skybox materials switch only when the hour rises past the previous frame's hour, while
 * SetSkyBox picks one directly from the current real hour. The debug sliders write the debug
 * fields, which take effect only while DebugFlag is set.
 */
using System;
using System.Collections.Generic;
using MoreMountains.Tools;
using UnityEngine;
using UnityEngine.UI;

public class RealTimeLightingManager : MMSingleton<RealTimeLightingManager>
{
    public Light MainLight;
    public AnimationCurve LightCurve;
    public Gradient LightColorGradient;
    public bool DebugFlag = false;
    [Range(0, 23)] public int DebugHour;
    [Range(0, 59)] public int DebugMinute;
    [Range(0, 59)] public int DebugSecond;
    public Slider DebugHourSlider;
    public Slider DebugMinuteSlider;
    public Slider DebugSecondSlider;

    /// <summary>
    /// Not serialized, so it starts as a default Gradient and cannot be set from the Inspector. It
    /// tints whatever material RenderSettings.skybox currently holds.
    /// </summary>
    [NonSerialized]
    public Gradient skyBoxGradient = new Gradient();

    public Material Sky1;
    public Material Sky2;
    public Material Sky3;
    public Material Sky4;

    [SerializeField] private List<RealTimeLightData> lightDatas = new List<RealTimeLightData>();

    [Serializable]
    public class RealTimeLightData
    {
        public Light targetLight;
        public AnimationCurve LightCurve;
        public Gradient LightColorGradient;
    }

    DateTime preDateTime = DateTime.Now;

    void Start()
    {
        DebugHourSlider.onValueChanged.AddListener(SetDebugHour);
        DebugMinuteSlider.onValueChanged.AddListener(SetDebugMinute);
        DebugSecondSlider.onValueChanged.AddListener(SetDebugSecond);
    }

    void Update()
    {
        DateTime now = DateTime.Now;
        int second = now.Hour * 60 * 60 + now.Minute * 60 + now.Second;

        if (DebugFlag)
        {
            second = DebugHour * 60 * 60 + DebugMinute * 60 + DebugSecond;
            now = new DateTime(now.Year, now.Month, now.Day, DebugHour, DebugMinute, DebugSecond);
        }

        // Example: 18:00:00 is 64800 seconds, so current is 64800 / 86400 = 0.75.
        float current = second / (float)(24 * 60 * 60);

        // Comparing against the previous frame's hour means a switch happens only on the frame
        // where the hour rises to 6, 11, 17 or 19. Between those frames the skybox stays whatever
        // was last assigned, and the drop from 23 to 0 never triggers a switch.
        if (Sky1 != null && preDateTime.Hour < now.Hour)
        {
            if (now.Hour == 6)
            {
                RenderSettings.skybox = Sky1;
            }
            else if (now.Hour == 11)
            {
                RenderSettings.skybox = Sky2;
            }
            else if (now.Hour == 17)
            {
                RenderSettings.skybox = Sky3;
            }
            else if (now.Hour == 19)
            {
                RenderSettings.skybox = Sky4;
            }
        }

        MainLight.color = LightColorGradient.Evaluate(current);
        MainLight.intensity = LightCurve.Evaluate(current);

        foreach (var data in lightDatas)
        {
            data.targetLight.color = data.LightColorGradient.Evaluate(current);
            data.targetLight.intensity = data.LightCurve.Evaluate(current);
        }

        RenderSettings.skybox.SetColor("_Tint", skyBoxGradient.Evaluate(current));

        preDateTime = now;
    }
    
    public void SetDebug(bool flag)
    {
        DebugFlag = flag;
    }

    public void SetDebugHour(float hour)
    {
        DebugHour = (int)hour;
    }
    public void SetDebugMinute(float minute)
    {
        DebugMinute = (int)minute;
    }
    public void SetDebugSecond(float second)
    {
        DebugSecond = (int)second;
    }

    public void SetSkyBox()
    {
        System.DateTime now = DateTime.Now;
        if(now.Hour >= 6 && now.Hour <= 10)
        {
            RenderSettings.skybox = Sky1;
        }
        else if (now.Hour >= 11 && now.Hour <= 16)
        {
            RenderSettings.skybox = Sky2;
        }
        else if (now.Hour >= 17 && now.Hour <= 18)
        {
            RenderSettings.skybox = Sky3;
        }
        else if ((now.Hour >= 19 && now.Hour <= 24) || (now.Hour >= 0 && now.Hour <= 5))
        {
            RenderSettings.skybox = Sky4;
        }
    }
}
