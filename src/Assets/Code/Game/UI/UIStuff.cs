/*
 * Holds one shared colour: black at 0.8 alpha.
 */
using UnityEngine;
using UnityEngine.UI;

public static class UIStuff {
	public static Color black_overlay = new Color(0, 0, 0, 0.8f);
}
