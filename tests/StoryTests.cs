using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// Story mode through the host: TV intro, levels won and lost, outro, results, saved progress, a reload.
// The player reads the moves off the screen; the tests read them from the Game to know which gesture is due.
static class Story
{
	public static string Prefs;
	static readonly string[] World_at = { "300 988", "386 2186", "1057 1996", "560 1499", "1203 994" };

	// A fresh start on a save file (tutorial done) holding the given keys.
	public static void Start(params (string key, int value)[] save)
	{
		Prefs = Path.GetTempFileName();
		File.WriteAllText(Prefs, "i\tA_exists\t1\n" + string.Concat(save.Select(s => "i\tA_" + s.key + "\t" + s.value + "\n")));
		Restart();
	}

	// The host started again on the same save; the game's static data as a new process has it.
	public static void Restart()
	{
		Data.ResetScores();
		Data.timeOfLastAd = -1000;
		Play.Start(Prefs);
		Play.Run("wait 360", "tap 736 246", "wait 60");
	}

	public static List<string> OpenWorld(int w) { return Play.Run("tap " + World_at[w - 1], "wait 60", "screen"); }

	// Taps the button whose label the screen shows.
	public static List<string> Tap(string label, int wait = 60)
	{
		string line = Play.Run("screen").First(l => l.StartsWith("button ") && l.EndsWith(" \"" + label + "\""));
		string[] w = line.Substring(0, line.Length - label.Length - 3).Split(' ');
		return Play.Run("tap " + w[w.Length - 2] + " " + w[w.Length - 1], "wait " + wait);
	}

	public static Game Game { get { GameObject g = GameObject.Find("Game"); return g == null ? null : g.GetComponent<Game>(); } }
	public static T Get<T>(string field) { return (T)typeof(Game).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Game); }
	public static Game.S State { get { return Game.game_state.value; } }
	public static Move Due { get { return Get<Combo>("combo").moves[Get<int>("move_idx")]; } }

	public static bool Ready
	{
		get
		{
			return Player.ActiveScene == "Game" && Game != null && State == global::Game.S.Moves && !Game.game_state.changing
				&& Get<int>("round_intro_timer") < 0 && Get<int>("combo_pose_timer") <= 0 && Get<Combo>("combo") != null
				&& Get<int>("move_idx") < Get<Combo>("combo").moves.Count;
		}
	}

	public static string Gesture(int type)
	{
		return new[] { "tap 736 1200", "swipe 400 1200 1000 1200", "swipe 1000 1200 400 1200", "swipe 736 1500 736 900", "swipe 736 900 736 1500" }[type];
	}

	// One player action: a tap on a TV or Game dialogue, the due move (or a wrong one), else a frame.
	public static List<string> Step(bool wrong = false, int wait = 6)
	{
		if (Player.ActiveScene == "TV")
		{
			TVBehaviour tv = GameObject.Find("TV").GetComponent<TVBehaviour>();
			if (tv.tv_state != null && tv.tv_state.value == TVBehaviour.S.Cutscene && !tv.tv_state.changing) return Play.Run("tap 736 1000", "wait 20");
		}
		else if (Player.ActiveScene == "Game" && Game != null && Game.game_state != null)
		{
			if (State == global::Game.S.Dialogue && !Game.game_state.changing && Game.game_state.time > 8) return Play.Run("tap 736 1000", "wait 20");
			if (Ready && !Due.mods.Contains(Move.Mod.Bomb))
				return Play.Run(Gesture(wrong ? (Due.type == Move.TAP ? Move.UP : Move.TAP) : Due.type), "wait " + wait);
		}
		return Play.Run("wait 1");
	}

	public static List<string> PlayUntil(Func<bool> done, bool wrong = false, int wait = 6)
	{
		List<string> lines = new List<string>();
		for (int i = 0; !done(); i++)
		{
			Assert.True(i < 20000, "did not get there");
			lines.AddRange(Step(wrong, wait));
		}
		return lines;
	}

	public static bool InLevel(int level) { return Player.ActiveScene == "Game" && Game != null && Get<int>("level_idx") == level; }

	// World 1, level 0 with its first round replaced, played up to the first move due.
	public static void Enter(Round round, Game.S until = global::Game.S.Moves)
	{
		Start();
		((Dictionary<string, Round>)typeof(LevelData).GetField("rounds", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Data.Instance.Level))["1-0-0"] = round;
		OpenWorld(1);
		Tap(Data.Instance.Text.misc["play-story"]);
		PlayUntil(() => until == global::Game.S.Moves ? Ready : Player.ActiveScene == "Game" && Game != null && State == until);
	}

	public static Round Round(string flags, params string[] combos)
	{
		Round r = new Round(flags.Split(','), 200, out _);
		foreach (string c in combos) r.combos.Add(new StandardCombo(c[0] - '0', c.Substring(1), false, r.flipped, r.copy));
		return r;
	}
}

public class StoryTests
{

	// Neo Riot's climb swiped quickly (7.5 a second): each sign breaks once, every right swipe counts.
	[Theory]
	[InlineData(1, 1, 0, "Good evening! Dynamite here, live from Lakewood Plaza.", "Kick Ball", 6)]
	[InlineData(2, 3, 1, "Dynamite reporting from the streets of Neo Riot City!", "Neon Sign Crunch", 2)]
	public void LevelWonBySendingTheRightMoves(int world, int level, int progress, string intro, string effect, int wait)
	{
		Story.Start(("story_progress", progress), ("current_world", world), ("current_level", level), ("current_world_score", 100));
		Story.OpenWorld(world);
		Story.Tap(Data.Instance.Text.misc["continue-story"]);
		Assert.Contains(Play.Text(intro), Play.Run("tap 736 1000", "wait 20", "screen"));
		Story.PlayUntil(() => Story.Ready);
		Assert.Equal(level, Story.Get<int>("level_idx"));
		Assert.Equal(100, Story.Get<int>("score"));
		Assert.Contains("[audio] " + effect, Story.PlayUntil(() => Story.InLevel(level + 1), wait: wait));
		Assert.Equal(6, Story.Get<int>("hero_health_idx"));
		Assert.True(Story.Get<int>("streak") >= 2);
		Story.PlayUntil(() => Story.Ready);
		Assert.True(Story.Get<int>("score") > 100);
		Assert.Empty(Player.Errors);
	}

	[Fact]
	public void LevelLostByWrongMovesEndsInGameOverThenReplays()
	{
		Story.Start();
		Story.OpenWorld(1);
		Story.Tap(Data.Instance.Text.misc["play-story"]);
		Story.PlayUntil(() => Story.Ready);
		Story.PlayUntil(() => Story.State == Game.S.GameOver, wrong: true);
		var screen = Play.Run("wait 60", "screen");
		Assert.Contains(Play.Text(Data.Instance.Text.misc["last-chance-1"]), screen);
		Assert.Contains(Play.Text(Data.Instance.Text.misc["game-over-generic"]), screen);
		Assert.Contains(Play.Text(Data.Instance.Text.misc["gameover"]), screen);
		Assert.Contains("[ads] preroll played", Player.Printed);
		Assert.Contains("button Skewed Button at 1036 246", screen);
		Assert.Contains("button Skewed Button at 436 246", screen);
		Play.Run("tap 1036 246", "wait 30");
		Assert.Equal(Game.S.Dialogue, Story.State);
		Assert.Equal(0, Story.Get<int>("level_idx"));
		Assert.Equal(6, Story.Get<int>("hero_health_idx"));
		Assert.Empty(Player.Errors);
	}

	[Theory]
	[InlineData("tap 436 246")]
	[InlineData("key escape")]
	public void GameOverReturnToMapLeavesNoTVBehind(string back)
	{
		Story.Start();
		Story.OpenWorld(1);
		Story.Tap(Data.Instance.Text.misc["play-story"]);
		Story.PlayUntil(() => Story.Ready);
		Story.PlayUntil(() => Story.State == Game.S.GameOver, wrong: true);
		var screen = Play.Run("wait 60", back, "wait 60", "screen");
		Assert.Equal("Main", Player.ActiveScene);
		Assert.Null(GameObject.Find("TV Canvas"));
		Assert.Contains("text \"WORLD SELECT\"", screen);
		Assert.Empty(Player.Errors);
	}

	[Fact]
	public void WorldFinishedShowsTheOutroAndResultsAndSavesProgress()
	{
		Story.Start(("current_world", 1), ("current_level", 4), ("current_world_score", 300));
		Story.OpenWorld(1);
		Story.Tap(Data.Instance.Text.misc["continue-story"]);
		Story.PlayUntil(() => Player.ActiveScene == "Game");
		Story.PlayUntil(() => Player.ActiveScene == "TV");
		Assert.Contains(Play.Text("Lakewood Plaza safe again"), Play.Run("wait 10", "screen"));
		Story.PlayUntil(() => Player.ActiveScene == "Main");
		var results = Play.Run("wait 60", "screen");
		Assert.Contains(Play.Text("<size=90>Fog Fight at Lakewood Plaza!</size>\\nReporter Dynamite battles through the plaza\\n"), results);
		Assert.True(Data.result_score > 300);
		Assert.Contains(Play.Text(Data.result_score + " viewers tuned in!"), results);
		Assert.Equal(1, PlayerPrefs.GetInt("A_story_progress"));
		Assert.Equal(Data.result_score, PlayerPrefs.GetInt("A_story_score_1"));
		Assert.Equal(-1, PlayerPrefs.GetInt("A_current_world"));
		Assert.True(PlayerPrefs.GetInt("A_viewers") >= Data.result_score);
		var map = Play.Run("tap 436 166", "wait 90", "screen");
		Assert.Contains(map, l => l.StartsWith("button New Game Object at 386 2186"));
		Assert.Contains(Play.Text(Data.Instance.Text.misc["area-2"]), Story.OpenWorld(2));
		Assert.Empty(Player.Errors);
	}

	[Fact]
	public void ReloadResumesTheWorldAtTheSavedLevel()
	{
		Story.Start();
		Story.OpenWorld(1);
		Story.Tap(Data.Instance.Text.misc["play-story"]);
		Story.PlayUntil(() => Story.InLevel(2) && Story.Ready);
		int score = Story.Get<int>("score");
		Assert.Equal(1, PlayerPrefs.GetInt("A_current_world"));
		Assert.Equal(2, PlayerPrefs.GetInt("A_current_level"));
		Assert.Equal(score, PlayerPrefs.GetInt("A_current_world_score"));

		Story.Restart();
		Story.OpenWorld(1);
		Story.Tap(Data.Instance.Text.misc["continue-story"]);
		Story.PlayUntil(() => Story.Ready);
		Assert.Equal(2, Story.Get<int>("level_idx"));
		Assert.Equal(score, Story.Get<int>("score"));
		Assert.Empty(Player.Errors);
	}

	// The judging rules, on rounds of world 1's first level replaced for the test.

	[Fact]
	public void RightMoveAdvancesAWrongOneCostsHealthOnce()
	{
		Story.Enter(Story.Round("200", "0"));
		Assert.Contains("[audio] Swipe 1", Play.Run(Story.Gesture(Move.RIGHT), "wait 10"));
		Assert.Equal(1, Story.Get<int>("move_idx"));
		Assert.Contains("[device] vibrate", Play.Run(Story.Gesture(Move.UP), Story.Gesture(Move.UP), "wait 6"));
		Assert.Equal(5, Story.Get<int>("hero_health_idx"));
		Assert.Equal(Game.FailType.move, Story.Get<Game.FailType>("fail_type"));
		Assert.Equal(1, Story.Get<int>("move_idx"));
		Play.Run(Story.Gesture(Move.LEFT), "wait 6", Story.Gesture(Move.TAP), "wait 2");
		Assert.Equal(1, Story.Get<int>("combo_idx"));
		Assert.Equal(Game.S.Moves, Story.State);
	}

	// The round's last combo ends in a frame that also takes a finger: Moves is left, the input goes nowhere.
	[Fact]
	public void InputAsTheRoundEndsIsNotTakenByTheMovesItLeaves()
	{
		Story.Enter(Story.Round("200", "0"));
		Play.Run(Story.Gesture(Move.RIGHT), "wait 6", Story.Gesture(Move.LEFT), "wait 6", Story.Gesture(Move.TAP));
		for (int i = 0; i < 60 && Story.State == Game.S.Moves; i++) Play.Run("press 736 1200", "release");
		Assert.Equal(Game.S.Dialogue, Story.State);
		Assert.Empty(Player.Errors);
	}

	[Fact]
	public void ABombPassesUntouchedAndFailsWhenTouched()
	{
		Story.Enter(Story.Round("200", "0(1b)", "0(1b)"));
		Play.Run(Story.Gesture(Move.RIGHT), "wait 1");
		Assert.Contains(Move.Mod.Bomb, Story.Due.mods);
		Play.Run("wait 16");
		Assert.Equal(2, Story.Get<int>("move_idx"));
		Play.Run(Story.Gesture(Move.TAP));
		Story.PlayUntil(() => Story.Ready && Story.Get<int>("combo_idx") == 1);
		Play.Run(Story.Gesture(Move.RIGHT), "wait 2", "tap 736 1200", "wait 2");
		Assert.Equal(Game.FailType.bomb, Story.Get<Game.FailType>("fail_type"));
		Assert.Equal(Game.S.Dialogue, Story.State);
		Assert.Equal(5, Story.Get<int>("hero_health_idx"));
	}

	[Fact]
	public void FasterCombosRateBetterAndTimeRunningOutFails()
	{
		Story.Enter(Story.Round("200", "0", "0", "0"));
		var fast = Play.Run(Story.Gesture(Move.RIGHT), "wait 2", Story.Gesture(Move.LEFT), "wait 2", Story.Gesture(Move.TAP), "screen");
		Assert.Contains(Play.Text(Data.Instance.Text.misc["rating-0"]), fast);
		Story.PlayUntil(() => Story.Ready && Story.Get<int>("combo_idx") == 1);
		var slow = Play.Run(Story.Gesture(Move.RIGHT), "wait 150", Story.Gesture(Move.LEFT), "wait 150", Story.Gesture(Move.TAP), "screen");
		Assert.Contains(Play.Text(Data.Instance.Text.misc["rating-3"]), slow);
		Assert.Equal(2, Story.Get<int>("streak"));
		Story.PlayUntil(() => Story.Ready && Story.Get<int>("combo_idx") == 2);
		Play.Run("wait " + (int)(Story.Game.ComboTimeTotal() * 30 + 5));
		Assert.Equal(Game.FailType.timepose, Story.Get<Game.FailType>("fail_type"));
		Assert.Equal(Game.S.Dialogue, Story.State);
	}

	[Fact]
	public void DoubleAndTripleMovesTakeTwoAndThreeSwipes()
	{
		Story.Enter(Story.Round("200", "0(0d)", "0(0t)"));
		Assert.Equal((200 + 150 + 100 + 100) / 30f, Story.Game.ComboTimeTotal(), 3);
		Play.Run(Story.Gesture(Move.RIGHT), "wait 6");
		Assert.Equal(0, Story.Get<int>("move_idx"));
		Play.Run(Story.Gesture(Move.RIGHT), "wait 6");
		Assert.Equal(1, Story.Get<int>("move_idx"));
		Play.Run(Story.Gesture(Move.LEFT), "wait 6", Story.Gesture(Move.TAP));
		Story.PlayUntil(() => Story.Ready && Story.Get<int>("combo_idx") == 1);
		Assert.Equal((200 + 200 + 100 + 100) / 30f, Story.Game.ComboTimeTotal(), 3);
		Play.Run(Story.Gesture(Move.RIGHT), "wait 6", Story.Gesture(Move.RIGHT), "wait 6");
		Assert.Equal(0, Story.Get<int>("move_idx"));
		Play.Run(Story.Gesture(Move.RIGHT), "wait 6");
		Assert.Equal(1, Story.Get<int>("move_idx"));
		Assert.Equal(6, Story.Get<int>("hero_health_idx"));
	}

	[Fact]
	public void AFlippedRoundMirrorsTheViewButNotTheMoves()
	{
		Story.Enter(Story.Round("200,f", "0"));
		CameraMotion camera = GameObject.Find("Main Camera").GetComponent<CameraMotion>();
		Assert.True(camera.flipped);
		Assert.Contains(Move.Mod.Flip, Story.Due.mods);
		Play.Run(Story.Gesture(Move.RIGHT), "wait 6", Story.Gesture(Move.LEFT), "wait 6", Story.Gesture(Move.TAP));
		Story.PlayUntil(() => Story.State == Game.S.Dialogue && !Story.Game.game_state.changing);
		Assert.False(camera.flipped);
		Assert.Equal(6, Story.Get<int>("hero_health_idx"));
	}

	[Fact]
	public void ACopyRoundIsShownByTheOpponentThenRepeated()
	{
		Story.Enter(Story.Round("200,c", "0", "1"), Game.S.CopyMoves);
		Play.Run("wait 20", Story.Gesture(Move.UP), "wait 100");
		Assert.True(Story.Get<int>("move_idx") > 0 || Story.Get<int>("combo_idx") > 0);
		Assert.Equal(6, Story.Get<int>("hero_health_idx"));
		Story.PlayUntil(() => Story.Ready);
		Assert.Equal(0, Story.Get<int>("combo_idx"));
		Assert.Contains(Move.Mod.Missing, Story.Due.mods);
		Story.PlayUntil(() => Story.State == Game.S.Dialogue);
		Assert.Equal(2, Story.Get<int>("streak"));
		Assert.Empty(Player.Errors);
	}
}
