/*
 * Moves an object's x and y toward target each frame once delay frames have passed. In eased mode
 * it moves a speed fraction of the remaining gap; in linear mode it moves a step of length speed
 * and snaps when close. proportional chooses between the Do position helpers and localPosition,
 * and x_only or y_only freeze the other axis by copying the current coordinate into target.
 */
using UnityEngine;

public class MotionPosTarget : MonoBehaviour {

	public Vector3 target = Vector3.zero;
	public float speed = .2f;
	public bool eased = true;
	public float drift;
	public bool proportional = true;
	public bool x_only;
	public bool y_only;
	public int delay;

	void Update () {

		// delay counts frames, and AddTo leaves it at 0, as it does drift and proportional.
		if(delay > 0) {
			delay --;
			return;
		}
		if (y_only) {
			target.x = Do.GetPosition(transform).x;
		}
		if (x_only) {
			target.y = Do.GetPosition(transform).y;
		}

        if (eased)
        {
            // With speed .2 and a gap of 10 the steps are 2, 1.6, 1.28 and so on, ending only when
            // both axes are within .0001.
            if (!Do.Near(transform.position.x, target.x, .0001f) || !Do.Near(transform.position.y, target.y, .0001f))
            {
                if (proportional)
                {
                    Do.SetPosition(transform,
                        (target.x - Do.GetPosition(transform).x) * speed,
                        (target.y - Do.GetPosition(transform).y) * speed);
                }
                else
                {
                    transform.localPosition += new Vector3(
                        (target.x - transform.localPosition.x) * speed,
                        (target.y - transform.localPosition.y) * speed);
                }
            }
        }
        else
        {
            float true_speed = speed;
            float dis = Distance();
            // Inside the drift distance the linear step shrinks a hundredfold, so speed 1 becomes
            // .01.
            if (dis <= this.drift)
                true_speed /= 100f;
            // Snapping when the gap is no larger than the step also means that, for a non-negative
            // speed, dis is above zero in the division below.
            if (dis <= true_speed)
            {
                if (proportional)
                {
                    // The snap copies target.z as well, although the stepping code only moves x
                    // and y.
                    Do.SetPosition(transform, target, false);
                }
                else
                {
                    transform.localPosition = target;
                }
                return;
            }
            Vector3 motion = new Vector3(
                target.x - Do.GetPosition(transform).x,
                target.y - Do.GetPosition(transform).y,
                0f);
            // Scales the gap to length true_speed: a gap of (3, 4) with speed 1 moves (0.6, 0.8).
            motion *= true_speed / dis;

            if (proportional)
                Do.SetPosition(transform, motion, true);
            else
            {
                transform.localPosition += motion;
            }
        }
	
	}

	/// <summary>
	/// Planar distance that uses only x and y.
	/// </summary>
	float Distance() {
		return Mathf.Sqrt(Mathf.Pow(target.x - Do.GetPosition(transform).x, 2) +
			Mathf.Pow(target.y - Do.GetPosition(transform).y, 2));
	}

	public static MotionPosTarget AddTo(GameObject g_o, Vector3 target, float speed = .1f,
        bool eased = true, bool x_only = false, bool y_only = false)
    {
        MotionPosTarget namt = g_o.AddComponent<MotionPosTarget>();
        namt.target = target;
        namt.speed = speed;
        namt.eased = eased;
        namt.x_only = x_only;
        namt.y_only = y_only;
        return namt;
    }
}
