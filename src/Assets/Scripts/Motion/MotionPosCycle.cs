using UnityEngine;

public class MotionPosCycle : MonoBehaviour {

	public float amplitude;
	public float angle;
	public float period = 1;
	public float start;

	float last_offset;

	public void Update () {
		start += Time.deltaTime / period;
		start -= Mathf.Floor(start);
		float offset = Mathf.Sin(start * 2f * Mathf.PI) * amplitude;
		Do.SetPosition(transform, Mathf.Cos(angle) * (offset - last_offset), Mathf.Sin(angle) * (offset - last_offset));
		last_offset = offset;
	}

	public static MotionPosCycle AddTo(GameObject g_o, float amplitude, float angle, float period, float start) {
		MotionPosCycle mpc = g_o.AddComponent<MotionPosCycle>();
		mpc.amplitude = amplitude;
		mpc.angle = angle;
		mpc.period = period;
		mpc.start = start - Mathf.Floor(start);
		mpc.last_offset = Mathf.Sin(mpc.start * 2f * Mathf.PI) * amplitude;
		return mpc;
	}
}
