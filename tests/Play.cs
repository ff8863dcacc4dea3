using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Drives the game through the host as a player would, with its own save file.
static class Play
{
	public static void Start(string prefs = null)
	{
		PlayerPrefs.path = prefs ?? Path.GetTempFileName();
		Player.Out = TextWriter.Null;
		Host.Start();
	}

	// Boots on the save, runs `first`, taps play on the title and waits for the world map.
	public static Main Map(string prefs, params string[] first)
	{
		Start(prefs);
		Run(first);
		Run("wait 360", "tap 736 246", "wait 60");
		return GameObject.Find("Main").GetComponent<Main>();
	}

	// Runs the commands and returns the lines they printed.
	public static List<string> Run(params string[] commands)
	{
		int from = Player.Printed.Count;
		foreach (string c in commands) Host.Command(c);
		return Player.Printed.GetRange(from, Player.Printed.Count - from);
	}

	// A save file holding these PlayerPrefs ints ("key value"); the game's statics as a fresh start has them.
	public static string Save(params string[] ints)
	{
		string path = Path.GetTempFileName();
		PlayerPrefs.path = path;
		SaveLoad.DeleteAll();
		Data.result_viewers = 0;
		Data.timeOfLastAd = -1000;
		File.WriteAllLines(path, ints.Select(i => "i\t" + i.Replace(' ', '\t')));
		return path;
	}

	// Taps the centre of a UI object on the screen, as the host's screen print-out gives it.
	public static List<string> Tap(Component c)
	{
		Transform t = c.transform;
		RectTransform rt = t as RectTransform;
		Vector3 p = new Vector3((0.5f - rt.pivot.x) * rt.sizeDelta.x, (0.5f - rt.pivot.y) * rt.sizeDelta.y, 0f);
		for (; t.parent != null; t = t.parent)
			p = t.localPosition + t.localRotation * Vector3.Scale(t.localScale, p);
		return Run("tap " + Mathf.Round(p.x + 736) + " " + Mathf.Round(p.y + 1296));
	}

	// Taps the button the screen print-out shows with this label, then runs `then`.
	public static List<string> Tap(string label, params string[] then)
	{
		string line = Run("screen").Last(l => l.StartsWith("button ") && l.EndsWith(" \"" + label + "\""));
		string[] w = line.Substring(line.IndexOf(" at ") + 4).Split(' ');
		return Run(new[] { "tap " + w[0] + " " + w[1] }.Concat(then).ToArray());
	}

	public static string Misc(string key) { return Data.Instance.Text.misc[key]; }
	public static string Text(string text) { return "text \"" + text + "\""; }
	public static int Count(int from, string line) { return Player.Printed.Skip(from).Count(l => l == line); }

	public static Game Game() { GameObject g = GameObject.Find("Game"); return g == null ? null : g.GetComponent<Game>(); }
	public static Game.S? State() { Game g = Game(); return g == null ? null : g.game_state.value; }

	public static IEnumerable<T> Under<T>(Transform t) where T : Component
	{
		T c = t.GetComponent<T>();
		if (c != null && t.gameObject.activeInHierarchy) yield return c;
		for (int i = 0; i < t.childCount; i++)
			foreach (T d in Under<T>(t.GetChild(i))) yield return d;
	}

	// The arrow the player is asked to follow: it glows in its place (not sliding off after its combo);
	// in a copy round it shows "?" and the player repeats from memory.
	public static UIMoveArrow Arrow()
	{
		Game game = Game();
		return game == null ? null : Under<UIMoveArrow>(game.ui_canvas.transform)
			.FirstOrDefault(a => a.glow.enabled && Mathf.Abs(a.motion_pos_target.target.x) < 736);
	}

	// Whether a bomb is lit (the no-tap icon shows).
	public static bool Bomb() { GameObject g = GameObject.Find("No Tap Icon"); return g != null && g.GetComponent<Image>().enabled; }

	public static readonly string[] Swipes = { "tap 736 1000", "swipe 500 1000 1000 1000", "swipe 1000 1000 500 1000", "swipe 736 1250 736 750", "swipe 736 750 736 1250" };

	// The Game's own state, read to know which gesture is due (the player reads it off the screen).
	public static T Get<T>(string field) { return (T)typeof(Game).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Game()); }
	public static Move Due() { return Get<Combo>("combo").moves[Get<int>("move_idx")]; }

	// A move is due and the game takes it: Moves running, the round's intro and the last combo's pose over.
	public static bool Ready()
	{
		return State() == global::Game.S.Moves && !Game().game_state.changing
			&& Get<int>("round_intro_timer") < 0 && Get<int>("combo_pose_timer") <= 0 && Get<Combo>("combo") != null
			&& Get<int>("move_idx") < Get<Combo>("combo").moves.Count;
	}

	// Plays until `done`: taps through the TV's and the game's dialogue, sends the gesture due (`wait` frames
	// after each) and leaves bombs alone. `slip`: "move" sends one wrong gesture, "bomb" touches the first
	// bomb, "fail" sends every gesture wrong.
	public static List<string> PlayOn(Func<bool> done, string slip = null, int wait = 3, int frames = 12000)
	{
		int from = Player.Printed.Count;
		for (int start = Time.frameCount; !done();)
		{
			Assert.True(Time.frameCount - start < frames, "did not get there");
			bool ready = Ready(), bomb = ready && Due().mods.Contains(Move.Mod.Bomb);
			if (bomb && slip == "bomb")
			{
				Run("tap 736 1000", "wait 5");
				slip = null;
			}
			else if (ready && !bomb && (slip == "move" || slip == "fail"))
			{
				Run("wait 12", Swipes[Due().type == Move.TAP ? Move.UP : Move.TAP], "wait " + wait);
				if (slip == "move") slip = null;
			}
			else if (ready && !bomb)
				Run(Swipes[Due().type], "wait " + wait);
			else if (Player.ActiveScene == "TV" || State() == global::Game.S.Dialogue && !Game().game_state.changing && Game().game_state.time > 8)
				Run("tap 736 1000", "wait 10");
			else
				Run("wait 1");
		}
		return Player.Printed.GetRange(from, Player.Printed.Count - from);
	}
}
