using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PointGetUi : MonoBehaviour
{
    public TextMeshProUGUI pointText;
    public HorizontalLayoutGroup horizontalLayoutGroup;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        horizontalLayoutGroup.SetLayoutHorizontal();
        horizontalLayoutGroup.SetLayoutVertical();
    }
}
