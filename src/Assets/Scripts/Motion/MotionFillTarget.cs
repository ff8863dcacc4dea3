using UnityEngine;
using UnityEngine.UI;

public class MotionFillTarget : MonoBehaviour {

	public float target = 1f;
	public float speed = .1f;
	public int delay;

	void Update () {
		if (delay > 0) {
			delay--;
			return;
		}
		Image image = GetComponent<Image>();
		if (Do.Near(image.fillAmount, target, .001f))
			image.fillAmount = target;
		else
			image.fillAmount += (target - image.fillAmount) * speed;
	}

	public void Target(float target, int delay = 0) {
		this.target = target;
		this.delay = delay;
	}

	public static MotionFillTarget AddTo(GameObject g_o, float target, float speed) {
		MotionFillTarget mft = g_o.AddComponent<MotionFillTarget>();
		mft.target = target;
		mft.speed = speed;
		return mft;
	}
}
