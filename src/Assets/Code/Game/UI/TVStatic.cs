using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TVStatic : MonoBehaviour {
	public float alpha;

	Image bg;
	List<Image> lines = new List<Image>();
	float height;

	void Update() {
		float grey = Random.Range(0.3f, 0.7f);
		bg.color = new Color(grey, grey, grey, alpha * 0.6f);
		for (int i = 0; i < lines.Count; i++) {
			float v = Random.value;
			lines[i].color = new Color(v, v, v, alpha * Random.value);
			lines[i].transform.localPosition = new Vector3(0, Random.Range(-height / 2f, height / 2f));
			lines[i].transform.localScale = new Vector3(1, Random.Range(0.2f, 1f), 1);
		}
	}

	public static TVStatic New(Transform parent, float w, float h, int num_lines, float alpha) {
		Image bg = Do.CreateImage(parent, w, h);
		bg.name = "TV Static";
		TVStatic tv_static = bg.gameObject.AddComponent<TVStatic>();
		tv_static.bg = bg;
		tv_static.height = h;
		tv_static.alpha = alpha;
		for (int i = 0; i < num_lines; i++) {
			tv_static.lines.Add(Do.CreateImage(bg.transform, w, h / num_lines));
		}
		tv_static.Update();
		return tv_static;
	}
}
