using UnityEngine;

public class MotionPosJumpTo : MonoBehaviour {

	public Vector3 from;
	public Vector3 target;
	// Frames from take-off to landing
	public int frames;
	// Height of the arc's top above the straight line
	public float height;
	// Frames to wait before taking off
	public int delay;

	bool jumping;
	int time;

	// After every Update, so a sibling MotionPosTarget cannot move the object while it jumps;
	// on landing it is held there, unless its caller has paused it with a delay of its own
	void LateUpdate () {
		if (!jumping)
			return;
		if (delay > 0) {
			delay--;
			return;
		}
		time++;
		float t = frames > 0 ? Mathf.Min(1f, (float)time / frames) : 1f;
		Vector3 pos = from + (target - from) * t;
		pos.y += height * 4f * t * (1f - t);
		Do.SetPosition(transform, pos, false);
		if (t >= 1f) {
			jumping = false;
			foreach (MotionPosTarget m in GetComponents<MotionPosTarget>())
				if (m.delay <= 0)
					m.target = target;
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
	}

	// Stops where the object is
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
