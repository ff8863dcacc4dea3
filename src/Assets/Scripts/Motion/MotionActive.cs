using System;
using UnityEngine;
using UnityEngine.Events;

public class MotionActive : MonoBehaviour {

	public int count;
	public Func<MotionActive, bool> condition;
	public UnityAction<MotionActive> action;

	void Update () {
		if (count > 0) {
			count--;
			if (count == 0) {
				gameObject.SetActive(false);
				return;
			}
		}
		if (condition != null && condition(this)) {
			gameObject.SetActive(false);
			if (action != null)
				action(this);
		}
	}

	public static MotionActive AddTo(GameObject g_o, int count = 0) {
		MotionActive ma = g_o.AddComponent<MotionActive>();
		ma.count = count;
		return ma;
	}

	public static MotionActive AddTo(GameObject g_o, Func<MotionActive, bool> condition, UnityAction<MotionActive> action) {
		MotionActive ma = g_o.AddComponent<MotionActive>();
		ma.condition = condition;
		ma.action = action;
		return ma;
	}
}
