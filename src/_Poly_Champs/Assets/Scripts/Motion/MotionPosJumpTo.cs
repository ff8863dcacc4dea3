using UnityEngine;

public class MotionPosJumpTo : MonoBehaviour {

	public Vector3 from;
	public Vector3 target;
	// Frames from take-off to landing
	public int frames;
	// Height of the arc's top above the straight line
	public float height;
	// Frames to wait at the take-off point before taking off
	public int delay;

	bool jumping;
	int time;
	// The sibling MotionPosTarget the jump takes over, and the target it had before the jump
	MotionPosTarget sibling;
	Vector3 sibling_target;

	// After every Update, so a sibling MotionPosTarget cannot move the object while it jumps.
	// Landing re-enables that sibling, unless a MotionPosCycle moves the object now; a delay its caller
	// gave it during the jump, with no new target, sends it back to the target it had before the jump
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
		// The sibling MotionPosTarget is aimed at the landing point, so it holds the object there after
		// landing; a target its caller sets after this stands
		sibling = GetComponent<MotionPosTarget>();
		if (sibling != null) {
			sibling_target = sibling.target;
			sibling.target = to;
		}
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
