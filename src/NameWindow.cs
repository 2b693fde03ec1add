/*
 * Text-entry popup. Open stores a callback, fills the field without firing change events and shows
 * the window; the OK button passes the field's current text to that callback and hides the window.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class NameWindow : MonoBehaviour
{
    public TMP_InputField inputField;
    public Button Ok;

    public delegate void nameCallback(string newName);
    nameCallback callback;

    void Start()
    {
        Ok.onClick.AddListener(OkButton);
    }

    void Update()
    {
    }

    public void Open(string current, nameCallback _callback)
    {
        callback = _callback;
        inputField.SetTextWithoutNotify(current);
        this.gameObject.SetActive(true);
    }

    public void OkButton()
    {
        callback(inputField.text);
        this.gameObject.SetActive(false);
    }
}
