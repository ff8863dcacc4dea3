/*
 * Rocks the object around z on a sine of the frame count, with an amplitude that shrinks by .3 per
 * frame to zero.
 */
using UnityEngine;

public class MotionWiggle : MonoBehaviour {

	public float speed;

	void Update () {
		// Resetting the rotation makes each frame's angle absolute, not added to the last.
		transform.rotation = Quaternion.identity;
        transform.Rotate(Vector3.forward, Mathf.Sin(Time.frameCount * .5f) * speed);
        if(speed > 0)
			speed -= .3f;
		else
			speed = 0;
	}
}
