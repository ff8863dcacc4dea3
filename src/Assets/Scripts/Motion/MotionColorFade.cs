using UnityEngine;
using UnityEngine.UI;

public class MotionColorFade : MonoBehaviour {

	public float fade_amt;
	public float amt_mult = 1f;

	void Update () {
		if (fade_amt == 0f)
			return;
		SpriteRenderer sr = GetComponent<SpriteRenderer>();
		Color color = sr != null ? sr.color : GetComponent<Graphic>().color;
		color.a = Mathf.Clamp01(color.a + fade_amt);
		if (color.a <= 0f || color.a >= 1f)
			fade_amt = 0f;
		else
			fade_amt *= amt_mult;
		if (sr != null)
			sr.color = color;
		else
			GetComponent<Graphic>().color = color;
	}
}
