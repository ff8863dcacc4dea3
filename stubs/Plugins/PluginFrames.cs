// Stands in for the SDKs' callbacks from the device's native side: a hidden helper object whose coroutine runs
// a plugin's callback on a later frame of the engine stand-in's frame loop (UnityEngine.Player.Step).
using System;
using System.Collections;
using UnityEngine;

internal class PluginFrames : MonoBehaviour
{
	static PluginFrames runner;

	// Runs the action on the next frame; the helper survives scene loads.
	public static void Later(Action action)
	{
		if (runner == null)
		{
			GameObject go = new GameObject("Plugin Callbacks");
			UnityEngine.Object.DontDestroyOnLoad(go);
			runner = go.AddComponent<PluginFrames>();
		}
		runner.StartCoroutine(Run(action));
	}

	static IEnumerator Run(Action action)
	{
		yield return null;
		action();
	}
}
