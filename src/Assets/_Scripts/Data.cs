/*
 * Stores each save slot's progress and the shared options in PlayerPrefs, and holds fixed score
 * tables. It also turns tab-separated text assets into dialogue lists and character lookups.
 * SaveLoad reads and writes the static Data fields, using the slot selected by Data.file. A
 * TextData must be built before any StoryData, because the story parser looks up speakers and cast
 * members in TextData.characters. Each loader takes its text from the column whose header matches
 * Main.language, and falls back to a default column when that cell is empty.
 */
using UnityEngine.SocialPlatforms;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using System;


public class SaveLoad {

	/// <summary>
	/// AnyFiles checks only the first NUM_FILES prefixes of names.
	/// </summary>
	public const int NUM_FILES = 1;
	/// <summary>
	/// Per-slot key prefixes, indexed by Data.file or a file argument. Slot 0 keeps its viewer
	/// count under "A_viewers", for example. An index past the array throws.
	/// </summary>
	public static string[] names = new string[] {"A_", "B_", "C_", "D_"};
	
	public static void Save() {
		// When cheating is set nothing is written, so last_save_time_secs is not moved forward
		// either.
		if (Data.cheating) {
			return;
		}

		PlayerPrefs.SetInt(names[Data.file] + "exists",1);
		// Play time builds up across saves. With 100 stored, the last save at 30 seconds and the
		// clock now at 45, the new total is 115. The next line resets the baseline so that the
		// same seconds are not counted twice.
		PlayerPrefs.SetFloat(names[Data.file] + "play_time", PlayerPrefs.GetFloat(names[Data.file] + "play_time",0) + (Time.realtimeSinceStartup - Data.last_save_time_secs));
		Data.last_save_time_secs = Time.realtimeSinceStartup;

		PlayerPrefs.SetInt(names[Data.file] + "viewers",Data.viewers);
		PlayerPrefs.SetInt(names[Data.file] + "story_progress",Data.story_progress);
		// Worlds are numbered 1 to 5 here, while the perfect arrays are zero-based, hence i-1.
		for(int i = 1; i<6; ++i) {
			PlayerPrefs.SetInt(names[Data.file] + "story_score_" + i,Data.GetScore(Game.Type.Story, false, i));
			PlayerPrefs.SetInt(names[Data.file] + "challenge_score_" + i,Data.GetScore(Game.Type.Challenge, false, i));
			// Follow-up scores are Story scores read with the follow-up flag set.
			PlayerPrefs.SetInt(names[Data.file] + "follow_up_score_" + i,Data.GetScore(Game.Type.Story, true, i));
			PlayerPrefs.SetInt(names[Data.file] + "story_perfects_" + i, Data.story_perfects[i-1] ? 1 : 0);
			PlayerPrefs.SetInt(names[Data.file] + "follow_up_perfects_" + i, Data.follow_up_perfects[i-1] ? 1 : 0);
		}
		
		SaveLevelProgress();
		
		PlayerPrefs.SetInt(names[Data.file] + "game_over_time_seconds", Data.game_over_time_seconds);
		
		// Options carry no slot prefix, so saving any slot rewrites the shared options.
		SaveOptions();
	}
	
	public static void SaveLevelProgress() {
		PlayerPrefs.SetInt(names[Data.file] + "current_world",Data.current_world);
		PlayerPrefs.SetInt(names[Data.file] + "current_level",Data.current_level);
		PlayerPrefs.SetInt(names[Data.file] + "current_world_score",Data.current_world_score);
		PlayerPrefs.SetInt(names[Data.file] + "current_world_perfect", Data.current_world_perfect ? 1 : 0);
	}

	public static void SaveOptions() {
		PlayerPrefs.SetInt("sound", Data.sound ? 1 : 0);
		PlayerPrefs.SetInt("music", Data.music ? 1 : 0);
		PlayerPrefs.SetInt("vibration", Data.vibration ? 1 : 0);
		PlayerPrefs.SetInt("language", Data.language);
	}

	public static void Load(int file) {
		// Progress is replaced only when the slot's exists flag is 1. Otherwise Data.file and the
		// in-memory progress are left as they were, but options are still loaded below.
		if (PlayerPrefs.GetInt(names[file] + "exists", 0) == 1) {
			Data.file = file;
			Data.last_save_time_secs = Time.realtimeSinceStartup;
			Data.viewers = PlayerPrefs.GetInt(names[file] + "viewers",0);
			Data.story_progress = PlayerPrefs.GetInt(names[file] + "story_progress",0);
			for(int i = 1; i<6; ++i) {
				// Restored scores go through Data.AddScore rather than being assigned directly.
				Data.AddScore(PlayerPrefs.GetInt(names[file] + "story_score_" + i,0),Game.Type.Story,false,i);
				Data.AddScore(PlayerPrefs.GetInt(names[file] + "challenge_score_" + i,0),Game.Type.Challenge,false,i);
				Data.AddScore(PlayerPrefs.GetInt(names[file] + "follow_up_score_" + i,0),Game.Type.Story,true,i);
				// Data.file was set to file above, so these reads use the same prefix as the
				// others.
				Data.story_perfects[i-1] = (PlayerPrefs.GetInt(names[Data.file] + "story_perfects_" + i, 0) == 1);
				Data.follow_up_perfects[i-1] = (PlayerPrefs.GetInt(names[Data.file] + "follow_up_perfects_" + i, 0) == 1);
			}
			
			// A world and level of -1 mean no level is in progress, the same values DeleteAll
			// writes.
			Data.current_world = PlayerPrefs.GetInt(names[file] + "current_world",-1);
			Data.current_level = PlayerPrefs.GetInt(names[file] + "current_level",-1);
			Data.current_world_score = PlayerPrefs.GetInt(names[file] + "current_world_score",0);
			Data.current_world_perfect = (PlayerPrefs.GetInt(names[file] + "current_world_perfect", 0) == 1);
			Data.game_over_time_seconds = PlayerPrefs.GetInt(names[file] + "game_over_time_seconds", 0);
		}
		
		LoadOptions();
	}

	public static void LoadOptions() {
		// Sound, music and vibration default to on, and language defaults to 1, when they were
		// never saved.
		Data.sound = PlayerPrefs.GetInt("sound", 1) == 1;
		Data.music = PlayerPrefs.GetInt("music", 1) == 1;
		Data.vibration = PlayerPrefs.GetInt("vibration", 1) == 1;
		Data.language = PlayerPrefs.GetInt("language", 1);
	}

	/// <summary>
	/// Clears progress in memory and writes the cleared values through Save. The exists flag is
	/// cleared only afterwards, because Save sets it back to 1. Setting new_player to 0 also
	/// records the terms as accepted.
	/// </summary>
	public static void DeleteAll() {
		Data.last_save_time_secs = 0.0f;
		Data.viewers = 0;
		Data.story_progress = 0;
		
		Data.ResetScores();	
				
		Data.current_world = -1;
		Data.current_level = -1;
		Data.current_world_score = 0;
		Data.current_world_perfect = false;
		Data.game_over_time_seconds = 0;
		
		PlayerPrefs.SetInt("new_player",0);
		Save();
		PlayerPrefs.SetInt(names[Data.file] + "exists",0);
	}

	public static bool NotAcceptedTOS() {
		// A missing key reads as 1, so the terms count as not accepted until AcceptTOS or
		// DeleteAll stores 0.
		bool new_player = PlayerPrefs.GetInt("new_player",1) == 1;
		return new_player;
	}

	public static void AcceptTOS() {
		PlayerPrefs.SetInt("new_player",0);
	}

	public static bool AnyFiles() {
		for(int i = 0; i<NUM_FILES; ++i) {
			if (PlayerPrefs.GetInt(names[i] + "exists",0) == 1) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Reports only whether the slot's exists flag is 1.
	/// </summary>
	public static bool Preview(int num) {
		if (PlayerPrefs.GetInt(names[num] + "exists",0) == 1) {
			return true;
		}		
		return false;
	}	
	
	public static int Viewers(int file) {
		return PlayerPrefs.GetInt(names[file] + "viewers",0);
	}
	
	public static int Icon(int file) {
		return PlayerPrefs.GetInt(names[file] + "icon_idx",0);
	}
	
	public static int PlayTime(int file) {
		// Play time is stored as float seconds and cut to whole seconds here.
		return (int)PlayerPrefs.GetFloat(names[file] + "play_time",0);
	}

}

public class ScoreData {
	/// <summary>
	/// Indexed by time rating 0 to 4: rating 0 gives 6 and rating 4 gives 1. Any other rating
	/// throws.
	/// </summary>
	public static int[] score_mults = new int[5] {6, 4, 3, 2, 1};
	/// <summary>
	/// For each game type there are five worlds, and each world maps a name to a preset score.
	/// </summary>
	public static Dictionary<Game.Type, List<Dictionary<string,int>>> scores = new Dictionary<Game.Type, List<Dictionary<string, int>>>() {
		{Game.Type.Story, new List<Dictionary<string, int>>() {
			new Dictionary<string, int>() { {"GAR", 400}, {"ENID", 300}, {"KO", 200}, {"RAD", 100}, {"DAR", 50} },
			new Dictionary<string, int>() { {"SN", 900}, {"CB", 750}, {"CAL", 500}, {"KO", 250}, {"LION", 100} },
			new Dictionary<string, int>() { {"BOSS", 1000}, {"DEN", 800}, {"RAD", 550}, {"DB", 300}, {"FISH", 110} },
			new Dictionary<string, int>() { {"BOX", 1100}, {"ENID", 900}, {"SHA", 600}, {"GUARD", 350}, { "JETH", 120} },
			new Dictionary<string, int>() { {"RDW", 1200}, {"CB", 1000}, {"KO", 750}, {"WEA", 500}, { "PR", 1}},
		}},
		{Game.Type.Challenge, new List<Dictionary<string, int>>() {
			new Dictionary<string, int>() { {"KO", 300}, {"ENID", 200}, {"DB", 100}, {"CAL", 50}, { "PR", 10} },
			new Dictionary<string, int>() { {"CB", 150}, {"SN", 100}, {"LION", 75}, {"FISH", 50}, {"JETH", 0} },
			new Dictionary<string, int>() { {"DEN", 200}, {"GAR", 150}, {"BOX", 100}, {"SHA", 50}, {"DAR", -2} },
			new Dictionary<string, int>() { {"RAD", 300}, {"BOSS", 250}, {"RDW", 200}, {"CB", 100}, {"BOX", 50} },
			new Dictionary<string, int>() { {"DW", 150}, {"CB", 100}, {"KO", 75}, {"WEA", 50}, { "PR", 25} },
		}}
	};

	public static int Combo(int time_rating) {
		return score_mults[time_rating];
	}
	
	/// <summary>
	/// Each unit counts 250, so Ad(2) returns 500.
	/// </summary>
	public static int Ad(int num = 1) {
		return num * 250;
	}
	
	public static int BestStreak(int streak = 1) {
		return streak;
	}
	
	/// <summary>
	/// world is 1-based. The world's values are sorted ascending before indexing, so Story world 1
	/// sorts to 50, 100, 200, 300, 400, and index 0 returns 50 while index 4 returns 400.
	/// </summary>
	public static int GetScoreIndex(Game.Type game_type, int world, int index) {
		List<int> world_scores = new List<int>();
		foreach (int score in scores[game_type][world-1].Values) {
			world_scores.Add(score);
		}
		world_scores.Sort();
		return world_scores[index];		
	}
	
	public static int StreakScore(int streak) {
		// Only multiples of five score, worth the streak itself: 10 gives 10 and 7 gives 0.
		if (streak % 5 == 0) {
			return streak;
		}
		return 0;
	}
}

/// <summary>
/// One entry in a dialogue list. An entry with end set to true closes the list and has no speaker
/// or text. code holds the row's code cell split on '/' into sentences, each sentence split into
/// words on spaces.
/// </summary>
public class Dialogue {
	public bool end = false;
	public Character speaker = null; 
	public string text = null;
	public List<string[]> code = new List<string[]>();
}

public class StoryData {
	
	/// <summary>
	/// ID is never assigned, so it stays 0 and the row identifier is read from column 0. CODE and
	/// CHAR name columns 1 and 3, and story text starts at column 4.
	/// </summary>
	int ID;
	
	private int CODE = 1;
	private int CHAR = 3;
	
	Dictionary<string, List<Dialogue>> world_dialogue = new Dictionary<string, List<Dialogue>>();
	Dictionary<string, List<Character>> level_heroes = new Dictionary<string, List<Character>>();
	Dictionary<string, List<Character>> level_opponents = new Dictionary<string, List<Character>>();
	Dictionary<string, World> backgrounds = new Dictionary<string, World>();
	
	Character dw;

	bool extra;
	
	/// <summary>
	/// Matches digits, a hyphen, then a run without spaces. "2-3" captures "3", which is numeric,
	/// while "2-challenge" captures a non-numeric name.
	/// </summary>
	private static string level_pattern = @"\d+-(\S+)";
	/// <summary>
	/// Splits a cast cell such as "A,B/C,D" at the first slash into heroes and opponents.
	/// </summary>
	private static string level_code_pattern  = @"([^\/]*)\/([^\s]*)\s*";
	/// <summary>
	/// Round markers. The pattern is unanchored, so a marker can sit anywhere in the identifier
	/// cell.
	/// </summary>
	private static string round_pattern = @"(next|game-over|tutorial|tut-fail|crawl)";
	
	public StoryData(TextData text_data) {
		// Both constructors need a "DW" entry in the character table; without it the lookup
		// throws.
		dw = text_data.characters["DW"];
		ParseStory("Data/StoryChallenge", text_data);
	}
	
	public StoryData(TextData text_data, int world_idx, bool extra = false) {
		dw = text_data.characters["DW"];
		this.extra = extra;
		if (extra) {
			ParseStory("Data/StoryExtra", text_data);
		} else {
			ParseStory("Data/Story" + world_idx, text_data);
		}
	}
	
	private void ParseStory(string file_name, TextData text_data) {
		Regex level_regex = new Regex(level_pattern);
		Regex round_regex = new Regex(round_pattern);
		Regex level_code_regex = new Regex(level_code_pattern);
		
		// Reads the whole text asset and splits it into rows on newlines.
		string[] story = (Resources.Load(file_name) as TextAsset).text.Split('\n');
		
		// Column 4 is the default text column. The language column replaces it only when its
		// header sits at column 4 or later.
		int lang_index = 4; int new_lang_index = lang_index;
		
		string current_level = "0-0"; string dialogue_key = "0-0-0"; int round = 0;
		
		List<string[]> dialogue_code = new List<string[]>();
		
		for(int i = 0; i<story.Length; ++i) {
			// Trims stray carriage returns and spaces before splitting the row into tab-separated
			// cells.
			string[] columns = story[i].Trim(new char[] {'\r', ' ', '\n'}).Split('\t');

			if (i == 0) { // header row
				// get language
				if (Array.IndexOf(columns, Main.language) >= lang_index) {
					new_lang_index = Array.IndexOf(columns, Main.language);
				}
			} else {
				// A filled identifier cell starts either a new round or a new level header. Rows
				// with an empty identifier can only add dialogue.
				if (!String.IsNullOrEmpty(columns[ID])) { // new thing
					// set current round
					Match round_match = round_regex.Match(columns[ID]);
					if (round_match.Success) {

						// end last dialogue
						if (world_dialogue.ContainsKey(dialogue_key)) {
							world_dialogue[dialogue_key].Add(new Dialogue() {end = true});
						}
						
						string round_num = round_match.Groups[1].Value;
						// Each "next" numbers rounds in order under the current level: the first
						// gives "2-3-0", the second "2-3-1". Any other marker is used as the key
						// suffix, giving "2-3-tutorial" for example.
						if (round_num == "next") {
							dialogue_key = current_level + "-" + round;
							round++;
						} else {
							dialogue_key = current_level + "-" + round_num;
						}							
							// Opening a key replaces any list already stored under it.
							world_dialogue[dialogue_key] = new List<Dialogue>();
					}

					// set current level
					Match level_match = level_regex.Match(columns[ID]);
					// The round check comes first, so an identifier that matches both patterns is
					// treated as a round.
					if (level_match.Success && !round_match.Success) {
						// check if level then add dia to finish to previous round (that wasn't set by a round callout)	
						string level_num = level_match.Groups[1].Value;
						int temp; 
						
						// A numeric level only sets the level and resets the round counter; its
						// dialogue begins at a later round marker. A named level such as
						// "1-newspaper" opens its own list at once, under "1-newspaper-0".
						if (int.TryParse(level_num, out temp)) {
							current_level = columns[ID];
							round = 0;
						} else {
							// end last dialogue
							if (world_dialogue.ContainsKey(dialogue_key)) {
								world_dialogue[dialogue_key].Add(new Dialogue() {end = true});
							}
							
							current_level = columns[ID];
							round = 0;
							dialogue_key = columns[ID] + "-" + round;
							// Add throws if the same named level appears twice.
							world_dialogue.Add(dialogue_key, new List<Dialogue>());
						}

						// Every level header starts fresh cast lists, replacing any earlier ones
						// stored for the same level.
						level_heroes[current_level] = new List<Character>();
						level_opponents[current_level] = new List<Character>();
						
						// Blank names are skipped. For an unknown name the error is logged first,
						// and then the lookup throws on the missing key.
						Match level_code_match = level_code_regex.Match(columns[CODE]);
						
						if (level_code_match.Success) {
							string[] heroes = level_code_match.Groups[1].Value.Split(',');
							
							foreach (string hero in heroes) {
								string hero_trim = hero.Trim();
								if (hero_trim != String.Empty) {
									if (!text_data.characters.ContainsKey(hero_trim)) {
										Debug.LogError("Character not found: " + hero_trim);
									}
									level_heroes[current_level].Add(text_data.characters[hero_trim]);
								}
							}							
							
							string[] opponents = level_code_match.Groups[2].Value.Split(',');
							
							foreach (string opponent in opponents) {
								string opp_trim = opponent.Trim();
								if (opp_trim != String.Empty) {
									if (!text_data.characters.ContainsKey(opp_trim)) {
										Debug.LogError("Character not found: " + opp_trim);
									}
									level_opponents[current_level].Add(text_data.characters[opp_trim]);
								}
							}
						}
						
						// Level rows carry no dialogue. Round rows fall through, so the same row
						// may also hold the first line of dialogue.
						continue;
					}
				}

				// A filled speaker cell makes the row a line of dialogue. It is appended to the
				// list opened by the most recent marker, so that list must already exist.
				if (!String.IsNullOrEmpty(columns[CHAR])) { // bottom text box dialogue
					string whole_code = columns[CODE];
					
					dialogue_code = new List<string[]>();
					foreach (string sentence in whole_code.Split('/')) {
						dialogue_code.Add(sentence.Trim().Split(' '));
					}
					
					// The translated cell is used when filled; otherwise the text comes from
					// default column 4.
					string text = columns[lang_index];
					if (!String.IsNullOrEmpty(columns[new_lang_index])) {
						text = columns[new_lang_index];
					}
					world_dialogue[dialogue_key].Add(new Dialogue() { speaker = text_data.characters[columns[CHAR]], text = text, code = dialogue_code});
					
				}

			}
		}
				
		// end last dialogue
		world_dialogue[dialogue_key].Add(new Dialogue() {end = true});
		
	}
	
	/// <summary>
	/// A missing key returns a list holding only an end marker, so callers can play through it
	/// without special cases.
	/// </summary>
	public List<Dialogue> GetLevelDialogue(int world, int level, int round) {
		string key = world + "-" + level + "-" + round;
 			
		if (world_dialogue.ContainsKey(key)) {
			return world_dialogue[key];
		} else {
			List<Dialogue> empty_dialogue = new List<Dialogue>();
			empty_dialogue.Add(new Dialogue() {end = true} );
			return empty_dialogue;
		}
	}
	
	/// <summary>
	/// A missing key returns false with an empty list, which has no end marker.
	/// </summary>
	public bool GetOptionalDialogue(string key, out List<Dialogue> dialogue) {
		if (world_dialogue.ContainsKey(key)) {
			dialogue = world_dialogue[key];
			return true;
		} else {
			dialogue = new List<Dialogue>();
			return false;
		}
	}	
	
	public bool GetFailDialogue(int world, Game.FailType type, out List<Dialogue> dialogue) {
		// The key uses the enum name, matching the "-0" key opened for a named level row ending in
		// "-fail".
		return GetOptionalDialogue(world + "-" + type + "-fail-0", out dialogue);	
	}
	
	public List<Dialogue> GetNewspaper(int world) {
		List<Dialogue> dialogue;
		// The found flag is ignored here; an empty list comes back when there is no newspaper.
		GetOptionalDialogue(world + "-newspaper-0", out dialogue);
		return dialogue;		
	}
	
	public bool GetGameOverDialogue(int world, int level, out List<Dialogue> dialogue) {
		return GetOptionalDialogue(world + "-" + level + "-game-over", out dialogue);
	}
	
	/// <summary>
	/// Returns only the first entry's text, which is null if that entry is an end marker.
	/// </summary>
	public string GetTutorialDialogue(int world, int level) {
		if (world_dialogue.ContainsKey(world + "-" + level + "-tutorial")) {
			return world_dialogue[world + "-" + level + "-tutorial"][0].text;
		} else {
			return null;
		}
	}
	
	public List<Dialogue> GetTutorialFailDialogue(int world, int level) {
		// Unlike the other lookups, this indexes directly and throws when the key is absent.
		return world_dialogue[world + "-" + level + "-tut-fail"];	
	}
	
	/// <summary>
	/// Story and Tutorial take the numbered level's cast. Every other game type takes the cast from
	/// the world's "challenge" row.
	/// </summary>
	public List<Character> GetCharacters(SpriteChar.Type char_type, Game.Type game_type, int world, int level) {
		if (char_type == SpriteChar.Type.Hero) { 
			if (game_type == Game.Type.Story || game_type == Game.Type.Tutorial) {
				return level_heroes[world + "-" + level];
			} else {
				return level_heroes[world + "-challenge"];
			}
		} else {
			if (game_type == Game.Type.Story  || game_type == Game.Type.Tutorial) {
				return level_opponents[world + "-" + level];
			} else {
				return level_opponents[world + "-challenge"];
			}
		}	
	}
	
	public List<Dialogue> GetCutsceneDialogue(int world, string scene) {
		// Returns an empty list, with no end marker, when the scene is absent.
		if (!world_dialogue.ContainsKey(world + "-" + scene + "-0")) {
			return new List<Dialogue>();
		}		
		
		return world_dialogue[world + "-" + scene + "-0"];
	}
	
	public string GetTicker(int world, int level) {
		if (world_dialogue.ContainsKey(world + "-" + level + "-crawl")) {
			return world_dialogue[world + "-" + level + "-crawl"][0].text;
		} else {
			return null;
		}
	}
	
	/// <summary>
	/// Falls back to round "1" of the same type when the requested round is missing; if that key is
	/// also absent the indexer throws.
	/// </summary>
	public List<Dialogue> GetChallengeDialouge(int world_idx, string round, bool story) {
		string type = "story";
		if (!story) {
			type = "challenge";
		}
		
		if (ContainsChallengeDialogue(world_idx, round, story)) {
			return world_dialogue[world_idx + "-" + type + "-" + round];
		} else {
			return world_dialogue[world_idx + "-" + type + "-1"];
		}
	}
	
	public bool ContainsChallengeDialogue(int world_idx, string round, bool story) {
		string type = "story";
		if (!story) {
			type = "challenge";
		}	
		
		return world_dialogue.ContainsKey(world_idx + "-" + type + "-" + round);
	}
}

/// <summary>
/// Loads the misc strings and then the character names from tab-separated assets. ComboType chooses
/// the key prefix used by GetCombo.
/// </summary>
public class TextData {
	
	public enum ComboType {
		Normal,
		Special,
		Enid
	}
	
	public Dictionary<string, Character> characters = new Dictionary<string, Character>();
	public List<string> specials = new List<string>(); 
	public Dictionary<string, string> misc = new Dictionary<string, string>();
	
	public TextData() {
		ImportMisc();
		ImportCharacters();
	}
	
	/// <summary>
	/// Each text id becomes one line spoken by the given character, and an end marker is appended.
	/// An unknown character or text id throws.
	/// </summary>
	public List<Dialogue> MiscDialogue(string character_id, string[] text_ids) {
		List<Dialogue> dialogue = new List<Dialogue>();
		foreach (string text_id in text_ids) {
			dialogue.Add(new Dialogue() {speaker = characters[character_id], text = misc[text_id]});
		}
		dialogue.Add(new Dialogue() {end = true});
		
		return dialogue;
	}
	
	private void ImportMisc() {
		string[] misc_text = (Resources.Load("Data/Misc") as TextAsset).text.Split('\n');
		
		// Text defaults to column 2, and any header match becomes the language column. The row id
		// is in column 0.
		int lang_index = 2; int new_lang_index = lang_index;
		
		for(int i = 0; i<misc_text.Length; ++i) {
			string[] columns = misc_text[i].Trim(new char[] {'\r', ' ', '\n'}).Split('\t');
			if (i == 0) { // header row
				// get language
				if (Array.IndexOf(columns, Main.language) >= 0) {
					new_lang_index = Array.IndexOf(columns, Main.language);
				}
			} else {
				if (!String.IsNullOrEmpty(columns[0])) {
					if (!String.IsNullOrEmpty(columns[new_lang_index])) { 
						// Add throws when an id appears twice in the sheet.
						misc.Add(columns[0], columns[new_lang_index]);
					} else {
						misc.Add(columns[0], columns[lang_index]);
					}
				}
			}
		}
	}
	
	private void ImportCharacters() {
		string[] char_text = (Resources.Load("Data/Characters") as TextAsset).text.Split('\n');
		
		// Names default to column 1.
		int lang_index = 1; int new_lang_index = lang_index;
		
		for(int i = 0; i<char_text.Length; ++i) {
			string[] columns = char_text[i].Trim(new char[] {'\r', ' ', '\n'}).Split('\t');
			if (i == 0) { // header row
				// get language
				if (Array.IndexOf(columns, Main.language) >= 0) {
					new_lang_index = Array.IndexOf(columns, Main.language);
				}
			} else {
				if (!String.IsNullOrEmpty(columns[0])) {
					string character_name = columns[lang_index];
					if (!String.IsNullOrEmpty(columns[new_lang_index])) {
						character_name = columns[new_lang_index];
					}
					// A repeated id replaces the earlier entry instead of throwing.
					characters[columns[0]] = new Character() { id = columns[0], name = character_name };
				}
			}
		}
		
		// Added after the sheet is read, so it overrides any sheet row with the same id.
		characters["NEWS"] = new Character() { id = "NEWS", name = "The News" };
	}	
	
	public string GetMiscOption(string id, bool value) {
		if (value) {
			// Requires "on" and "off" entries in misc; otherwise the lookup throws.
			return misc[id] + ": " + misc["on"];
		} else {
			return misc[id] + ": " + misc["off"];
		}
	}
	
	/// <summary>
	/// idx is zero-based while the keys are one-based: Special with idx 0 reads "special-combo-1".
	/// </summary>
	public string GetCombo(ComboType type, int idx) {
		switch(type) {
			case ComboType.Enid:
				return misc["enid-combo-" + (idx + 1)];
			case ComboType.Special:
				return misc["special-combo-" + (idx + 1)];
			default:
				return misc["combo-" + (idx + 1)];
		}		
	}
	
}
