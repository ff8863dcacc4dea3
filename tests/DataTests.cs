using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The game's data: LevelData reading Data/Levels, StoryData and TextData reading the
// tables, SaveLoad writing and reading back PlayerPrefs.
public class DataTests : IDisposable
{
	public void Dispose()
	{
		Data.game_type = Game.Type.Story;
		Data.world_idx = 0;
		Data.follow_up = false;
	}

	static LevelData Levels(int world, bool follow_up = false)
	{
		Data.game_type = Game.Type.Story;
		Data.world_idx = world;
		Data.follow_up = follow_up;
		return new LevelData();
	}

	// A combo's moves as glyphs (o tap, > right, < left, v down, ^ up, x bomb), each followed by its mods' initials.
	static string Moves(Combo combo)
	{
		return string.Join(" ", combo.moves.Select(m => "o><v^x"[m.type] + string.Concat(m.mods.Select(mod => mod.ToString()[0]))));
	}

	static string Ids(IEnumerable<Character> cast)
	{
		return string.Join(" ", cast.Select(c => c.id));
	}

	[Fact]
	public void RoundHeadersSetTheTutorialTimeFlippedAndCopyFlags()
	{
		LevelData tutorial = Levels(0);
		Round first = tutorial.GetRound(0, 0, 0), timed = tutorial.GetRound(1, 1, 0);
		Assert.True(first.tutorial && !first.timed);
		Assert.True(!timed.tutorial && timed.timed && timed.combo_time == 200);

		LevelData plaza = Levels(1);
		Assert.Equal(180, plaza.GetRound(1, 1, 0).combo_time); // "1-1(180):" then ">:" keeps the time

		// a fractional time reads the same on a device whose locale writes it "7,5"
		CultureInfo culture = CultureInfo.CurrentCulture;
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try { Assert.Equal(7.5f, new Round(new[] { "7.5" }, 200, out _).combo_time); }
		finally { CultureInfo.CurrentCulture = culture; }

		LevelData factory = Levels(4);
		Round flipped = factory.GetRound(0, 3, 0), last = factory.GetRound(8, 0, 0);
		Assert.True(flipped.flipped && !factory.GetRound(0, 2, 0).flipped);
		Assert.Equal(">F ^F <F oF", Moves(flipped.combos[1])); // "5 2 8": combo 2 flipped
		Assert.True(last.flipped && last.combo_time == 80); // "(80,f)"

		Round copy = Levels(5).GetRound(5, 1, 0);
		Assert.True(copy.copy);
		Assert.All(copy.combos.SelectMany(c => c.moves), m => Assert.Equal(new[] { Move.Mod.Missing }, m.mods));

		LevelData riot = Levels(2);
		Assert.Equal(3, riot.NumRounds(6));
		Assert.Equal(2, riot.NumRounds(6, false));
	}

	[Fact]
	public void CombosAreReadWithTheirMovesModsAndSpecialMark()
	{
		Assert.Equal("v > ^B o", Moves(Levels(0).GetRound(0, 2, 0).combos[0])); // "3(2b)"

		List<Combo> finale = Levels(1).GetRound(4, 2, 0).combos; // "3(1d) 4(2b) 2 S4"
		Assert.Equal(new[] { "v >D ^ o", "< < ^B > o", "> ^ < o", "< < ^ > o" }, finale.Select(Moves));
		Assert.Equal(new[] { false, false, false, true }, finale.Select(c => c.special));
		Assert.Equal(new[] { 3, 4, 2, 4 }, finale.Select(c => c.type));
		Assert.Equal("< vT > ^ < o", Moves(Levels(3).GetRound(2, 0, 0).combos[1])); // "8(1t)"

		List<Combo> climb = Levels(2).GetRound(5, 0, 0).combos; // the third is "= > ^^ < ^"
		Assert.Equal(4, climb.Count);
		Assert.All(climb, c => Assert.Equal(Combo.CUSTOM, c.type));
		Assert.Equal("> ^D < ^", Moves(climb[2]));
		Assert.Equal("v xB o", Moves(Levels(2).GetRound(6, 0, 0).combos.Single())); // "= v x o"
		Assert.Equal("> ^D <T o xB v", Moves(new CustomCombo("= > ^^  <<< o x v\r".Split(' ')))); // empty tokens and the line's end are no moves
	}

	[Fact]
	public void FollowUpsReadTheLevelsOfWorldsSixToTen()
	{
		LevelData plaza = Levels(1, true);
		Assert.Equal(2, plaza.NumRounds(0));
		Assert.Equal(new[] { "< < ^ > o", "> ^D < o", "v > ^ o" }, plaza.GetRound(0, 0, 0).combos.Select(Moves)); // 6-0: "4 2(1d) 3"
		Assert.Equal(6, Levels(3, true).NumRounds(0));
		Assert.Equal(2, Levels(3).NumRounds(0));
		Assert.True(Levels(5, true).GetRound(0, 1, 0).copy); // 10-0 ">(c)"
	}

	[Fact]
	public void StoryTablesGiveEachLevelItsCastAndRoundDialogue()
	{
		TextData text = new TextData();
		StoryData plaza = new StoryData(text, 1);
		Assert.Equal("DW KO ENID", Ids(plaza.GetCharacters(SpriteChar.Type.Hero, Game.Type.Story, 1, 2)));
		Assert.Equal("GAR", Ids(plaza.GetCharacters(SpriteChar.Type.Opponent, Game.Type.Story, 1, 2)));
		List<Dialogue> before = plaza.GetLevelDialogue(1, 0, 0);
		Assert.Equal(new[] { "KO", "DW" }, before.Where(d => !d.end).Select(d => d.speaker.id));
		Assert.True(before.Last().end);
		Assert.Equal(text.characters["KO"].name, before[0].speaker.name);
		Assert.Equal(4, plaza.GetNewspaper(1).Count(d => !d.end));

		StoryData tutorial = new StoryData(text, 0);
		Assert.False(string.IsNullOrEmpty(tutorial.GetTutorialDialogue(0, 0)));
		Assert.Equal("CBOT", tutorial.GetTutorialFailDialogue(0, 1)[0].speaker.id);

		// follow-ups read StoryExtra (Data.UpdateStoryData); Neo Riot City's needs three opponents
		Assert.Equal(3, new StoryData(text, 2, true).GetCharacters(SpriteChar.Type.Opponent, Game.Type.Story, 2, 0).Count);
	}

	// Challenge worlds have a section for each fail type; the story falls back to the misc lines, as Game does.
	[Fact]
	public void FailSectionsAndTheirMiscFallbacks()
	{
		TextData text = new TextData();
		StoryData challenge = new StoryData(text), plaza = new StoryData(text, 1);
		foreach (Game.FailType type in Enum.GetValues(typeof(Game.FailType)))
		{
			for (int world = 1; world <= 5; world++)
			{
				Assert.True(challenge.GetFailDialogue(world, type, out List<Dialogue> section));
				Assert.False(section[0].end);
			}
			Assert.False(plaza.GetFailDialogue(1, type, out _));
			List<Dialogue> misc = text.MiscDialogue("DW", new[] { "fail-" + type + "-1", "fail-" + type + "-2" });
			Assert.Equal(new[] { text.misc["fail-" + type + "-1"], text.misc["fail-" + type + "-2"], null }, misc.Select(d => d.text));
		}
		Assert.False(plaza.GetGameOverDialogue(1, 0, out _));
		Assert.Equal("RDW", text.MiscDialogue("RDW", new[] { "game-over-generic" })[0].speaker.id);

		Assert.Equal("DW", Ids(challenge.GetCharacters(SpriteChar.Type.Hero, Game.Type.Challenge, 1, 3)));
		Assert.Same(challenge.GetChallengeDialouge(1, "1", false), challenge.GetChallengeDialouge(1, "9", false));
		Assert.True(challenge.ContainsChallengeDialogue(1, "gameover-0", false));
	}

	[Fact]
	public void SaveWritesTheSlotToPlayerPrefsAndLoadReadsItBack()
	{
		Player.Reset();
		string path = Path.GetTempFileName();
		PlayerPrefs.path = path;
		SaveLoad.DeleteAll();
		Data.viewers = 1500;
		Data.story_progress = 3;
		Data.AddScore(900, Game.Type.Story, false, 2);
		Data.AddScore(120, Game.Type.Challenge, false, 1);
		Data.AddScore(400, Game.Type.Story, true, 3);
		Data.story_perfects[1] = true;
		Data.follow_up_perfects[4] = true;
		Data.current_world = 3;
		Data.current_level = 2;
		Data.current_world_perfect = true;
		Data.music = false;
		SaveLoad.Save();

		Data.viewers = Data.story_progress = 0;
		Data.ResetScores();
		Data.current_world = Data.current_level = -1;
		Data.current_world_perfect = false;
		Data.music = true;
		PlayerPrefs.path = path; // read the file again
		Assert.True(SaveLoad.AnyFiles());
		SaveLoad.Load(0);
		Assert.Equal(new[] { 1500, 3, 900, 120, 400, 3, 2 }, new[] { Data.viewers, Data.story_progress,
			Data.GetScore(Game.Type.Story, false, 2), Data.GetScore(Game.Type.Challenge, false, 1), Data.GetScore(Game.Type.Story, true, 3),
			Data.current_world, Data.current_level });
		Assert.True(Data.story_perfects[1] && Data.follow_up_perfects[4] && Data.current_world_perfect && !Data.music);

		Data.music = true;
		SaveLoad.DeleteAll();
		Assert.False(SaveLoad.AnyFiles());
		Assert.Equal(0, Data.GetScore(Game.Type.Story, false, 2));
	}
}
