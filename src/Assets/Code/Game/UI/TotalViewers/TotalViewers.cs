/*
 * Builds a total-viewers panel under a given canvas. Setup places it at y 1796 and adds a position
 * motion toward y 1296, so it slides down 500 units. It then adds a background image, a localized
 * label and a ViewersAmount counter set to Data.viewers.
 */
using UnityEngine;
using UnityEngine.UI;

public class TotalViewers : MonoBehaviour {
	private Image bg;

	private ViewersAmount viewers;

	void Awake() {
		name = "Total Viewers";
	}
	void Update() {
	
	}
	
	public void Setup(Transform canvas) {
		transform.SetParent(canvas, false);
		transform.localPosition = new Vector3(0, 1796);
		MotionPosTarget.AddTo(gameObject, new Vector3(0, 1296), 0.2f, true);

		bg = Do.CreateImage(transform, LoadSprites.Load(LoadSprites.UIMODE, "tv total viewers"), 460, 232);
		// A top-left pivot makes the next position set the image's corner rather than its centre.
		bg.GetComponent<RectTransform>().pivot = new Vector2(0, 1);
		bg.transform.localPosition = new Vector3(-686, 14);

		Text text = UITextBox.NewText(bg.transform, Data.Instance.Text.misc["results-total"].ToUpper(), 450, 77, 35, "Av-BlackO", FontStyle.Normal, TextAnchor.LowerLeft, Do.GetColor("B562FEFF"));
		text.transform.localPosition = new Vector3(375, -60);

		// The counter is scaled to 0.6 and positioned after creation, so its own layout is kept at
		// full size.
		viewers = ViewersAmount.New(transform, Do.GetColor("DC60FFFF"));
		viewers.Set(Data.viewers);
		viewers.transform.localScale = new Vector3(0.6f, 0.6f);
		viewers.transform.localPosition = new Vector3(-516, -133);
	}
		
}
