using UnityEngine;

public class MotionPosDir : MonoBehaviour {

	public float dir;
	public float speed;
	public float mult = 1f;
	public int count = -1;

	void Update () {
		if (Do.Counter(ref count)) {
			Do.SetPosition(transform, Mathf.Cos(dir) * speed, Mathf.Sin(dir) * speed);
			speed *= mult;
		}
	}

	public void SetSpeed(float speed) {
		this.speed = speed;
	}

	public static MotionPosDir AddTo(GameObject g_o, float dir, float speed, float mult = 1f, int count = -1) {
		MotionPosDir mpd = g_o.AddComponent<MotionPosDir>();
		mpd.dir = dir;
		mpd.speed = speed;
		mpd.mult = mult;
		mpd.count = count;
		return mpd;
	}
}
