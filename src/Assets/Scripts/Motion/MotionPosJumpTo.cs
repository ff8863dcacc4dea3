using UnityEngine;

public class MotionPosJumpTo : MonoBehaviour {

	public Vector3 from;
	public Vector3 target;
	public int frames;
	public float height;
	public int delay;

	bool jumping;
	int time;
	MotionPosTarget sibling;
	Vector3 sibling_target;

	// After every Update, so a sibling MotionPosTarget cannot move the object while it jumps.
	void LateUpdate () {
		if (!jumping)
			return;
		if (delay > 0) {
			delay--;
			Do.SetPosition(transform, from, false);
			return;
		}
		time++;
		float t = frames > 0 ? Mathf.Min(1f, (float)time / frames) : 1f;
		Vector3 pos = from + (target - from) * t;
		pos.y += height * 4f * t * (1f - t);
		Do.SetPosition(transform, pos, false);
		if (t >= 1f) {
			jumping = false;
			if (sibling == null)
				return;
			if (sibling.delay > 0 && sibling.target == target)
				sibling.target = sibling_target;
			MotionPosCycle cycle = GetComponent<MotionPosCycle>();
			if (cycle == null || !cycle.enabled)
				sibling.enabled = true;
		}
	}

	public void Reset(Vector3 from, Vector3 to, int frames, float height = 0f, int delay = 0) {
		this.from = from;
		this.target = to;
		this.frames = frames;
		this.height = height;
		this.delay = delay;
		time = 0;
		jumping = true;
		// aimed at the landing point, the sibling holds the object there after landing
		sibling = GetComponent<MotionPosTarget>();
		if (sibling != null) {
			sibling_target = sibling.target;
			sibling.target = to;
		}
	}

	public void End() {
		jumping = false;
	}

	public static MotionPosJumpTo AddTo(GameObject g_o) {
		return g_o.AddComponent<MotionPosJumpTo>();
	}

	public static MotionPosJumpTo AddTo(GameObject g_o, Vector3 from, Vector3 to, int frames, float height = 0f, int delay = 0) {
		MotionPosJumpTo mpj = g_o.AddComponent<MotionPosJumpTo>();
		mpj.Reset(from, to, frames, height, delay);
		return mpj;
	}
}
