/*
 * Sets a RectMask2D's padding from a Slider in Update, which ExecuteAlways also runs in the
 * editor, so the masked graphic shows the same fraction as the slider's value. Update refills
 * missing component references, builds a combined scale, then trims one edge by the unfilled
 * fraction of the rect for left-to-right or bottom-to-top sliders.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteAlways]
public class AutoGaugeRectMask : MonoBehaviour
{
	// OtherResources(RectMask2D)には自身のRectMask2Dコンポーネントも割り当ててあげてください。

	//インスペクタから自動取得
	//マスクをオフセットするゲームオブジェクトのRectTransform
	[SerializeField] RectTransform myT;
	//RectMask2Dコンポーネント
	[SerializeField] RectMask2D myRM;
	/// <summary>
	/// With no slider, Update returns here and the padding keeps its last value.
	/// </summary>
	public Slider slider;
	public bool reverse;

	// Use this for initialization
	void Start()
	{
		myT = GetComponent<RectTransform>();
		myRM = GetComponent<RectMask2D>();
	}

	// Update is called once per frame
	void Update()
	{
		if(myRM == null)
		{
			myRM = GetComponent<RectMask2D>();
		}
		if (myT == null)
		{
			myT = GetComponent<RectTransform>();
		}

		if (slider == null)
		{
			return;
		}

		// The combined scale is own × slider × slider-parent local scale, and only the x factor is
		// forced positive.
		Vector3 parentScale;
		//親にキャンバスがついていたらスケールを入れない
		if (slider.transform.parent.TryGetComponent(out Canvas canvas))
		{
			parentScale = Vector3.one;
		}
		else
		{
			parentScale = slider.transform.parent.localScale;
		}
		//サイズをオフセットに入れるためにスケールと掛け算
		Vector3 scale = new Vector3(myT.localScale.x * slider.transform.localScale.x * parentScale.x, myT.localScale.y * slider.transform.localScale.y * parentScale.y);
		if (scale.x < 0)
		{
			scale.x *= -1;
		}


		//sliderの方向によってオフセットする方向を変える
		//左
		if (slider.direction == Slider.Direction.LeftToRight)
		{
			if (reverse)
			{
				// Padding is (left, bottom, right, top). Width 200, range 0–10, value 7.5 and
				// scale 1 give 200 × (1 − 0.75) = 50 trimmed from the left.
				myRM.padding =
				new Vector4(myT.rect.width * (1 - (slider.value - slider.minValue) / (slider.maxValue - slider.minValue)) * scale.x, 0, 0, 0);
			}
			else
			{
				// Without reverse the same amount is trimmed from the right edge instead.
				myRM.padding =
				new Vector4(0, 0, myT.rect.width * (1 - (slider.value - slider.minValue) / (slider.maxValue - slider.minValue)) * scale.x, 0);
			}

			// The other two slider directions leave padding unchanged.
			return;
		}
		//下
		if (slider.direction == Slider.Direction.BottomToTop)
		{
			if (reverse)
			{
				myRM.padding =
				new Vector4(0, myT.rect.height * (1 - (slider.value - slider.minValue) / (slider.maxValue - slider.minValue)) * scale.y, 0, 0);
			}
			else
			{
				myRM.padding =
				new Vector4(0, 0, 0, myT.rect.height * (1 - (slider.value - slider.minValue) / (slider.maxValue - slider.minValue)) * scale.y);
			}
		}

	}
}
