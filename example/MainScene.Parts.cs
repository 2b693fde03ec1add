using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem.UI;
using UnityEngine.Localization;
using UnityEngine.Localization.Components;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;
using UnityEngine.UI;
using static SceneKit;

// The Main scene's small parts: the UI input module, the point display's hover area, the point popup's
// layout and the load confirmation's texts with their string table.
public static partial class MainScene
{
    static void Parts()
    {
        Object.FindObjectOfType<EventSystem>().gameObject.AddComponent<InputSystemUIInputModule>();

        RectTransform points = (RectTransform)ScreenMenu.Instance.PointUi.transform;
        points.gameObject.AddComponent<Image>();
        points.localPosition = new Vector3(200, 1000);
        points.sizeDelta = new Vector2(300, 80);

        PointGetUi pointGet = canvas.Find("PointGetUi").GetComponent<PointGetUi>();
        ((RectTransform)pointGet.horizontalLayoutGroup.transform).sizeDelta = new Vector2(300, 60);
        ((RectTransform)Make<Image>("Icon", pointGet.horizontalLayoutGroup.transform).transform).sizeDelta = new Vector2(40, 40);
        pointGet.pointText.transform.SetAsLastSibling();
        ((RectTransform)pointGet.pointText.transform).sizeDelta = new Vector2(120, 40);

        SaveLoadConfirmation confirm = canvas.Find("SaveLoadConfirmation").GetComponent<SaveLoadConfirmation>();
        foreach (Component part in new Component[] { confirm.confirmationText, confirm.yesButton, confirm.noButton })
        {
            part.transform.SetParent(confirm.confirmationDialog.transform, false);
        }
        foreach (LocalizeStringEvent text in new[] { confirm.confirmationText, confirm.loadResultText })
        {
            TextMeshProUGUI shown = text.gameObject.AddComponent<TextMeshProUGUI>();
            text.OnUpdateString.AddListener(s => shown.text = s);
        }
        if (!LocalizationSettings.StringDatabase.Tables.Exists(t => t.TableCollectionName == "MyTable"))
        {
            foreach ((string code, string ask, string done) in new[] { ("en", "Load this save?", "Loaded."), ("ja", "ロードしますか？", "ロードしました。") })
            {
                StringTable table = new StringTable { TableCollectionName = "MyTable", LocaleIdentifier = new LocaleIdentifier { Code = code } };
                table.AddEntry("ConfirmLoadMessage", ask);
                table.AddEntry("LoadSuccessMessage", done);
                LocalizationSettings.StringDatabase.Tables.Add(table);
            }
        }
    }
}
