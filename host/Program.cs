// The host: does the Unity player's part. It builds each scene's root objects (Scenes.cs), runs the
// frames and feeds the player's commands, one a line, from standard input or from a file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public static class Host
{
	public static void Main(string[] args)
	{
		TextReader input = args.Length > 0 ? File.OpenText(args[0]) : Console.In;
		Start();
		Run(input);
	}

	// Resets the engine and loads the boot scene.
	public static void Start()
	{
		Player.Reset();
		Scenes.Register();
		Player.LoadScene(Scenes.Boot);
		Player.Step();
	}

	public static void Run(TextReader input)
	{
		string line;
		while (!Player.Quit && (line = input.ReadLine()) != null)
		{
			if (!Command(line)) break;
		}
	}

	// Runs one command; false when the host should stop.
	public static bool Command(string line)
	{
		string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0 || w[0].StartsWith("#")) return true;
		Player.Print("> " + line.Trim());
		switch (w[0])
		{
			case "wait": Frames(Int(w[1])); break;
			case "tap":
				Input.SetMouse(Float(w[1]), Float(w[2]));
				Input.Press(); Frames(1);
				Input.Release(); Frames(1);
				break;
			case "swipe":
				Input.SetMouse(Float(w[1]), Float(w[2]));
				Input.Press(); Frames(1);
				Input.SetMouse(Float(w[3]), Float(w[4]));
				Input.Release(); Frames(1);
				break;
			case "press": Input.SetMouse(Float(w[1]), Float(w[2])); Input.Press(); Frames(1); break;
			case "release": Input.Release(); Frames(1); break;
			case "key": Input.PressKey(w[1]); Frames(1); break;
			case "battery": Player.Battery = Int(w[1]); break;
			case "pause": Player.SendApplicationPause(true); break;
			case "resume": Player.SendApplicationPause(false); break;
			case "screen": Screen(); break;
			case "quit": return false;
			default: Player.Print("unknown command: " + w[0]); break;
		}
		return !Player.Quit;
	}

	static void Frames(int n)
	{
		for (int i = 0; i < n && !Player.Quit; i++) Player.Step();
	}

	static int Int(string s) { return int.Parse(s, CultureInfo.InvariantCulture); }
	static float Float(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	// Prints the active scene, every active Text's text, every active Button with its centre point and the move arrows.
	static void Screen()
	{
		Player.Print("scene " + Player.ActiveScene);
		foreach (GameObject root in Player.RootsSnapshot())
			if (root != null && root.activeInHierarchy) Visit(root.transform, root.GetComponent<Canvas>() != null, new List<Transform>());
	}

	static void Visit(Transform t, bool onCanvas, List<Transform> chain)
	{
		chain.Add(t);
		Text text = t.GetComponent<Text>();
		if (text != null && text.enabled && !string.IsNullOrEmpty(text.text))
			Player.Print("text \"" + text.text.Replace("\n", "\\n") + "\"");
		Button button = t.GetComponent<Button>();
		if (onCanvas && button != null && button.enabled && button.interactable)
		{
			Vector2 c = Centre(chain);
			Player.Print("button " + t.gameObject.name + " at " + Mathf.Round(c.x) + " " + Mathf.Round(c.y) + Label(t));
		}
		UIMoveArrow arrow = t.GetComponent<UIMoveArrow>();
		if (onCanvas && arrow != null)
		{
			// the move arrows are images: shown as the move they draw ("?" where the round hides it)
			Vector2 c = Centre(chain);
			string shown = arrow.front.sprite != null && arrow.front.sprite.name == "unknown_front" ? "?" : arrow.type.ToString();
			foreach (Move.Mod mod in arrow.mods) if (mod != Move.Mod.Missing) shown += " " + mod;
			Player.Print("arrow " + shown + " at " + Mathf.Round(c.x) + " " + Mathf.Round(c.y) + (arrow.glow.enabled ? " (current)" : ""));
		}
		for (int i = 0; i < t.childCount; i++)
			if (t.GetChild(i).gameObject.activeSelf) Visit(t.GetChild(i), onCanvas, chain);
		chain.RemoveAt(chain.Count - 1);
	}

	// The centre of the last rectangle in the chain, in screen pixels (a root canvas sits at the screen's centre).
	static Vector2 Centre(List<Transform> chain)
	{
		RectTransform rt = chain[chain.Count - 1] as RectTransform;
		Vector3 p = rt == null ? Vector3.zero
			: new Vector3((0.5f - rt.pivot.x) * rt.sizeDelta.x, (0.5f - rt.pivot.y) * rt.sizeDelta.y, 0f);
		for (int i = chain.Count - 1; i >= 1; i--)
		{
			Transform t = chain[i];
			p = t.localPosition + t.localRotation * Vector3.Scale(t.localScale, p);
		}
		return new Vector2(p.x + UnityEngine.Screen.width / 2f, p.y + UnityEngine.Screen.height / 2f);
	}

	static string Label(Transform t)
	{
		Text text = t.GetComponentInChildren<Text>();
		return text != null && !string.IsNullOrEmpty(text.text) ? " \"" + text.text.Replace("\n", "\\n") + "\"" : "";
	}
}
