using UnityEngine;
using MoreMountains.Tools;
using UnityEngine.EventSystems;
using TMPro;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Localization.Tables;

public class ButtonSEPlayer : MonoBehaviour
{
    public AudioClip se;

    // Start is called before the first frame update
    void Start()
    {
        GetComponent<Button>().onClick.AddListener(Play);
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void Play()
    {
        MMSingleton<SoundManager>.Instance.PlaySe(se, 0.3f);
    }
}
