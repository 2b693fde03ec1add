/*
 * Steps a saved tutorial counter and shows the matching step's objects. The counter read from
 * SaveDataManager indexes tutorialObjects. Values 100 and above mean the tutorial is finished, and
 * 99 triggers a one-time restore of every step. SetTutorialValue undoes the previous step, stores
 * and shows the new one, then saves. CheckTutorial only advances from the step directly before.
 */
using System.Collections.Generic;
using MoreMountains.Tools;
using UnityEngine;

public class TutorialManager : MMSingleton<TutorialManager>
{
    [SerializeField]
    public List<TutorialObjectData> tutorialObjects = new List<TutorialObjectData>();

    public GameObject shopTutorialImage1;
    public GameObject shopTutorialImage2;

    public GameObject menuTutorialImage1;
    public GameObject menuTutorialImage2;

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void VisibleTutorialObject()
    {
        // For values below 99 the counter must be a valid index into tutorialObjects.
        int value = MMPersistentSingleton<SaveDataManager>.Instance.GetTutorialFlag();

        if(value >= 100)
        {
            return;
        }else if(value >= 99)
        {
            // Writing 100 first means the next call returns at the top, so the reset runs only
            // once.
            MMPersistentSingleton<SaveDataManager>.Instance.SetTutorialFlag(100);
            foreach (TutorialObjectData tutorialObjectData in tutorialObjects)
            {
                tutorialObjectData.ResetObjects();
            }
        }
        else
        {
            tutorialObjects[value].SetObjects();
        }
    }

    public void SetTutorialValue(int value)
    {
        int prev_value = MMPersistentSingleton<SaveDataManager>.Instance.GetTutorialFlag();
        // The stored counter must index an entry here. At 100 this needs a list with more than 100
        // entries.
        tutorialObjects[prev_value].ResetObjects();

        MMPersistentSingleton<SaveDataManager>.Instance.SetTutorialFlag(value);
        VisibleTutorialObject();

        MMPersistentSingleton<SaveDataManager>.Instance.Save();
    }

    public bool CheckTutorial(int value)
    {
        // For example, flag 3 and CheckTutorial(4) advance to step 4 and return true.
        // CheckTutorial(5) returns false and changes nothing.
        if(MMPersistentSingleton<SaveDataManager>.Instance.GetTutorialFlag() == (value - 1))
        {
            SetTutorialValue(value);
            return true;
        }
        return false;
    }

}

[System.Serializable]
public class TutorialObjectData
{
    /// <summary>
    /// チュートリアルの状態に合わせてオブジェクトをセットする
    /// </summary>
    public void SetObjects()
    {
        // Objects that hold a Button stay visible but stop responding. Any other object is hidden.
        foreach (GameObject nonVisibleObject in offObjects)
        {
            if (nonVisibleObject.TryGetComponent(out UnityEngine.UI.Button button))
            {
                button.interactable = false;
            }
            else
            {
                nonVisibleObject.gameObject.SetActive(false);
            }
        }

        foreach (GameObject visibleObject in visibleObjects)
        {
            visibleObject.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// チュートリアルの状態を通常状態に戻す
    /// </summary>
    public void ResetObjects()
    {
        // Reverses SetObjects by re-enabling buttons, showing the other objects and hiding
        // visibleObjects.
        foreach (GameObject nonVisibleObject in offObjects)
        {
            if (nonVisibleObject.TryGetComponent(out UnityEngine.UI.Button button))
            {
                button.interactable = true;
            }
            else
            {
                nonVisibleObject.gameObject.SetActive(true);
            }
        }

        foreach (GameObject visibleObject in visibleObjects)
        {
            visibleObject.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Not read by SetObjects or ResetObjects: nonVisibleObjects. Only offObjects and
    /// visibleObjects are used.
    /// </summary>
    public List<GameObject> offObjects = new List<GameObject>();
    public List<GameObject> nonVisibleObjects = new List<GameObject>();
    public List<GameObject> visibleObjects = new List<GameObject>();
}
