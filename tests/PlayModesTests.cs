using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Play;

// Challenge mode, the tutorial, pause, battery pause, the video ad and vibration, played through the host;
// then the challenge rounds LevelData generates.
public class PlayModesTests
{
	static readonly string[] Unlocked = { "A_exists 1", "A_story_progress 5", "A_viewers 20000" };
	const string OPTIONS = "tap 246 193", PAUSE = "tap 736 2426";

	static void Challenge(int world)
	{
		Map(Save(Unlocked));
		Tap(GameObject.Find("Main").GetComponent<Main>().world_buttons[world - 1]);
		Play.Run("wait 30");
		Tap("Play Challenge");
		Play.Run("wait 5");
	}

	static List<string> Screen() { return Play.Run("screen"); }

	static readonly string[] Keys = { "space", "right", "left", "down", "up" };

	// Challenge of each world: rising rounds, the challenge and fail lines, game over, results, the map.
	[Theory]
	[InlineData(1)]
	[InlineData(2)]
	[InlineData(3)]
	[InlineData(4)]
	[InlineData(5)]
	public void ChallengeRunsRisingRoundsUntilTheHeroFallsThenResultsAndBackToTheMap(int world)
	{
		Challenge(world);
		Assert.Equal("Loading", Player.ActiveScene);
		int from = Player.Printed.Count;
		PlayOn(() => Count(from, "[audio] Round Begin") == 3);
		List<string> screen = Screen();
		Assert.Contains(Text(Misc("round") + " 3"), screen);
		Assert.Contains(Text(Data.story.GetChallengeDialouge(world, "0", false)[0].text), screen);
		Assert.Contains(Text(Data.story.GetChallengeDialouge(world, "1", false)[0].text), screen);
		for (int i = 0; i < 200 && State() != global::Game.S.Dialogue; i++) Play.Run("wait 10");
		List<Dialogue> pose, action;
		Data.story.GetFailDialogue(world, global::Game.FailType.timepose, out pose);
		Data.story.GetFailDialogue(world, global::Game.FailType.timeaction, out action);
		screen = Play.Run("wait 20", "screen");
		Assert.True(screen.Contains(Text(pose[0].text)) || screen.Contains(Text(action[0].text)));
		PlayOn(() => State() == global::Game.S.GameOver, slip: "fail");
		List<string> lines = Play.Run("wait 100", "screen");
		Assert.Contains(Text(Data.story.GetChallengeDialouge(world, "gameover-0", false)[0].text), lines);
		int score = Data.result_score;
		int place = 1 + ScoreData.scores[global::Game.Type.Challenge][world - 1].Values.Count(s => s > score);
		Assert.True(score > 0);
		Assert.Equal(score, Data.GetScore(global::Game.Type.Challenge, false, world));
		Assert.Contains(Text(score + " " + Misc("viewers-tuned-in")), lines);
		Assert.Equal(score, int.Parse(lines[lines.IndexOf(Text(place + ". YOU")) + 1].Split('"')[1]));
		Tap(GameObject.Find("Results").GetComponent<Results>().return_map);
		Play.Run("wait 30");
		Assert.Equal("Main", Player.ActiveScene);
		Assert.Equal(score, PlayerPrefs.GetInt("A_challenge_score_" + world));
		Assert.Empty(Player.Errors);
	}

	// Tutorial (here from the title on a first run): its rounds, then story world 1.
	[Fact]
	public void TutorialPlaysItsTwoLevelsThenStartsStoryWorldOne()
	{
		Play.Start(Save());
		Play.Run("wait 360", "tap 736 246");
		for (int i = 0; i < 100 && Player.ActiveScene == "Main"; i++) Play.Run("wait 1");
		Assert.Equal("Loading", Player.ActiveScene);
		PlayOn(() => Arrow() != null);
		List<string> screen = Screen();
		Assert.Contains(Text(Data.story.GetTutorialDialogue(0, 0)), screen);
		Assert.Contains(Text(Misc("move-" + (int)Arrow().type)), screen);
		int from = Player.Printed.Count;
		Play.Run("wait 900");
		Assert.Equal(0, Count(from, "[audio] Fail Combo"));
		Assert.Equal(global::Game.S.Moves, State());
		PlayOn(Bomb);
		Play.Run("wait 40");
		Assert.True(Bomb());
		Play.Run("key space", "wait 30");
		Assert.Contains(Text(Data.story.GetTutorialFailDialogue(0, 0)[0].text), Screen());
		PlayOn(Bomb);
		Play.Run("wait 75");
		Assert.False(Bomb());
		PlayOn(() => Player.ActiveScene == "TV");
		Assert.Equal(global::Game.Type.Story, Data.game_type);
		Assert.Equal(1, Data.world_idx);
		Assert.Equal(1, PlayerPrefs.GetInt("A_exists"));
		Assert.Empty(Player.Errors);
	}

	// Pause: button, Escape, the application pausing; resume; mute there; return to the map, also from the TV.
	[Fact]
	public void PauseMenuFromButtonEscapeOrTheDeviceResumesMutesAndReturnsToTheMap()
	{
		Challenge(1);
		PlayOn(() => Arrow() != null);
		Assert.Contains(Text(Misc("paused")), Play.Run(PAUSE, "wait 5", "screen"));
		PauseMenu menu = Under<PauseMenu>(Game().ui_canvas.transform).Single();
		int from = Player.Printed.Count;
		Play.Run("key " + Keys[(int)Arrow().type], "key up", "wait 5");
		Assert.Equal(0, Count(from, "[audio] Fail Combo") + Player.Printed.Skip(from).Count(l => l.StartsWith("[audio] Swipe")));
		Tap(menu.play);
		Assert.DoesNotContain(Text(Misc("paused")), Play.Run("wait 5", "screen"));
		Assert.Contains(Text(Misc("paused")), Play.Run("key escape", "wait 5", "screen"));
		Assert.Contains(Text(Misc("return-map-prompt")), Play.Run("key escape", "wait 20", "screen"));
		Assert.DoesNotContain(Text(Misc("return-map-prompt")), Play.Run("key escape", "wait 20", "screen"));
		Tap(menu.play);
		Assert.Contains(Text(Misc("paused")), Play.Run("wait 5", "pause", "wait 30", "resume", "wait 5", "screen"));
		Tap(Under<MuteButton>(menu.transform).ElementAt(1));
		Assert.False(Data.sound);
		Assert.Equal(0, PlayerPrefs.GetInt("sound", 1));
		Tap(menu.return_map);
		Play.Run("wait 20");
		Tap(Misc("return-map"));
		Play.Run("wait 30");
		Assert.Equal("Main", Player.ActiveScene);
		Play.Run("tap 300 988", "wait 30");
		Tap("Play Story");
		Play.Run("wait 60");
		Assert.Equal("TV", Player.ActiveScene);
		Tap(GameObject.Find("Pause Button").transform);
		Assert.Contains(Text(Misc("paused")), Play.Run("wait 5", "screen"));
		Play.Run("key escape", "wait 20");
		Tap(Misc("return-map"));
		Play.Run("wait 30");
		Assert.Equal("Main", Player.ActiveScene);
		Assert.Null(GameObject.Find("TV Canvas"));
		Assert.Empty(Player.Errors);
	}

	// Battery: falling to the low threshold pauses the game.
	[Fact]
	public void LowBatteryPausesTheGame()
	{
		Challenge(1);
		PlayOn(() => Arrow() != null);
		Assert.DoesNotContain(Text(Misc("paused")), Play.Run("battery 40", "wait 31", "screen"));
		Assert.Contains(Text(Misc("paused")), Play.Run("battery 15", "wait 31", "screen"));
		Assert.Empty(Player.Errors);
	}

	// Video ad: at the TV outro, its bonus on the results; at game over, then not again within the cool-down.
	[Fact]
	public void PrerollAdsPlayAtTheOutroAndGameOverAndTheBonusIsCounted()
	{
		Map(Save("A_exists 1", "A_current_world 1", "A_current_level 4"));
		Play.Run("tap 300 988", "wait 30");
		Tap(Misc("continue-story"));
		for (int i = 0; i < 40 && Player.ActiveScene != "Game"; i++) Play.Run("tap 736 1000", "wait 20");
		PlayOn(() => Player.ActiveScene == "TV");
		int from = Player.Printed.Count;
		for (int i = 0; i < 40 && Player.ActiveScene == "TV"; i++) Play.Run("tap 736 1000", "wait 20");
		Assert.Equal(1, Count(from, "[ads] preroll played"));
		Assert.Equal(1, Data.result_ads);
		Assert.Contains(Text(Data.result_score + "\\n" + Data.result_streak + "<size=40>x1</size>\\n1<size=40>x250</size>"), Screen());
		Assert.Equal(Data.result_viewers, Data.viewers);
		Assert.Equal(Data.viewers, PlayerPrefs.GetInt("A_viewers"));

		Challenge(1);
		from = Player.Printed.Count;
		PlayOn(() => State() == global::Game.S.GameOver, slip: "fail");
		Play.Run("wait 100");
		Assert.Equal(1, Count(from, "[ads] preroll played"));
		Tap(GameObject.Find("Results").GetComponent<Results>().play);
		Play.Run("wait 5");
		Assert.Equal("Loading", Player.ActiveScene);
		PlayOn(() => State() == global::Game.S.GameOver, slip: "fail");
		Play.Run("wait 100");
		Assert.Equal(1, Count(from, "[ads] preroll played"));
		Assert.True(GameObject.Find("Results").activeInHierarchy);
		Play.Run("wait 5400");
		Tap(GameObject.Find("Results").GetComponent<Results>().play);
		Play.Run("wait 5");
		Assert.Equal(2, Count(from, "[ads] preroll played"));
		Assert.Equal("Loading", Player.ActiveScene);
		Assert.Empty(Player.Errors);
	}

	// Vibration: a failed move vibrates with vibration on (options or pause menu), not with it off.
	[Fact]
	public void FailsVibrateOnlyWithVibrationOn()
	{
		Map(Save(Unlocked));
		Play.Run(OPTIONS, "wait 30", "tap 1106 2096");
		Assert.False(Data.vibration);
		Play.Run(OPTIONS, "wait 30", "tap 300 988", "wait 30");
		Tap("Play Challenge");
		PlayOn(() => Arrow() != null);
		int from = Player.Printed.Count;
		Play.Run("wait 10", "key " + Keys[((int)Arrow().type + 1) % 5], "wait 5");
		Assert.Equal(1, Count(from, "[audio] Fail Combo"));
		Assert.Equal(0, Count(from, "[device] vibrate"));
		Play.Run(PAUSE, "wait 5");
		PauseMenu menu = Under<PauseMenu>(Game().ui_canvas.transform).Single();
		Tap(Under<MuteButton>(menu.transform).ElementAt(2));
		Tap(menu.play);
		from = Player.Printed.Count;
		Play.Run("wait 20", "key " + Keys[((int)Arrow().type + 1) % 5], "wait 5");
		Assert.Equal(1, Count(from, "[device] vibrate"));
		Assert.Equal(1, PlayerPrefs.GetInt("vibration"));
		Assert.Empty(Player.Errors);
	}

	// The challenge generator (LevelData.GetRound in Challenge mode), round after round as the game asks:
	// `combos` is the number of combos played before the round.
	static IEnumerable<(int r, int combos, Round round)> Rounds(int world, int count = 13)
	{
		Player.Reset();
		LevelData levels = new LevelData();
		Data.game_type = global::Game.Type.Challenge;
		Data.follow_up = false;
		Data.world_idx = world;
		for (int r = 0, combos = -1; r < count; r++)
		{
			Round round = levels.GetRound(0, r, combos);
			yield return (r, combos, round);
			combos += round.combos.Count;
		}
	}

	static bool Flipped(int r) { return r > 3 && r % 2 == 0; }

	[Fact]
	public void ChallengeRoundsGrowHarderRoundByRoundInEachWorld()
	{
		int[] neo_times = { 50, 40, 30, 23, 19, 17, 15, 13, 11, 10, 9, 8 }, factory_times = { 60, 45, 35, 30, 35, 25, 30, 20 };
		foreach (var (r, n, round) in Rounds(1))
		{
			Assert.Equal(4 + r, round.combos.Count);
			Assert.Equal(Math.Max(100 - n * 15, 40), round.combo_time);
			Assert.True(round.timed && !round.copy && round.flipped == Flipped(r));
			Assert.All(round.combos, c => Assert.True(c is StandardCombo && c.type < Math.Min(5 + n / 3, 6)));
			Assert.All(round.combos.SelectMany(c => c.moves), m => Assert.True(!Flipped(r) || m.mods.Contains(Move.Mod.Flip)));
		}
		foreach (var (r, n, round) in Rounds(2))
		{
			Assert.Equal(new[] { 3, 4, 5, 6 }, round.combos.Select(c => c.moves.Count));
			Assert.All(round.combos, c => Assert.Equal(Combo.CUSTOM, c.type));
			Assert.Equal(neo_times[Math.Min(r, 11)], round.combo_time);
		}
		foreach (var (r, n, round) in Rounds(3))
		{
			Assert.Equal(new[] { 3, 4, 5, 6 }, round.combos.Select(c => c.moves.Count));
			Assert.Equal(Math.Max(70 - r * 15, 30), round.combo_time);
		}
		foreach (var (r, n, round) in Rounds(4))
		{
			Assert.Equal(4 + r, round.combos.Count);
			Assert.Equal(factory_times[Math.Min(r, 7)], round.combo_time);
			Assert.Equal(Flipped(r), round.flipped);
			Assert.All(round.combos, c => Assert.Equal(EnidCombo.enid_combo_moves[c.type], c.moves.Select(m => m.type)));
		}
		foreach (var (r, n, round) in Rounds(5))
		{
			Assert.Equal(1 + r / 2, round.combos.Count);
			Assert.Equal(Math.Max(70 - r * 10, 30), round.combo_time);
			Assert.True(round.copy);
			Assert.All(round.combos, c => Assert.True(c.type < Math.Min(9, r + 5) && c.moves.All(m => m.mods.Contains(Move.Mod.Missing))));
		}
	}

	// Walks a combo over the places: each move from `forward` one up, from `back` one down, others stay.
	static void AssertWalk(Combo c, int r, int[] forward, int[] back, int places, int start, int free_run)
	{
		Assert.Equal(Combo.CUSTOM, c.type);
		Assert.Equal(3 + r, c.moves.Count);
		int place = start, run = 0;
		foreach (Move m in c.moves)
		{
			bool side = forward.Contains(m.type) || back.Contains(m.type);
			place += forward.Contains(m.type) ? 1 : back.Contains(m.type) ? -1 : 0;
			run = side ? 0 : run + 1;
			Assert.InRange(place, 0, places - 1);
			Assert.InRange(run, 0, free_run);
			Assert.Equal(m.type == Move.BOMB, m.mods.Contains(Move.Mod.Bomb));
		}
		Assert.Equal(start, place);
		Assert.True(forward.Contains(c.moves[0].type) || back.Contains(c.moves[0].type));
	}

	[Fact]
	public void ActionCombosLeaveTheirPlaceAndComeBackWithShortFreeRuns()
	{
		Player.Reset();
		List<int> up = new List<int> { Move.UP }, down = new List<int> { Move.DOWN }, right = new List<int> { Move.RIGHT }, left = new List<int> { Move.LEFT };
		for (int i = 0; i < 200; i++)
		{
			int r = i % 4;
			AssertWalk(ActionComboCreator.GetActionCombo(r, right, left, up, 2, 0, 2), r, new[] { Move.RIGHT }, new[] { Move.LEFT }, 2, 0, 2);
			AssertWalk(ActionComboCreator.GetActionCombo(r, up, down, new List<int> { Move.RIGHT, Move.BOMB }, 3, 1, 1), r, new[] { Move.UP }, new[] { Move.DOWN }, 3, 1, 1);
		}
		foreach (var (r, n, round) in Rounds(2))
			for (int i = 0; i < 4; i++) AssertWalk(round.combos[i], i, new[] { Move.RIGHT }, new[] { Move.LEFT }, 2, 0, 2);
		List<Move> sewer_moves = new List<Move>();
		foreach (var (r, n, round) in Rounds(3))
			for (int i = 0; i < 4; i++) { AssertWalk(round.combos[i], i, new[] { Move.UP }, new[] { Move.DOWN }, 3, 1, 1); sewer_moves.AddRange(round.combos[i].moves); }
		Assert.Contains(sewer_moves, m => m.type == Move.BOMB);
		Assert.Contains(sewer_moves, m => m.type == Move.RIGHT);
	}

	[Fact]
	public void ModsNeverPutABombOnTheFirstMove()
	{
		List<Move.Mod> early = new List<Move.Mod>(), late = new List<Move.Mod>();
		foreach (var (r, n, round) in Rounds(1, 16))
			foreach (Combo c in round.combos)
			{
				Assert.DoesNotContain(Move.Mod.Bomb, c.moves[0].mods);
				List<Move.Mod> mods = c.moves.SelectMany(m => m.mods).Where(m => m != Move.Mod.Flip || !round.flipped).ToList();
				Assert.InRange(mods.Count, 0, 2);
				(n < 5 ? early : late).AddRange(mods);
			}
		Assert.NotEmpty(early);
		Assert.All(early, m => Assert.Equal(Move.Mod.Bomb, m));
		Assert.Equal(new[] { Move.Mod.Bomb, Move.Mod.Double, Move.Mod.Triple, Move.Mod.Flip }, late.Distinct().OrderBy(m => m));
		int bombs = 0;
		foreach (var (r, n, round) in Rounds(4))
			foreach (Combo c in round.combos)
				for (int i = 0; i < c.moves.Count; i++)
					if (c.moves[i].mods.Contains(Move.Mod.Bomb))
					{
						bombs++;
						Assert.True(r > 1 && i > 0 && c.moves[i - 1].type == Move.DOWN);
					}
		Assert.True(bombs > 0);
	}
}
