using UnityEngine;
using System.Collections.Generic;

public class CameraMotion : MonoBehaviour
{
	public static Dictionary<string, float> zoom_labels = new Dictionary<string, float>() {
		{ "wide", 1296f },
		{ "punch", 700f },
		{ "punch2", 600f },
	};

	public World world;
	public float y_min = -1296f;
	public float y_max = 1296f;
	public bool flipped;
	public bool camera_lock;

	static float zoom_speed = 0.1f;
	static float position_speed = 0.15f;
	static float shake_mult = 0.8f;
	static int nod_frames = 12;
	static float nod_depth = 40f;

	float zoom = 1296f;
	float zoom_target = 1296f;
	Vector3 position;
	Vector3 position_target;
	SpriteChar target;
	Vector3 target_mod;
	float shake;
	float rotation;
	float rotation_target;
	float rotation_speed;
	int nod = -1;

	void Update()
	{
		if (target != null)
			position_target = Do.GetPosition(target) + target_mod;

		zoom += (zoom_target - zoom) * zoom_speed;
		position_target.y = ClampY(position_target.y, zoom_target);
		position += (position_target - position) * position_speed;
		position.y = ClampY(position.y, zoom);
		rotation += (rotation_target - rotation) * rotation_speed;

		Vector3 offset = Vector3.zero;
		if (shake > 0.5f) {
			offset = new Vector3(Random.Range(-shake, shake), Random.Range(-shake, shake));
			shake *= shake_mult;
		} else {
			shake = 0;
		}
		if (nod >= 0) {
			offset.y -= nod_depth * Mathf.Sin(Mathf.PI * nod / nod_frames);
			nod = nod < nod_frames ? nod + 1 : -1;
		}

		transform.localPosition = new Vector3(position.x + offset.x, position.y + offset.y, transform.localPosition.z);
		transform.localRotation = Quaternion.Euler(0f, flipped ? 180f : 0f, rotation);
	}

	float ClampY(float y, float z)
	{
		float low = y_min + z;
		float high = y_max - z;
		if (low > high)
			return (low + high) / 2f;
		return Mathf.Clamp(y, low, high);
	}

	public void SetZoom(string label, bool instant)
	{
		SetZoom(zoom_labels[label], instant);
	}

	public void SetZoom(float z, bool instant, bool relative = false)
	{
		if (camera_lock)
			return;
		zoom_target = Mathf.Min(relative ? zoom_target + z : z, zoom_labels["wide"]);
		if (instant)
			zoom = zoom_target;
	}

	public float GetZoom()
	{
		return zoom_target;
	}

	public void SetPosition(Vector3 p, bool instant = false, bool relative = false)
	{
		if (camera_lock)
			return;
		position_target = relative ? position_target + p : p;
		position_target.y = ClampY(position_target.y, zoom_target);
		if (instant)
			position = position_target;
	}

	public void Target(SpriteChar c)
	{
		if (camera_lock)
			return;
		target = c;
	}

	public void Untarget()
	{
		target = null;
		position_target = position;
	}

	public bool HasTarget()
	{
		return target != null;
	}

	public void SetTargetMod(Vector3 mod)
	{
		target_mod = mod;
	}

	public void SetShake(float amount)
	{
		shake = Mathf.Max(shake, amount);
	}

	public void SetRotation(float degrees, float speed)
	{
		rotation_target = degrees;
		rotation_speed = speed;
	}

	public void Flip()
	{
		flipped = !flipped;
	}

	public void Nod()
	{
		nod = 0;
	}
}
