/*
 * Clones a template dialog held by AquariumGameManager with four choices: all, objects, fish and
 * cancel. Each button runs its own callback, destroys the clone, clears the shared open flag and
 * plays sound effect 2.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using MoreMountains.Tools;
using System;

public class ResetObjectMessageWindow : MonoBehaviour
{
    public TextMeshProUGUI messageText;

    public Button allButton;

    public Button objectButton;

    public Button fishButton;

    public Button noButton;

    /// <summary>
    /// A separate static flag from MessageWindow's. Play sets it and any of the four buttons clears
    /// it.
    /// </summary>
    public static bool CurrentOpenWindow;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public static void Play(Action all, Action obj, Action fish, Action no)
    {
        // Play sets no message text, so the clone shows whatever text the template holds.
        var mw = Instantiate(MMSingleton<AquariumGameManager>.Instance.baseResetObjectMessageWindow, MMSingleton<AquariumGameManager>.Instance.baseResetObjectMessageWindow.transform.parent);

        mw.gameObject.SetActive(true);

        mw.allButton.onClick.AddListener(() =>
        {
            all?.Invoke();
            Destroy(mw.gameObject);
            CurrentOpenWindow = false;

            MMSingleton<SoundManager>.Instance.PlaySe(2);
        });

        // Fish is wired before objects here, but each button only triggers its own callback, so
        // the order has no effect.
        mw.fishButton.onClick.AddListener(() =>
        {
            fish?.Invoke();
            Destroy(mw.gameObject);
            CurrentOpenWindow = false;

            MMSingleton<SoundManager>.Instance.PlaySe(2);
        });

        mw.objectButton.onClick.AddListener(() =>
        {
            obj?.Invoke();
            Destroy(mw.gameObject);
            CurrentOpenWindow = false;

            MMSingleton<SoundManager>.Instance.PlaySe(2);
        });

        mw.noButton.onClick.AddListener(() =>
        {
            no?.Invoke();
            Destroy(mw.gameObject);
            CurrentOpenWindow = false;

            MMSingleton<SoundManager>.Instance.PlaySe(2);
        });

        // The flag is set last, after all four listeners are attached.
        CurrentOpenWindow = true;
    }
}
