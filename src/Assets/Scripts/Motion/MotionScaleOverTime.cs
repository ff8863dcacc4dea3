/*
 * Changes localScale by motion_scale on each frame that Do.Counter(ref count) allows, then updates
 * the step by adding add and multiplying by mult. On other frames it coasts with the last step
 * times a drift factor that decays by 0.9 per frame.
 */
using UnityEngine;

public class MotionScaleOverTime : MonoBehaviour {

	//By how much you wish to scale the object / frame
	public Vector3 motion_scale = Vector3.zero;
	// Change in motion_scale per frame
	public Vector3 add = Vector3.zero;
	public float drift;
	public float total_drift;
	public float mult = 1f;
	public int count = -1;

	void Update () {
		if(Do.Counter(ref count))
		{
			transform.localScale += motion_scale;
            // add is applied before mult: a step of .1 with add .1 and mult .5 gives a next step
            // of .1.
            motion_scale += add;
			motion_scale *= mult;
			drift = total_drift;
		}
        else if (drift > .00001f)
        {
			transform.localScale += motion_scale * drift;
			drift *= .9f;
		}
	}

	/// <summary>
	/// add is not set here and stays zero unless it is assigned separately.
	/// </summary>
	public static MotionScaleOverTime AddTo(GameObject g_o, Vector3 motion_scale,
        float mult = 1f, int count = -1, float drift = 0f)
    {
        MotionScaleOverTime msot = g_o.AddComponent<MotionScaleOverTime>();
        msot.motion_scale = motion_scale;
        msot.mult = mult;
        msot.count = count;
        msot.total_drift = drift;
        return msot;
    }
}
