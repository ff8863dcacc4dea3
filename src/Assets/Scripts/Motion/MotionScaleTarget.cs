/*
 * Moves localScale x and y toward target, either eased by a speed fraction of the gap or linearly
 * by a step of length speed, and snaps exactly once it is close enough. delay skips frames first,
 * count caps how many frames run, and speed is multiplied by mult after every moving frame.
 */
using UnityEngine;

public class MotionScaleTarget : MonoBehaviour {
	public bool x_only;
	public bool y_only;
	public Vector3 target = new Vector3(1f, 1f, 1f);
	public float speed = 1f;
	public bool eased = true;
	public float mult = 1.0f;
    public int delay = -1;
    public int count = -1;

	public void Update () {
        // A positive delay waits; count 0 stops for good, a positive count counts down, and a
        // negative count sets no limit.
        if (delay > 0)
        {
            delay--;
            return;
        }
        else if (count == 0)
            return;
        else if (count > 0)
            count--;

		if (x_only) {
			target.y = transform.localScale.y;
		} else if (y_only) {
			target.x = transform.localScale.x;
		}

        // Once already on target it returns before speed is multiplied.
        if (Do.Near(transform.localScale.x, target.x, .00001f)
            && Do.Near(transform.localScale.y, target.y, .00001f))
            return;

        // Snaps when both axes are within .001, or in linear mode when each axis is within speed.
        // Without a snap some axis differs by more than speed, so the divisor below is not zero
        // for a non-negative speed.
        if ((Do.Near(transform.localScale.x, target.x, .001f)
            && Do.Near(transform.localScale.y, target.y, .001f)) || (!eased &&
            (Do.Near(transform.localScale.x, target.x, speed)
            && Do.Near(transform.localScale.y, target.y, speed))))
            transform.localScale = target;
		else if(eased)
		{
			transform.localScale += new Vector3(
				(target.x - transform.localScale.x) * speed,
                (target.y - transform.localScale.y) * speed, 0);
		}
		else
		{
            Vector3 motion = new Vector3(
                 target.x - transform.localScale.x,
                 target.y - transform.localScale.y, 0);
            // Divides by the planar gap length so the step has length speed.
            motion *= speed / Mathf.Sqrt(
				Mathf.Pow(target.x - transform.localScale.x, 2) +
				Mathf.Pow(target.y - transform.localScale.y, 2));
			transform.localScale += motion;
		}

		// With speed .1 and mult 2, speed goes .2, .4 and so on; a jump past 100, such as 80 to
		// 160, lasts one frame before it is set to 100.
		if(speed < 100f)
			speed *= mult;
		else
			speed = 100f;
	}

	public static MotionScaleTarget AddTo(GameObject g_o, Vector3 target,
        float speed = .1f, float mult = 1.0f, bool eased = true) {
		MotionScaleTarget nmst = g_o.AddComponent<MotionScaleTarget>();
		nmst.target = target;
		nmst.speed = speed;
		nmst.eased = eased;
        nmst.mult = mult;
		return nmst;
	}
}
