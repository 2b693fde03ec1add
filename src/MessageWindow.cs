/*
 * Shows a yes/no dialog by cloning a template window held by AquariumGameManager next to it. Each
 * button runs its callback, destroys the clone, clears a shared open flag and plays sound effect
 * 2. The static flag tells other code that a dialog is up.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using MoreMountains.Tools;
using UnityEngine.Events;
using System;
using UnityEngine.Localization;

public class MessageWindow : MonoBehaviour
{
    public TextMeshProUGUI messageText;

    public Button yesButton;

    public Button noButton;


    /// <summary>
    /// These text properties start empty and are not read in this class. Callers fill them and pass
    /// them as the message.
    /// </summary>
    public string ResetDataText { get => resetDataText; set => resetDataText = value; }
    public string PointGetText { get => pointGetText; set => pointGetText = value; }
    public string ResetSoilText { get => resetSoilText; set => resetSoilText = value; }
    public string ResetObjectText { get => resetObjectText; set => resetObjectText = value; }
    public string SaveMessageText { get => saveMessageText; set => saveMessageText = value; }
    public string LoadAquariumMessageText { get => loadAquariumMessageText; set => loadAquariumMessageText = value; }

    private string resetDataText = "";
    private string pointGetText = "";
    private string resetSoilText = "";
    private string resetObjectText = "";

    private string saveMessageText = "";
    private string loadAquariumMessageText = "";

    /// <summary>
    /// One static flag shared by every MessageWindow. Play sets it and any button press on any
    /// clone clears it.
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

    public static void Play(string message, Action yes, Action no, bool visibleYes = true, bool visibleNo = true)
    {
        // The clone goes under the template's parent, so it shares the template's canvas and
        // layout.
        var mw = Instantiate(MMSingleton<AquariumGameManager>.Instance.baseMessageWindow, MMSingleton<AquariumGameManager>.Instance.baseMessageWindow.transform.parent);

        // Activated because the clone copies the template's active state.
        mw.gameObject.SetActive(true);

        // Listeners are added only to the clone's buttons, so the template gains none.
        mw.yesButton.onClick.AddListener(() =>
        {
            yes?.Invoke();
            // The callback runs before the window is destroyed and the flag is cleared.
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

        mw.messageText.text = message;

        // Hiding a button turns the dialog into a single-choice notice, for example an OK-only
        // message.
        mw.yesButton.gameObject.SetActive(visibleYes);
        mw.noButton.gameObject.SetActive(visibleNo);

        CurrentOpenWindow = true;
    }
}
