/*
 * Yes/No dialog for loading. ShowConfirmationDialog points the prompt at a localized entry and
 * opens the dialog. No only closes it, while Yes closes it and shows a localized result message.
 * Start hides both the dialog and the result text and wires up the buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Localization.Components;

public class SaveLoadConfirmation : MonoBehaviour
{
    public GameObject confirmationDialog;
    public LocalizeStringEvent confirmationText;
    public LocalizeStringEvent loadResultText;
    public Button yesButton;
    public Button noButton;

    void Start()
    {
        confirmationDialog.SetActive(false);
        loadResultText.gameObject.SetActive(false);

        yesButton.onClick.AddListener(OnYesButtonClicked);
        noButton.onClick.AddListener(OnNoButtonClicked);
    }

    public void ShowConfirmationDialog()
    {
        // Setting the table and entry makes the LocalizeStringEvent refresh its text for the
        // active locale.
        confirmationText.StringReference.SetReference("MyTable", "ConfirmLoadMessage");
        confirmationDialog.SetActive(true);
    }

    private void OnYesButtonClicked()
    {
        confirmationDialog.SetActive(false);
        LoadSaveData();
    }

    private void OnNoButtonClicked()
    {
        confirmationDialog.SetActive(false);
    }

    private void LoadSaveData()
    {
        loadResultText.StringReference.SetReference("MyTable", "LoadSuccessMessage");
        loadResultText.gameObject.SetActive(true);
    }
}
