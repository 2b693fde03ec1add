/*
 * Collects the Button components under chosen root objects and makes each listed button play sound
 * effect 2 through the SoundManager singleton when clicked. UpdateAll clears the list and then
 * walks every root depth-first through CheckChild. Start attaches listeners only to the buttons
 * already in the list when it runs.
 */
using System.Collections.Generic;
using UnityEngine;
using MoreMountains.Tools;
using UnityEngine.UI;


public class ButtonAllSePlayer : MonoBehaviour
{
    [Header("走査するオブジェクト")]
    [SerializeField]
    private List<GameObject> rootObjects;

    /// <summary>全ボタン 自動更新</summary>
    [Header("全ボタン 自動更新")]
    public List<Button> list = new List<Button>();

    public int id;

    void Start()
    {
        for(int i = 0; i < list.Count; i++)
        {
            // Every listener is the same closure that ignores i, so all buttons play the one
            // sound.
            list[i].onClick.AddListener(() =>
            {
                MMSingleton<SoundManager>.Instance.PlaySe(2);
            });

        }
    }

    void Update()
    {
    }

    /// <summary>再帰処理 子オブジェクトを再帰によりすべて調べる</summary>
    void CheckChild(Transform transform)
    {
        Button button;
        button = transform.gameObject.GetComponent<Button>();
        // A root with a Button is listed too, and parents are added before their children.
        if (button != null) list.Add(button);


        for (int i = 0; i < transform.childCount; i++)
        {
            Transform childTransform = transform.GetChild(i);
            CheckChild(childTransform);
        }
    }

    /// <summary>全てのButtonを子オブジェクトを含めてリスト</summary>
    public void UpdateAll()
    {
        Clear();
        for (int i = 0; i < rootObjects.Count; i++)
        {
            Transform transform = rootObjects[i].transform;
            CheckChild(transform);

        }
    }

    /// <summary>リストを初期化する</summary>
    public void Clear()
    {
        list.Clear();
    }
}
