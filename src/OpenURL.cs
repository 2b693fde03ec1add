/*
 * Opens the string in url with Application.OpenURL when GoToURL runs, for example from a button.
 */
using UnityEngine.UI;
using UnityEngine;
using MoreMountains.Tools;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem.UI;
using TMPro;
using UnityEngine.Localization.Tables;
using UnityEngine.Localization.Settings;

public class OpenURL : MonoBehaviour
{
    public string url = "https://studio.example/home";

    public void GoToURL()
    {
        Application.OpenURL(url);
    }
}
