using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Play;

// The main menu's jobs: world map and details, options and their pages, delete save, credits, notebook,
// sound test; then the unlock rules they rest on.
public class MenuTests
{
	const string OPTIONS = "tap 246 193", NOTEBOOK = "tap 747 207", SOUND_TEST = "tap 1252 195";

	static float Y(List<string> screen, string label)
	{
		string line = screen.Last(l => l.StartsWith("button ") && l.EndsWith(" \"" + label + "\""));
		return float.Parse(Regex.Match(line, @" at -?\d+ (-?\d+) ").Groups[1].Value);
	}

	static string Hero(string id) { return Text("<size=75>" + Data.Instance.Text.characters[id].name + " - </size> " + Misc(id + "-desc")); }

	static IEnumerable<T> Components<T>() where T : Component
	{
		return Player.RootsSnapshot().SelectMany(root => Under<T>(root.transform));
	}

	[Fact]
	public void WorldMapOpensWorldsUpToTheNextAndShowsAwardsBadgesViewersAndPath()
	{
		Main main = Map(Save("A_exists 1", "A_story_progress 2", "A_viewers 5000", "A_story_score_1 500", "A_story_perfects_1 1"));
		List<string> screen = Play.Run("wait 30", "screen");
		Assert.Equal(new[] { true, true, true, false, false }, main.world_buttons.Select(b => b.GetComponent<Button>() != null));
		// its first children: story award, challenge award, story perfect, follow-up perfect; world 1's story 500 beats the best CPU score (400) and was perfect
		Transform w1 = main.world_buttons[0].transform, w2 = main.world_buttons[1].transform;
		Assert.Equal(new[] { true, false, true, false }, Enumerable.Range(0, 4).Select(i => w1.GetChild(i).gameObject.activeSelf));
		Assert.Equal(new[] { false, false, false, false }, Enumerable.Range(0, 4).Select(i => w2.GetChild(i).gameObject.activeSelf));
		// NEW only on world 2: its challenge opened with story 2 and is unplayed
		Assert.Single(screen, l => l.StartsWith("button ") && l.EndsWith("\"New!\""));
		Assert.Contains(Text("5,000"), screen);
		// the path fills between the worlds finished
		List<Image> path = Components<MotionFillTarget>().Select(f => f.GetComponent<Image>()).ToList();
		Assert.Equal(2, path.Count);
		Assert.All(path, p => Assert.Equal(1f, p.fillAmount, 2));
		// the exit prompt takes a tap on it: world 2 under it stays shut
		Assert.DoesNotContain("[audio] Map Open", Play.Run("key escape", "wait 20", "tap 386 2186", "wait 10"));
		Assert.Empty(Player.Errors);
	}

	[Fact]
	public void WorldDetailsShowTheAreaLocksHighScoresAndTheModesUnlocked()
	{
		Map(Save("A_exists 1", "A_story_progress 5", "A_viewers 5000", "A_current_world 1", "A_challenge_score_1 350"));
		List<string> screen = Play.Run("tap 300 988", "wait 30", "screen");
		Assert.Contains("[audio] Map Open", screen);
		Assert.Contains(Text(Misc("area-1")), screen);
		Assert.True(Y(screen, Misc("continue-story")) < 2592 && Y(screen, Misc("play-challenge")) < 2592 && Y(screen, Misc("play-follow-up")) < 2592);
		Assert.Contains(Text("6. YOU"), screen);
		Assert.Contains(Text("1. Gar"), screen);
		// world 5: challenge and follow-up wait for viewers
		screen = Play.Run("key escape", "wait 10", "tap 1203 994", "wait 30", "screen");
		Assert.Contains(Text(Misc("area-5")), screen);
		Assert.Contains(Text("Beat the game, reach 10000 viewers to unlock"), screen);
		Assert.Contains(Text("Beat the game, reach 7500 viewers to unlock"), screen);
		Assert.True(Y(screen, Misc("play-story")) < 2592 && Y(screen, Misc("play-challenge")) > 2592 && Y(screen, Misc("play-follow-up")) > 2592);
		// the panel is set again for each world: world 2's unplayed challenge badge and listeners do not stay
		Play.Run("key escape", "wait 10", "tap 386 2186", "wait 30", "key escape", "wait 10", "tap 300 988", "wait 30");
		Assert.DoesNotContain(Under<Text>(GameObject.Find("World Details").transform), t => t.text == Misc("new"));
		Assert.Single(Tap(Misc("play-follow-up"), "wait 5"), "[audio] Map Open");
		// before Robot Factory, world 1's challenge is locked by the story
		Map(Save("A_exists 1", "A_story_progress 2", "A_story_score_1 350"));
		screen = Play.Run("tap 300 988", "wait 30", "screen");
		Assert.Contains(Text("Finish Robot Factory to unlock"), screen);
		Assert.Contains(Text("Beat the game, reach 1500 viewers to unlock"), screen);
		Assert.True(Y(screen, Misc("play-challenge")) > 2592);
		Assert.Contains(Text("2. YOU"), screen);
		Assert.Contains(Text("350"), screen);
		Assert.Empty(Player.Errors);
	}

	[Fact]
	public void OptionsTogglesChangeDataAndSoundsAndPersistAcrossARestart()
	{
		string prefs = Save("A_exists 1", "A_story_progress 1");
		Map(prefs);
		Play.Run(OPTIONS, "wait 30", "tap 366 2096", "tap 736 2096", "tap 1106 2096");
		Sounds sounds = GameObject.Find("Sounds").GetComponent<Sounds>();
		Assert.False(Data.music || Data.sound || Data.vibration);
		Assert.True(sounds.music.mute);
		Assert.Equal(0f, sounds.GetComponent<AudioSource>().volume);
		Assert.Equal(new[] { 0, 0, 0 }, new[] { "music", "sound", "vibration" }.Select(k => PlayerPrefs.GetInt(k, 1)));
		Map(prefs);
		Assert.False(Data.music || Data.sound || Data.vibration);
		Assert.True(GameObject.Find("Sounds").GetComponent<Sounds>().music.mute);
		Play.Run(OPTIONS, "wait 30", "tap 366 2096");
		Assert.True(Data.music);
		Assert.Equal(1, PlayerPrefs.GetInt("music", 0));
		Assert.Empty(Player.Errors);
	}

	[Fact]
	public void OptionsShowVersionAndBatteryRateTheGameOpenThePagesAndStartTheTutorial()
	{
		Map(Save("A_exists 1"), "battery 42");
		Assert.Contains(Text("Version " + Init.version + ", 42"), Play.Run(OPTIONS, "wait 30", "screen"));
		Assert.Contains("[device] open URL market://details?id=com.example.game", Tap(Misc("rate-game")));
		// the legal page cannot load without a network: the local copy does, and the view stays
		List<string> lines = Tap(Misc("terms-of-use"), "wait 5");
		Assert.Contains("[web] shown http://www.legal-pages.example/legal/priv_tou.html#textBox_tou_a", lines);
		Assert.DoesNotContain("[web] hidden", lines);
		string local = "file://" + Path.Combine(Player.StreamingAssetsPath, "PPTOU.html");
		Assert.Contains(Components<UniWebView>(), v => v.url == local + "#textBox_tou_a");
		Assert.Contains("[web] hidden", Play.Run("key escape"));
		lines = Tap(Misc("privacy-policy"), "wait 5");
		Assert.Contains("[web] shown http://www.legal-pages.example/legal/priv_tou.html", lines);
		Assert.Contains(Components<UniWebView>(), v => v.url == local);
		Assert.Contains("[web] hidden", Play.Run("tap 1272 2492"));
		lines = Tap(Misc("more-games"), "wait 5", "key escape");
		Assert.Equal(new[] { "[web] shown https://www.moregames.example/mobile/", "[web] hidden" }, lines.Where(l => l.StartsWith("[web]")));
		Tap(Misc("tutorial"), "wait 1");
		Assert.Equal("Loading", Player.ActiveScene);
		Assert.Equal(Game.Type.Tutorial, Data.game_type);
		Assert.Empty(Player.Errors);
	}

	[Fact]
	public void DeleteSaveAsksWipesTheSaveAndReturnsToTheTitleWithoutTheOption()
	{
		Map(Save("A_exists 1", "A_story_progress 3", "A_viewers 2000", "A_story_score_2 700"));
		Play.Run(OPTIONS, "wait 30");
		Assert.Contains(Text(Misc("delete-data-prompt")), Tap(Misc("delete-data"), "wait 20", "screen"));
		List<string> screen = Tap(Misc("delete-data-yes"), "wait 10", "screen");
		Assert.Equal("Main", Player.ActiveScene);
		Assert.Contains(Text(Misc("play-game")), screen);
		Assert.Contains(Text(Misc("credits")), screen);
		Assert.DoesNotContain(Text(Misc("delete-data")), screen);
		Assert.Equal(new[] { 0, 0, 0, 0, 0 }, new[] { "A_exists", "A_story_progress", "A_viewers", "A_story_score_2", "new_player" }.Select(k => PlayerPrefs.GetInt(k, -1)));
		Assert.Equal(0, Data.story_progress);
		Assert.Empty(Player.Errors);
	}

	[Fact]
	public void CreditsRollAndReturnToMainByExitEscapeOrTheEndFasterWithFastForward()
	{
		Map(Save("A_exists 1"));
		Play.Run(OPTIONS, "wait 30");
		Tap(Misc("credits"), "wait 30");
		Assert.Equal("Credits", Player.ActiveScene);
		Assert.Null(Components<Credits>().Single().chars);
		Play.Run("key escape", "wait 1");
		Assert.Equal("Main", Player.ActiveScene);
		Play.Run("wait 60", OPTIONS, "wait 30");
		Tap(Misc("credits"), "wait 30", "tap 1386 2456", "wait 1");
		Assert.Equal("Main", Player.ActiveScene);
		// held down, fast-forward rolls at 20 a frame where the roll runs at 5 (some 3000 frames to its end)
		Play.Run("wait 60", OPTIONS, "wait 30");
		Tap(Misc("credits"), "press 1386 136");
		int frames = 0;
		while (Player.ActiveScene == "Credits" && frames < 3000) { Play.Run("wait 10"); frames += 10; }
		Play.Run("release");
		Assert.Equal("Main", Player.ActiveScene);
		Assert.InRange(frames, 500, 1000);
		Assert.Empty(Player.Errors);
	}

	[Fact]
	public void CreditsDanceOnceTheStoryIsDone()
	{
		Map(Save("A_exists 1", "A_story_progress 5"));
		Play.Run(OPTIONS, "wait 30");
		Tap(Misc("credits"), "wait 300");
		Credits credits = Components<Credits>().Single();
		Assert.NotNull(credits.chars);
		Assert.Contains(credits.chars["KO"].sprite, credits.char_sprites["KO"]);
		Assert.Empty(Player.Errors);
	}

	[Fact]
	public void NotebookHoldsWhatTheStoryReachedAndTurnsPagesBySwipesAndTabs()
	{
		Map(Save("A_exists 1", "A_story_progress 2"));
		Assert.DoesNotContain("[audio] Notes Page Flip", Play.Run("swipe 1100 1300 400 1300", "wait 10"));
		List<string> screen = Play.Run(NOTEBOOK, "wait 30", "screen");
		Assert.Contains("[audio] Notes Enter", screen);
		// the page takes a tap on it: world 2 under it stays shut
		Assert.DoesNotContain("[audio] Map Open", Play.Run("tap 386 2186", "wait 10"));
		Assert.True(Components<Notebook>().Single().active);
		// story 2: heroes DW to CB (13, three pages), 8 combos, notes 0-3 (two pages)
		Assert.Contains(Hero("DW"), screen);
		Assert.Contains(Hero("RAD"), screen);
		Assert.DoesNotContain(Hero("GAR"), screen);
		Assert.Contains(Hero("GAR"), Play.Run("swipe 1100 1300 400 1300", "wait 10", "screen"));
		screen = Play.Run("swipe 1100 1300 400 1300", "wait 10", "screen");
		Assert.Contains(Hero("CB"), screen);
		Assert.DoesNotContain(Hero("DB"), screen);
		Assert.Equal(8, Tap(Misc("section-1"), "wait 5", "screen").Count(l => Regex.IsMatch(l, "^text \"[^\"]+:\"$")));
		screen = Tap(Misc("section-2"), "wait 5", "screen");
		Assert.Contains(Text(Misc("notes-0")), screen);
		screen = Play.Run("swipe 1100 1300 400 1300", "wait 10", "screen");
		Assert.Contains(Text(Misc("notes-3")), screen);
		Assert.DoesNotContain(Text(Misc("notes-4")), screen);
		Assert.Empty(Player.Errors);
	}

	[Fact]
	public void SoundTestPlaysEachUnlockedSongAndTheVoicesTheStoryReached()
	{
		Main main = Map(Save("A_exists 1", "A_story_progress 2", "A_viewers 5000"));
		List<string> screen = Play.Run(SOUND_TEST, "wait 30", "screen");
		Assert.Contains("[audio] Soundboard Enter", screen);
		// songs up to 5000 viewers (14 of 17); voices: DW's combos and wins, then story 1's and story 2's
		Assert.All(Data.music_unlocks, u => Assert.Equal(u.unlock_viewers <= 5000, screen.Contains(Text(Misc(u.file)))));
		int combos = StandardCombo.combo_moves.Length;
		Assert.Equal(1 + 14 + combos + 6 + 13 + 10, Under<Button>(main.sound_test.transform).Count());
		Assert.Contains("[audio] 00 Game Over", Tap(Misc("00 Game Over")));
		// voice buttons: four a row from the viewport's top (y 1921), 150 apart, from x 790
		string Voice(int i) { return "tap " + (790 + i % 4 * 150) + " " + (1921 - (i / 4 + 0.5f) * 150); }
		Assert.Contains("[audio] Combo 0", Play.Run(Voice(0)));
		Assert.Contains("[audio] KO Win 3", Play.Run(Voice(combos + 6)));
		Assert.Contains("[audio] LION All 2", Play.Run(Voice(combos + 19)));
		// the ninth song sits below the viewport until a swipe scrolls it up
		Assert.DoesNotContain("[audio] 03 SWR A", Tap(Misc("03 SWR A")));
		Play.Run("swipe 385 900 385 1500");
		Assert.Contains("[audio] 03 SWR A", Tap(Misc("03 SWR A")));
		Assert.Empty(Player.Errors);
	}

	// ---- the unlock rules (Data.world_unlocks)

	static bool[] Open(Data.WorldUnlockType type, int progress, int viewers)
	{
		Data.story_progress = progress;
		Data.viewers = viewers;
		return Data.world_unlocks[type].Select(u => u.Unlocked()).ToArray();
	}

	[Fact]
	public void StoryWorldsOpenOneAfterAnother()
	{
		Assert.Equal(new[] { true, false, false, false, false }, Open(Data.WorldUnlockType.Story, 0, 0));
		Assert.Equal(new[] { true, true, true, false, false }, Open(Data.WorldUnlockType.Story, 2, 0));
		Assert.Equal(new[] { true, true, true, true, true }, Open(Data.WorldUnlockType.Story, 4, 0));
	}

	[Fact]
	public void ChallengesOpenByStoryAndTheLastByViewersOnceBeaten()
	{
		Assert.Equal(new[] { false, true, false, false, false }, Open(Data.WorldUnlockType.Challenge, 2, 99999));
		Assert.Equal(new[] { true, true, true, false, false }, Open(Data.WorldUnlockType.Challenge, 4, 99999));
		Assert.Equal(new[] { true, true, true, true, false }, Open(Data.WorldUnlockType.Challenge, 5, 9999));
		Assert.Equal(new[] { true, true, true, true, true }, Open(Data.WorldUnlockType.Challenge, 5, 10000));
	}
}
