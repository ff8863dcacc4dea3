using System.Collections.Generic;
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
		Prefs = Play.Save(save.Select(s => "A_" + s.key + " " + s.value).Prepend("A_exists 1").ToArray());
		Restart();
	}

	// The host started again on the same save; the game's static data as a new process has it.
	public static void Restart()
	{
		Data.ResetScores();
		Data.timeOfLastAd = -1000;
		Play.Map(Prefs);
	}

	public static List<string> OpenWorld(int w) { return Play.Run("tap " + World_at[w - 1], "wait 60", "screen"); }

	public static bool InLevel(int level) { return Player.ActiveScene == "Game" && Play.Game() != null && Play.Get<int>("level_idx") == level; }

	// World 1, level 0 with its first round replaced, played up to the first move due.
	public static void Enter(Round round, Game.S until = global::Game.S.Moves)
	{
		Start();
		((Dictionary<string, Round>)typeof(LevelData).GetField("rounds", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Data.Instance.Level))["1-0-0"] = round;
		OpenWorld(1);
		Play.Tap(Data.Instance.Text.misc["play-story"], "wait 60");
		Play.PlayOn(() => until == global::Game.S.Moves ? Play.Ready() : Play.State() == until);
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

	// Swiped quickly (6 a second): Neo Riot's signs break once each, every right swipe counts.
	[Theory]
	[InlineData(1, 1, 0, "Good evening! Dynamite here, live from Lakewood Plaza.", "Kick Ball")]
	[InlineData(2, 3, 1, "Dynamite reporting from the streets of Neo Riot City!", "Neon Sign Crunch")]
	public void LevelWonBySendingTheRightMoves(int world, int level, int progress, string intro, string effect)
	{
		Story.Start(("story_progress", progress), ("current_world", world), ("current_level", level), ("current_world_score", 100));
		Story.OpenWorld(world);
		Play.Tap(Data.Instance.Text.misc["continue-story"], "wait 60");
		Assert.Contains(Play.Text(intro), Play.Run("tap 736 1000", "wait 20", "screen"));
		Play.PlayOn(() => Play.Ready());
		Assert.Equal(level, Play.Get<int>("level_idx"));
		Assert.Equal(100, Play.Get<int>("score"));
		Assert.Contains("[audio] " + effect, Play.PlayOn(() => Story.InLevel(level + 1)));
		Assert.Equal(6, Play.Get<int>("hero_health_idx"));
		Assert.True(Play.Get<int>("streak") >= 2);
		Play.PlayOn(() => Play.Ready());
		Assert.True(Play.Get<int>("score") > 100);
		Assert.Empty(Player.Errors);
	}

	// A news line that closes a cutscene shows on the TV's banner; the next tap ends the cutscene.
	[Fact]
	public void ANewsLineLastInTheCutsceneShowsOnTheBannerThenTheNextTapEndsIt()
	{
		Story.Start();
		Story.OpenWorld(1);
		Play.Tap(Data.Instance.Text.misc["play-story"], "wait 60");
		GameObject.Find("TV").GetComponent<TVBehaviour>().dialogue = new List<Dialogue> {
			new Dialogue { speaker = Data.Instance.Text.characters["NEWS"], text = "Plaza reopens" }, new Dialogue { end = true } };
		Assert.Contains(Play.Text("Plaza reopens"), Play.Run("tap 736 1000", "wait 10", "screen"));
		Assert.Equal("TV", Player.ActiveScene);
		Play.Run("tap 736 1000", "wait 60");
		Assert.Equal("Game", Player.ActiveScene);
		Assert.Empty(Player.Errors);
	}

	[Fact]
	public void LevelLostByWrongMovesEndsInGameOverThenReplays()
	{
		Story.Start();
		Story.OpenWorld(1);
		Play.Tap(Data.Instance.Text.misc["play-story"], "wait 60");
		Play.PlayOn(() => Play.Ready());
		Play.PlayOn(() => Play.State() == Game.S.GameOver, slip: "fail");
		var screen = Play.Run("wait 60", "screen");
		Assert.Contains(Play.Text(Data.Instance.Text.misc["last-chance-1"]), screen);
		Assert.Contains(Play.Text(Data.Instance.Text.misc["game-over-generic"]), screen);
		Assert.Contains(Play.Text(Data.Instance.Text.misc["gameover"]), screen);
		Assert.Contains("[ads] preroll played", Player.Printed);
		Assert.Contains("button Skewed Button at 1036 246", screen);
		Assert.Contains("button Skewed Button at 436 246", screen);
		Play.Run("tap 1036 246", "wait 30");
		Assert.Equal(Game.S.Dialogue, Play.State());
		Assert.Equal(0, Play.Get<int>("level_idx"));
		Assert.Equal(6, Play.Get<int>("hero_health_idx"));
		Assert.Empty(Player.Errors);
	}

	[Theory]
	[InlineData("tap 436 246")]
	[InlineData("key escape")]
	public void GameOverReturnToMapLeavesNoTVBehind(string back)
	{
		Story.Start();
		Story.OpenWorld(1);
		Play.Tap(Data.Instance.Text.misc["play-story"], "wait 60");
		Play.PlayOn(() => Play.Ready());
		Play.PlayOn(() => Play.State() == Game.S.GameOver, slip: "fail");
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
		Play.Tap(Data.Instance.Text.misc["continue-story"], "wait 60");
		Play.PlayOn(() => Player.ActiveScene == "Game");
		Play.PlayOn(() => Player.ActiveScene == "TV");
		Assert.Contains(Play.Text("Lakewood Plaza safe again"), Play.Run("wait 10", "screen"));
		Play.PlayOn(() => Player.ActiveScene == "Main");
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
		Play.Tap(Data.Instance.Text.misc["play-story"], "wait 60");
		Play.PlayOn(() => Story.InLevel(2) && Play.Ready());
		int score = Play.Get<int>("score");
		Assert.Equal(1, PlayerPrefs.GetInt("A_current_world"));
		Assert.Equal(2, PlayerPrefs.GetInt("A_current_level"));
		Assert.Equal(score, PlayerPrefs.GetInt("A_current_world_score"));

		Story.Restart();
		Story.OpenWorld(1);
		Play.Tap(Data.Instance.Text.misc["continue-story"], "wait 60");
		Play.PlayOn(() => Play.Ready());
		Assert.Equal(2, Play.Get<int>("level_idx"));
		Assert.Equal(score, Play.Get<int>("score"));
		Assert.Empty(Player.Errors);
	}

	// The judging rules, on rounds of world 1's first level replaced for the test.

	[Fact]
	public void RightMoveAdvancesAWrongOneCostsHealthOnce()
	{
		Story.Enter(Story.Round("200", "0"));
		Assert.Contains("[audio] Swipe 1", Play.Run(Play.Swipes[Move.RIGHT], "wait 10"));
		Assert.Equal(1, Play.Get<int>("move_idx"));
		Assert.Contains("[device] vibrate", Play.Run(Play.Swipes[Move.UP], Play.Swipes[Move.UP], "wait 6"));
		Assert.Equal(5, Play.Get<int>("hero_health_idx"));
		Assert.Equal(Game.FailType.move, Play.Get<Game.FailType>("fail_type"));
		Assert.Equal(1, Play.Get<int>("move_idx"));
		Play.Run(Play.Swipes[Move.LEFT], "wait 6", Play.Swipes[Move.TAP], "wait 2");
		Assert.Equal(1, Play.Get<int>("combo_idx"));
		Assert.Equal(Game.S.Moves, Play.State());
	}

	// The round's last combo ends in a frame that also takes a finger: Moves is left, the input goes nowhere.
	[Fact]
	public void InputAsTheRoundEndsIsNotTakenByTheMovesItLeaves()
	{
		Story.Enter(Story.Round("200", "0"));
		Play.Run(Play.Swipes[Move.RIGHT], "wait 6", Play.Swipes[Move.LEFT], "wait 6", Play.Swipes[Move.TAP]);
		for (int i = 0; i < 60 && Play.State() == Game.S.Moves; i++) Play.Run("press 736 1200", "release");
		Assert.Equal(Game.S.Dialogue, Play.State());
		Assert.Empty(Player.Errors);
	}

	[Fact]
	public void ABombPassesUntouchedAndFailsWhenTouched()
	{
		Story.Enter(Story.Round("200", "0(1b)", "0(1b)"));
		Play.Run(Play.Swipes[Move.RIGHT], "wait 1");
		Assert.Contains(Move.Mod.Bomb, Play.Due().mods);
		Play.Run("wait 16");
		Assert.Equal(2, Play.Get<int>("move_idx"));
		Play.Run(Play.Swipes[Move.TAP]);
		Play.PlayOn(() => Play.Ready() && Play.Get<int>("combo_idx") == 1);
		Play.Run(Play.Swipes[Move.RIGHT], "wait 2", "tap 736 1200", "wait 2");
		Assert.Equal(Game.FailType.bomb, Play.Get<Game.FailType>("fail_type"));
		Assert.Equal(Game.S.Dialogue, Play.State());
		Assert.Equal(5, Play.Get<int>("hero_health_idx"));
	}

	[Fact]
	public void FasterCombosRateBetterAndTimeRunningOutFails()
	{
		Story.Enter(Story.Round("200", "0", "0", "0"));
		var fast = Play.Run(Play.Swipes[Move.RIGHT], "wait 2", Play.Swipes[Move.LEFT], "wait 2", Play.Swipes[Move.TAP], "screen");
		Assert.Contains(Play.Text(Data.Instance.Text.misc["rating-0"]), fast);
		Play.PlayOn(() => Play.Ready() && Play.Get<int>("combo_idx") == 1);
		var slow = Play.Run(Play.Swipes[Move.RIGHT], "wait 150", Play.Swipes[Move.LEFT], "wait 150", Play.Swipes[Move.TAP], "screen");
		Assert.Contains(Play.Text(Data.Instance.Text.misc["rating-3"]), slow);
		Assert.Equal(2, Play.Get<int>("streak"));
		Play.PlayOn(() => Play.Ready() && Play.Get<int>("combo_idx") == 2);
		Play.Run("wait " + (int)(Play.Game().ComboTimeTotal() * 30 + 5));
		Assert.Equal(Game.FailType.timepose, Play.Get<Game.FailType>("fail_type"));
		Assert.Equal(Game.S.Dialogue, Play.State());
	}

	[Fact]
	public void DoubleAndTripleMovesTakeTwoAndThreeSwipes()
	{
		Story.Enter(Story.Round("200", "0(0d)", "0(0t)"));
		Assert.Equal((200 + 150 + 100 + 100) / 30f, Play.Game().ComboTimeTotal(), 3);
		Play.Run(Play.Swipes[Move.RIGHT], "wait 6");
		Assert.Equal(0, Play.Get<int>("move_idx"));
		Play.Run(Play.Swipes[Move.RIGHT], "wait 6");
		Assert.Equal(1, Play.Get<int>("move_idx"));
		Play.Run(Play.Swipes[Move.LEFT], "wait 6", Play.Swipes[Move.TAP]);
		Play.PlayOn(() => Play.Ready() && Play.Get<int>("combo_idx") == 1);
		Assert.Equal((200 + 200 + 100 + 100) / 30f, Play.Game().ComboTimeTotal(), 3);
		Play.Run(Play.Swipes[Move.RIGHT], "wait 6", Play.Swipes[Move.RIGHT], "wait 6");
		Assert.Equal(0, Play.Get<int>("move_idx"));
		Play.Run(Play.Swipes[Move.RIGHT], "wait 6");
		Assert.Equal(1, Play.Get<int>("move_idx"));
		Assert.Equal(6, Play.Get<int>("hero_health_idx"));
	}

	[Fact]
	public void AFlippedRoundMirrorsTheViewButNotTheMoves()
	{
		Story.Enter(Story.Round("200,f", "0"));
		CameraMotion camera = GameObject.Find("Main Camera").GetComponent<CameraMotion>();
		Assert.True(camera.flipped);
		Assert.Contains(Move.Mod.Flip, Play.Due().mods);
		Play.Run(Play.Swipes[Move.RIGHT], "wait 6", Play.Swipes[Move.LEFT], "wait 6", Play.Swipes[Move.TAP]);
		Play.PlayOn(() => Play.State() == Game.S.Dialogue && !Play.Game().game_state.changing);
		Assert.False(camera.flipped);
		Assert.Equal(6, Play.Get<int>("hero_health_idx"));
	}

	[Fact]
	public void ACopyRoundIsShownByTheOpponentThenRepeated()
	{
		Story.Enter(Story.Round("200,c", "0", "1"), Game.S.CopyMoves);
		Play.Run("wait 20", Play.Swipes[Move.UP], "wait 100");
		Assert.True(Play.Get<int>("move_idx") > 0 || Play.Get<int>("combo_idx") > 0);
		Assert.Equal(6, Play.Get<int>("hero_health_idx"));
		Play.PlayOn(() => Play.Ready());
		Assert.Equal(0, Play.Get<int>("combo_idx"));
		Assert.Contains(Move.Mod.Missing, Play.Due().mods);
		Play.PlayOn(() => Play.State() == Game.S.Dialogue);
		Assert.Equal(2, Play.Get<int>("streak"));
		Assert.Empty(Player.Errors);
	}
}
