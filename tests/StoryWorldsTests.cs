using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Play;

// Story in the Sewers, the Robot Factory and the News Tower (their own levels), the credits after the
// last world, the follow-up episodes, played through the host; then the custom and action combo rules.
public class StoryWorldsTests
{
	// From the map: the world's details, the button with this label, then taps through the TV intro.
	static void Start(int world, string label)
	{
		Tap(GameObject.Find("Main").GetComponent<Main>().world_buttons[world - 1]);
		Assert.True(Shown(label));
		Tap(label);
		Play.Run("wait 30");
		Assert.Equal("TV", Player.ActiveScene);
		for (int i = 0; i < 40 && Player.ActiveScene != "Game"; i++) Play.Run("tap 736 1000", "wait 20");
		Assert.Equal("Game", Player.ActiveScene);
	}

	// Whether a button with this label sits on the screen.
	static bool Shown(string label)
	{
		return Play.Run("wait 30", "screen").Any(l => l.StartsWith("button ") && l.EndsWith(" \"" + label + "\"")
			&& int.Parse(l.Substring(l.IndexOf(" at ") + 4).Split(' ')[1]) is int y && y > 0 && y < 2592);
	}

	static int Pref(string key) { return PlayerPrefs.GetInt("A_" + key, -7); }
	static SpriteChar Char(string id) { return GameObject.Find(id).GetComponent<SpriteChar>(); }

	// Each world's own level, continued from the save: surfing the Sewers (lanes, junk jumped, the fish let
	// pass), running through the factory (walls smashed, the bomb bot ducked), the tower's copy round (the
	// impostor shows the combo, the player repeats it unseen). One slip costs health; the level is won.
	[Theory]
	[InlineData(3, 4, "bomb")]
	[InlineData(4, 1, "bomb")]
	[InlineData(5, 5, "move")]
	public void EachWorldsOwnLevelIsPlayedWithOneSlipAndWon(int world, int level, string slip)
	{
		Map(Save("A_exists 1", "A_story_progress " + (world - 1), "A_current_world " + world, "A_current_level " + level));
		Start(world, Misc("continue-story"));
		int from = Player.Printed.Count;
		if (world == 5)
		{
			PlayOn(() => State() == global::Game.S.CopyMoves);
			Play.Run("wait 40");
			Assert.Contains(Player.Printed.Skip(from), l => l.StartsWith("[audio] Swipe"));
		}
		PlayOn(() => Arrow() != null);
		List<string> screen = Play.Run("screen");
		int bars = Under<HealthBar>(Game().ui_canvas.transform).Count();
		if (world == 5)
		{
			Assert.Equal(2, bars);
			Assert.Contains(Move.Mod.Missing, Arrow().mods);
		}
		else
		{
			Assert.Equal(1, bars);
			Assert.Contains(Text(Misc("action-combo-" + world)), screen);
		}
		if (world == 3)
		{
			float dw = Char("DW").pos_target.target.y, rad = Char("RAD").pos_target.target.y;
			Assert.Equal(Move.UP, (int)Arrow().type);
			Play.Run(Swipes[Move.UP], "wait 3");
			Assert.Equal(dw + 300, Char("DW").pos_target.target.y, 1);
			Assert.Equal(rad + 300, Char("RAD").pos_target.target.y, 1);
		}
		PlayOn(() => Pref("current_level") == level + 1, slip);
		Assert.True(Count(from, "[audio] Fail Combo") >= 1);
		Assert.Equal(0, Pref("current_world_perfect"));
		Assert.True(Pref("current_world_score") > 0);
		Assert.Equal(world, Pref("current_world"));
		if (world == 3)
			Assert.True(Count(from, "[audio] SWR Jump") > 0 && Count(from, "[audio] SWR Slap") > 0);
		if (world == 4)   // the bomb bot has run to Dynamite and blown up
			Assert.False((bool)typeof(RobotFactory).GetField("bomb_lock", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Get<World>("world")));
		Assert.Empty(Player.Errors);
	}

	// The Robot Factory, levels 1 and 2 played on: Dynamite jumps out with the room at each start and runs back on
	// stage (the jump hands her over to her MotionPosTarget on landing); Enid's kick sends the guard off at the end.
	[Fact]
	public void RobotFactoryHeroesComeBackAfterJumpingOutAndTheGuardIsKickedOff()
	{
		Map(Save("A_exists 1", "A_story_progress 3", "A_current_world 4", "A_current_level 1"));
		Start(4, Misc("continue-story"));
		foreach (int level in new[] { 1, 2 })
		{
			PlayOn(() => Pref("current_level") == level && State() == global::Game.S.Dialogue);
			Play.Run("wait 30");
			Assert.InRange(Do.GetPosition(Char("DW")).x, -736f, 736f);
		}
		PlayOn(() => Pref("current_level") == 3);
		Assert.True(Do.GetPosition(Char("GUARD")).x > 736);
		Assert.Empty(Player.Errors);
	}

	// The last level of the News Tower: the world is done, the credits roll, then the results.
	[Fact]
	public void FinishingTheNewsTowerRollsTheCreditsThenShowsTheResults()
	{
		Map(Save("A_exists 1", "A_story_progress 4", "A_viewers 3000", "A_current_world 5", "A_current_level 6", "A_current_world_perfect 1"));
		Start(5, Misc("continue-story"));
		PlayOn(() => Player.ActiveScene != "Game");
		Assert.Equal("Credits", Player.ActiveScene);
		Assert.Null(GameObject.Find("TV Canvas"));
		Assert.Equal(5, Pref("story_progress"));
		Assert.True(Data.result_score > 0);
		Assert.Equal(Data.result_score, Pref("story_score_5"));
		Assert.Equal(1, Pref("story_perfects_5"));
		Assert.Equal(-1, Pref("current_world"));
		List<string> roll = Play.Run("wait 60", "screen");
		Assert.Contains(roll, l => l.Contains(Misc("cr-developed-by")));
		Credits credits = Player.RootsSnapshot().Select(g => g.GetComponent<Credits>()).Single(c => c != null);
		Tap(credits.transform.GetChild(0));
		List<string> results = Play.Run("wait 60", "screen");
		Assert.Equal("Main", Player.ActiveScene);
		Assert.Contains(Text(Data.result_score + " " + Misc("viewers-tuned-in")), results);
		Assert.Empty(Player.Errors);
	}

	// The follow-up episode of a finished world, offered once its viewers are reached: its one level from
	// StoryExtra; its score and perfect kept apart from the story's (a slip loses the perfect); then the outro,
	// or the credits after the tower.
	[Theory]
	[InlineData(3, "move")]
	[InlineData(5, null)]
	public void FollowUpEpisodePlaysItsLevelAndRecordsItsScoreAndPerfect(int world, string slip)
	{
		int need = ((ViewersUnlock)Data.world_unlocks[Data.WorldUnlockType.FollowUp][world - 1]).key_viewers;
		Map(Save("A_exists 1", "A_story_progress 5", "A_viewers " + (need - 1)));
		Tap(GameObject.Find("Main").GetComponent<Main>().world_buttons[world - 1]);
		Assert.False(Shown(Misc("play-follow-up")));
		Map(Save("A_exists 1", "A_story_progress 5", "A_viewers " + need));
		Start(world, Misc("play-follow-up"));
		Assert.True(Data.follow_up);
		PlayOn(() => Arrow() != null);
		Assert.Contains(Text(Data.story.GetLevelDialogue(world, 0, 0)[0].text), Play.Run("screen"));
		PlayOn(() => Player.ActiveScene != "Game", slip);
		Assert.Equal(world == 5 ? "Credits" : "TV", Player.ActiveScene);
		Assert.True(Data.result_score > 0);
		Assert.Equal(Data.result_score, Pref("follow_up_score_" + world));
		Assert.Equal(slip == null ? 1 : 0, Pref("follow_up_perfects_" + world));
		Assert.Equal(0, Pref("story_score_" + world));
		Assert.Equal(0, Pref("story_perfects_" + world));
		Assert.Equal(5, Pref("story_progress"));
		for (int i = 0; i < 200 && Player.ActiveScene != "Main"; i++) Play.Run("tap 736 1000", "wait 20");
		Assert.Equal("Main", Player.ActiveScene);
		Assert.Empty(Player.Errors);
	}

	// The story's action levels in Data/Levels are custom combos and all others standard ones, as each world
	// has them; the Sewers' surf combos stay within the three lanes and end in the middle one, where the
	// world puts the surfers back each round.
	[Fact]
	public void StoryActionLevelsAreCustomCombosTheirWorldsCanFollow()
	{
		Player.Reset();
		LevelData levels = new LevelData();
		Data.game_type = global::Game.Type.Story;
		Data.follow_up = false;
		CameraMotion camera = new GameObject("Main Camera").AddComponent<CameraMotion>();
		int[][] action = { new[] { 1, 4, 6 }, new[] { 1, 2, 3, 5, 7 }, new int[0] };
		for (int world = 3; world <= 5; world++)
		{
			Data.world_idx = world;
			World w = World.GetWorld(camera, null);
			for (int level = 0; level < w.total_levels; level++)
			{
				Assert.Equal(action[world - 3].Contains(level), w.Action(global::Game.Type.Story, level));
				Assert.True(levels.NumRounds(level) > 0);
				for (int r = 0; r < levels.NumRounds(level); r++)
					foreach (Combo c in levels.GetRound(level, r, 0).combos)
					{
						Assert.Equal(w.Action(global::Game.Type.Story, level), c.type == Combo.CUSTOM);
						if (world != 3 || c.type != Combo.CUSTOM) continue;
						int lane = 0;
						foreach (Move m in c.moves)
							Assert.InRange(lane += m.type == Move.UP ? 1 : m.type == Move.DOWN ? -1 : 0, -1, 1);
						Assert.Equal(0, lane);
					}
			}
		}
	}
}
