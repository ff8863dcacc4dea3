using UnityEngine;
using UnityEngine.UI;

public class MotionLensFlare : MonoBehaviour {

	public Image flare;
	public Vector3 from;
	public Vector3 to;
	public Color color = Color.white;
	public float fade = .95f;

	void Update () {
		Color c = flare.color;
		c.a *= fade;
		flare.color = c;
	}

	public void StartOver() {
		flare.transform.localPosition = from;
		flare.GetComponent<MotionPosTarget>().target = to;
		flare.color = color;
	}

	public static MotionLensFlare AddTo(GameObject g_o, Vector3 from, Vector3 to, float size, Color? color = null) {
		MotionLensFlare mlf = g_o.AddComponent<MotionLensFlare>();
		mlf.from = from;
		mlf.to = to;
		mlf.color = color ?? Color.white;
		mlf.flare = Do.CreateImage(g_o.transform, LoadSprites.Load(LoadSprites.UIALL, "lens flare"), size, size);
		mlf.flare.name = "Lens Flare";
		MotionPosTarget.AddTo(mlf.flare.gameObject, to, 0.2f, true).proportional = false;
		MotionRotateOverTime.AddTo(mlf.flare.gameObject, -2, 1, -1);
		mlf.StartOver();
		return mlf;
	}
}
