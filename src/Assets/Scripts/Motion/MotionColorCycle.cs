using UnityEngine;
using UnityEngine.UI;

public class MotionColorCycle : MonoBehaviour {

	public Color color1 = Color.white;
	public Color color2 = Color.white;
	public float speed = .01f;
	public float start;

	void Update () {
		start += speed;
		start -= Mathf.Floor(start);
		Color color = Color.Lerp(color1, color2, (1f - Mathf.Cos(start * 2f * Mathf.PI)) / 2f);
		SpriteRenderer sr = GetComponent<SpriteRenderer>();
		if (sr != null)
			sr.color = color;
		else
			GetComponent<Graphic>().color = color;
	}

	public static MotionColorCycle AddTo(GameObject g_o, Color color1, Color color2, float speed, float start = 0f) {
		MotionColorCycle mcc = g_o.AddComponent<MotionColorCycle>();
		mcc.color1 = color1;
		mcc.color2 = color2;
		mcc.speed = speed;
		mcc.start = start;
		return mcc;
	}
}
