/*
 * Spins the object about its z axis by speed degrees on each frame that Do.Counter(ref count)
 * returns true, multiplying speed by accel each time. On other frames it keeps turning by speed
 * times a drift factor that shrinks by 0.9 per frame, so the rotation coasts down until drift
 * falls to .00001.
 */
using UnityEngine;

public class MotionRotateOverTime : MonoBehaviour {

	public float speed;
	//Change of speed per frame
	public float accel = 1f;
	public float drift;
	public float total_drift;
	//How long you want the rotation to occur
	public int count = -1;

	public void Update () {
		
		if(Do.Counter(ref count))
		{
			transform.Rotate(Vector3.forward, speed);
			speed *= accel;
			// Drift is refilled on every counted frame, so the coast always starts from
			// total_drift.
			drift = total_drift;
		}
        else if (drift > .00001f)
        {
			transform.Rotate(Vector3.forward, speed * drift);
			drift *= .9f;
		}
	}

	public static MotionRotateOverTime AddTo (GameObject g_o, float speed, 
		float accel = 1f, int count = -1, float drift = 0) {
		MotionRotateOverTime ro = g_o.AddComponent<MotionRotateOverTime>();
		ro.speed = speed;
		ro.accel = accel;
		ro.count = count;
		ro.total_drift = drift;
		return ro;
	}
}
