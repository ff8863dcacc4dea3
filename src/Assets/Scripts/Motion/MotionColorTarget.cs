using UnityEngine;
using UnityEngine.UI;

public class MotionColorTarget : MonoBehaviour {

	public Color target = Color.white;
	public float speed = .1f;
	public float mult = 1f;
	public int delay = -1;

	float start_speed;

	void Update () {
		if (delay > 0) {
			delay--;
			return;
		}
		Color color = GetColor();
		if (Mathf.Abs(color.r - target.r) < .002f && Mathf.Abs(color.g - target.g) < .002f
			&& Mathf.Abs(color.b - target.b) < .002f && Mathf.Abs(color.a - target.a) < .002f) {
			if (color != target)
				SetColor(target);
			return;
		}
		SetColor(Color.Lerp(color, target, speed));
		speed = Mathf.Min(speed * mult, 1f);
	}

	Color GetColor() {
		SpriteRenderer sr = GetComponent<SpriteRenderer>();
		if (sr != null)
			return sr.color;
		return GetComponent<Graphic>().color;
	}

	void SetColor(Color color) {
		SpriteRenderer sr = GetComponent<SpriteRenderer>();
		if (sr != null)
			sr.color = color;
		else
			GetComponent<Graphic>().color = color;
	}

	public void SetTarget(Color target, int delay = -1) {
		this.target = target;
		this.delay = delay;
	}

	public void Reset() {
		speed = start_speed;
		delay = -1;
	}

	public static MotionColorTarget AddTo(GameObject g_o, Color target, float speed, float mult = 1f) {
		MotionColorTarget mct = g_o.AddComponent<MotionColorTarget>();
		mct.target = target;
		mct.speed = speed;
		mct.start_speed = speed;
		mct.mult = mult;
		return mct;
	}
}
