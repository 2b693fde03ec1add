/*
 * Shows the tip objects that match the current game mode and edit sub-mode, and hides the rest.
 * ChangeMode and ChangeEditMode each store one half of that state and then reapply every list, so
 * they can be called in either order. The edit sub-mode lists show only while the mode is Edit.
 */
using System.Collections.Generic;
using UnityEngine;

public class TipsObjects : MonoBehaviour
{
    public List<GameObject> foodTips = new List<GameObject>();
    public List<GameObject> editTips = new List<GameObject>();
    public List<GameObject> shopTips = new List<GameObject>();
    public List<GameObject> objectTips = new List<GameObject>();
    public List<GameObject> soilTips = new List<GameObject>();
    public List<GameObject> deleteTips = new List<GameObject>();
    public List<GameObject> lightColorTips = new List<GameObject>();

    /// <summary>
    /// Logo mode matches no list, but nothing is hidden until the first call to ChangeMode or
    /// ChangeEditMode.
    /// </summary>
    AquariumGameManager.Mode mode = AquariumGameManager.Mode.Logo;
    AquariumGameManager.EditMode editMode = AquariumGameManager.EditMode.Object;

    public void ChangeMode(AquariumGameManager.Mode _mode)
    {
        mode = _mode;
        Refresh();
    }

    public void ChangeEditMode(AquariumGameManager.EditMode _editMode)
    {
        editMode = _editMode;
        Refresh();
    }

    void Refresh()
    {
        bool edit = mode == AquariumGameManager.Mode.Edit;
        SetVisible(foodTips, mode == AquariumGameManager.Mode.Food);
        SetVisible(editTips, edit);
        SetVisible(shopTips, mode == AquariumGameManager.Mode.Shop);
        SetVisible(objectTips, edit && editMode == AquariumGameManager.EditMode.Object);
        SetVisible(soilTips, edit && editMode == AquariumGameManager.EditMode.Soil);
        SetVisible(deleteTips, edit && editMode == AquariumGameManager.EditMode.Delete);
        SetVisible(lightColorTips, edit && editMode == AquariumGameManager.EditMode.LightColor);
    }

    void SetVisible(List<GameObject> tips, bool visible)
    {
        foreach (GameObject tip in tips)
        {
            tip.SetActive(visible);
        }
    }
}
