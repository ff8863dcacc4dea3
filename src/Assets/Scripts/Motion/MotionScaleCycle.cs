/*
 * Pulses localScale in a repeating cycle. A time-based phase is mapped to a bump between 0 and 1,
 * and only the change from last frame's bump, times x_mult and y_mult, is added. The scale
 * therefore swings between its base and base plus the multipliers, and other scale changes can
 * combine with it.
 */
using UnityEngine;

public class MotionScaleCycle : MonoBehaviour {

	public float x_mult;
	public float y_mult;

	public bool harsh;
	public float period = 1;
	public float start;

	float last_scale;

	public void Update () {
		float cur_scale = (Time.time / this.period) + this.start;
		// Keeps only the fractional part, so the phase runs in [0, 1) and start shifts it:
		// Time.time 2.5 with period 2 gives 0.25.
		cur_scale -= Mathf.Floor(cur_scale);
		float new_scale;
		if(harsh)
		{
			// A single parabola that is 0 at phases 0 and 1 and peaks at 1 at phase 0.5.
			new_scale = -4f * Mathf.Pow(cur_scale - 0.5f, 2f) + 1;
		}
		else
		{
			// Three parabola pieces give an ease-in-out curve with values 0, .5, 1, .5 and 0 at
			// phases 0, .25, .5, .75 and 1.
			if (cur_scale < .25f)
			{
				new_scale = 8 * Mathf.Pow(cur_scale, 2);
			}
			else if (cur_scale < .75f)
			{
				new_scale = -8 * Mathf.Pow(cur_scale - 0.5f, 2) + 1;
			}
			else
			{
				new_scale = 8 * Mathf.Pow(cur_scale - 1, 2);
			}
		}
		transform.localScale += new Vector3(
			(new_scale - last_scale) * x_mult,
			(new_scale - last_scale) * y_mult,
			0);
		last_scale = new_scale;
	}

	/// <summary>
	/// Changed multipliers apply only to later deltas, and whatever was already added stays; a null
	/// period keeps the current one.
	/// </summary>
	public void Reset(float x_mult, float y_mult, float? period = null)
	{
		this.x_mult = x_mult;
		this.y_mult = y_mult;
		if (period != null)
			this.period = (float)period;
	}

	public static MotionScaleCycle AddTo (GameObject g_o, float x_mult, float y_mult,
		float period = 1, float start = 0, bool harsh = false) {
		MotionScaleCycle msc = g_o.AddComponent<MotionScaleCycle>();
		msc.x_mult = x_mult;
		msc.y_mult = y_mult;
		msc.period = period;
		msc.start = start;
		msc.harsh = harsh;
		return msc;
	}
}
