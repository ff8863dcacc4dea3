/*
 * Shows a timer bar made of a dark background and a fill. The fill scales on x toward the given
 * time and tints toward a rating colour, both animated by motion components added in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIMoveTimer : MonoBehaviour {
	public Image fill_bg;
	public Image fill;

	void Awake() {
		fill_bg = Do.CreateImage(transform, Do.GetColor("002d9f"), 1050, 50);
		fill = Do.CreateImage(transform, 1050, 50);
		MotionScaleTarget.AddTo(fill.gameObject, new Vector3(1, 1), 0.4f, 1.0f, true);
		MotionColorTarget.AddTo(fill.gameObject, Color.black, 0.1f, 1);
		fill.GetComponent<MotionColorTarget>().speed = 0.40f;
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void SetTime(float time, int rating) {
		fill.GetComponent<MotionScaleTarget>().target = new Vector3(time, 1);
		// A time of 0.5 shows half the bar. A rating below 1 is raised to 1, so index 0 of the
		// colour table is never used here.
		fill.GetComponent<MotionColorTarget>().SetTarget(Game.rating_colors[Mathf.Max(1,rating)]);
	}
}
