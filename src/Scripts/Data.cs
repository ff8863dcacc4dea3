/*
 * Holds the game's shared state in static fields: the selected mode and world, best scores,
 * options, results-screen values, unlock tables and per-character looks. One Data component
 * survives scene loads. Its Start destroys later copies and builds the dialogue face lists once,
 * and its Level and Text properties create the level and text data on first use. Best scores live
 * in five-slot lists per game type, indexed by a 1-based world, and follow-up results share the
 * Tutorial list. The option toggles push each change to the scene's Sounds object where needed and
 * save immediately.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class Data : MonoBehaviour
{
    public enum Todo
    {
        None,
        ShowResults,
        StartWorld1,
        ShowTitle
    }

    public enum WorldUnlockType
    {
        Story,
        Challenge,
        FollowUp
    }

    // Singleton
    private static Data _instance;

    public static Todo todo = Todo.None;

    public static Game.Type game_type;

    // Story and Tutorial
    public static bool follow_up;

    public static int world_idx;

    public static StoryData story;

    public static string loading_scene;

    // Save
    public static int file = 0;
    public static float last_save_time_secs = 0;
    public static int viewers = 0;
    public static int story_progress = 0;
    public static bool made_progress = false;

    // Current World
    public static int current_world = -1;

    public static int current_level = -1;

    public static int current_world_score = -1;

    public static bool current_world_perfect = false;

    public static int game_over_time_seconds = 0;

    public static bool cheating = false;

    // Ads
    public static float timeOfLastAd = -1000;

    public static bool adIsBeingWatched = false;

    public const int TOTAL_WORLDS = 6;

    // Score
    private static Dictionary<Game.Type, List<int>> scores = new Dictionary<Game.Type, List<int>>()
    {
        { Game.Type.Story, new List<int>() { 0, 0, 0, 0, 0} },
        { Game.Type.Challenge, new List<int>() { 0, 0, 0, 0, 0 } },
        { Game.Type.Tutorial, new List<int>() { 0, 0, 0, 0, 0 } }
    };

    /// <summary>
    /// Five flags, replaced together with the score lists by ResetScores.
    /// </summary>
    public static List<bool> story_perfects = new List<bool>() { false, false, false, false, false };

    public static List<bool> follow_up_perfects = new List<bool>() { false, false, false, false, false };

    // Results Screen
    public static int result_score;

    public static int result_streak;

    public static int result_ads;

    public static int result_viewers;

    // Options
    public static bool sound = true;

    public static bool music = true;

    public static bool vibration = false;

    public static bool notifications = false;

    public static int language = 0;

    // Shenanigans
    private static Dictionary<string, float> heights = new Dictionary<string, float>()
    {
        {"KO",0.5f },
        {"LION",0.5f },
        {"CAL",0.6f },
        {"CB",0.5f },
        {"FISH",0.5f },
        {"DB",0.5f },
        {"DEN",0.5f },
        {"JETH",0.65f },
        {"JETH2",0.65f },
        {"BOSS",3f },
    };

    /// <summary>
    /// Keyed by character id and parsed with Do.GetColor. GetColor falls back to the "default"
    /// entry for ids not listed here.
    /// </summary>
    private static Dictionary<string, string> colors = new Dictionary<string, string>()
    {
        {"default", "5f5f5f"},
        {"DW", "6800C4FF"},
        {"KO", "ee024d"},
        {"LION", "FF661AFF"},
        {"CAL", "00A1C1FF"},
        {"CB", "215AABFF"},
        {"DAR", "ED0D01FF"},
        {"SHA", "EA8B00FF"},
        {"SN", "0b5e94"},
        {"DB", "268800FF"},
        {"FISH", "0093A3FF"},
        {"DEN", "004C96FF"},
        {"RAD", "5f43fb"},
        {"CRAD", "5f43fb"},
        {"WEA", "EE6100FF"},
        {"ENID", "DA32FFFF"},
        {"GAR", "00B3ACFF"},
        {"BOSS", "005452FF"},
        {"JETH", "2138ECFF"},
        {"JETH2", "2138ECFF"},
        {"GUARD", "B70A72FF"},
        {"PR", "6E2900FF"},
        {"BOX", "1BC400FF"},
        {"POL", "432f67"},
        {"RDW", "473876FF"}
    };

    /// <summary>
    /// Only ids listed here get a darkened colour, and only when GetColor is called with icon_bg
    /// set.
    /// </summary>
    private static List<string> darker_icon_bgs = new List<string>()
    {
        "SHA","DAR","LION","SN"
    };

    /// <summary>
    /// Order and counts matter: Start hands out consecutive indices of the "UI/Dialogue Faces"
    /// sheet in this order. DW takes 0–7, KO takes 8–13 and LION takes 14–15, so changing one count
    /// shifts every later character's faces.
    /// </summary>
    public static List<KeyValuePair<string, int>> face_counts = new List<KeyValuePair<string, int>>()
    {
        new KeyValuePair<string, int>("DW", 8),
        new KeyValuePair<string, int>("KO", 6),
        new KeyValuePair<string, int>("LION", 2),
        new KeyValuePair<string, int>("SN", 1),
        new KeyValuePair<string, int>("CAL", 2),
        new KeyValuePair<string, int>("CB", 2),
        new KeyValuePair<string, int>("DAR", 3),
        new KeyValuePair<string, int>("SHA", 3),
        new KeyValuePair<string, int>("WEA", 2),
        new KeyValuePair<string, int>("ENID", 6),
        new KeyValuePair<string, int>("RAD", 6),
        new KeyValuePair<string, int>("GAR", 3),
        new KeyValuePair<string, int>("CBOT", 1),
        new KeyValuePair<string, int>("DB", 3),
        new KeyValuePair<string, int>("FISH", 3),
        new KeyValuePair<string, int>("DEN", 6),
        new KeyValuePair<string, int>("BOSS", 5),
        new KeyValuePair<string, int>("JETH", 2),
        new KeyValuePair<string, int>("GUARD", 4),
        new KeyValuePair<string, int>("PR", 2),
        new KeyValuePair<string, int>("BOX", 6),
        new KeyValuePair<string, int>("POL", 1),
        new KeyValuePair<string, int>("RDW", 7)
    };

    /// <summary>
    /// Filled once in the first Start that finds it empty. Dictionary.Add throws on a duplicate
    /// key, so a second Data's Start must not refill it.
    /// </summary>
    public static Dictionary<string, List<Sprite>> face_sprites = new Dictionary<string, List<Sprite>>();

    /// <summary>
    /// Static fields initialize in textual order, so this array must stay above music_unlocks,
    /// which reads it. The same holds for world_viewer_unlocks, which sits above world_unlocks.
    /// </summary>
    public static Color[] music_colors = new Color[]
    {
        Do.GetColor("181AC3FF"),
        Do.GetColor("FF4B2DFF"),
        Do.GetColor("008C92FF"),
        Do.GetColor("00B001FF"),
        Do.GetColor("C700B1FF"),
        Do.GetColor("6900EAFF")
    };

    /// <summary>
    /// These objects are shared by reference with world_unlocks: entry 0 closes the Challenge list
    /// and entries 1–5 form the FollowUp list.
    /// </summary>
    public static List<ViewersUnlock> world_viewer_unlocks = new List<ViewersUnlock>() {
        new ViewersUnlock(10000, true, Unlock.U.Challenge, 5),
        new ViewersUnlock(1500,  true, Unlock.U.FollowUp, 1),
        new ViewersUnlock(2000,  true, Unlock.U.FollowUp, 2),
        new ViewersUnlock(4000,  true, Unlock.U.FollowUp, 3),
        new ViewersUnlock(5000,  true, Unlock.U.FollowUp, 4),
        new ViewersUnlock(7500,  true, Unlock.U.FollowUp, 5)
    };

    public static Dictionary<WorldUnlockType, List<Unlock>> world_unlocks = new Dictionary<WorldUnlockType, List<Unlock>>() {
        {
            WorldUnlockType.Story,
            new List<Unlock>() {
                new Unlock( Unlock.U.Story, 1),
                new StoryUnlock(1, Unlock.U.Story, 2),
                new StoryUnlock(2, Unlock.U.Story, 3),
                new StoryUnlock(3, Unlock.U.Story, 4),
                new StoryUnlock(4, Unlock.U.Story, 5)
            }
        },

        {
            WorldUnlockType.Challenge,
            new List<Unlock>() {
                new StoryUnlock(4, Unlock.U.Challenge, 1),
                new StoryUnlock(2, Unlock.U.Challenge, 2),
                new StoryUnlock(3, Unlock.U.Challenge, 3),
                new StoryUnlock(5, Unlock.U.Challenge, 4),
                world_viewer_unlocks[0]
            }
        },

        {
            WorldUnlockType.FollowUp,
            new List<Unlock>() {
                world_viewer_unlocks[1],
                world_viewer_unlocks[2],
                world_viewer_unlocks[3],
                world_viewer_unlocks[4],
                world_viewer_unlocks[5]
            }
        }
    };

    /// <summary>
    /// The first argument rises from 0 to 8000. Each track's two-digit name prefix matches the
    /// music_colors index it uses.
    /// </summary>
    public static List<MusicUnlock> music_unlocks = new List<MusicUnlock>()
    {
        new MusicUnlock(0, "00 Game Over", music_colors[0]),
        new MusicUnlock(0, "00 Leaderboard", music_colors[0]),
        new MusicUnlock(0, "00 News Report", music_colors[0]),
        new MusicUnlock(100, "01 LWP A", music_colors[1]),
        new MusicUnlock(250, "01 LWP Z", music_colors[1]),
        new MusicUnlock(500, "02 NRC A", music_colors[2]),
        new MusicUnlock(750, "02 NRC B", music_colors[2]),
        new MusicUnlock(1000, "02 NRC Z", music_colors[2]),
        new MusicUnlock(1250, "03 SWR A", music_colors[3]),
        new MusicUnlock(1750, "03 SWR B", music_colors[3]),
        new MusicUnlock(2500, "03 SWR Z", music_colors[3]),
        new MusicUnlock(3000, "04 BRF A", music_colors[4]),
        new MusicUnlock(3500, "04 BRF B", music_colors[4]),
        new MusicUnlock(4500, "04 BRF Z", music_colors[4]),
        new MusicUnlock(6000, "05 NWS A", music_colors[5]),
        new MusicUnlock(7000, "05 NWS B", music_colors[5]),
        new MusicUnlock(8000, "05 NWS Z", music_colors[5])
    };

    public static Dictionary<Game.Type, List<Unlock>> high_scores_unlocks;

    // Levels
    private LevelData level;

    /// <summary>
    /// Set in Start, not Awake, so this is null until the first Data's Start has run.
    /// </summary>
    public static Data Instance { get { return _instance; } }

    /// <summary>
    /// Creating LevelData parses the whole levels resource, so the first access costs that parse;
    /// later accesses reuse it.
    /// </summary>
    public LevelData Level
    {
        get
        {
            if (level == null)
                level = new LevelData();

            return level;
        }
    }

    public TextData text = null;

    // Text
    public TextData Text
    {
        get
        {
            if (text == null)
                text = new TextData();

            return text;
        }
    }

    /// <summary>
    /// Any argument left null falls back to the matching static field. Only a higher score replaces
    /// the stored one, and a follow-up score goes to the Tutorial list regardless of game_type. For
    /// example, world_idx 3, score 120 and a stored 90 set slot 2 to 120; a later 100 changes
    /// nothing.
    /// </summary>
    public static void AddScore(int score, Game.Type? game_type = null, bool? follow_up = null, int? world_idx = null)
    {
        if (!game_type.HasValue)
        {
            game_type = Data.game_type;
        }
        if (!follow_up.HasValue)
        {
            follow_up = Data.follow_up;
        }
        if (!world_idx.HasValue)
        {
            world_idx = Data.world_idx;
        }

        if (follow_up.Value)
        {
            if (score > scores[Game.Type.Tutorial][world_idx.Value - 1])
                scores[Game.Type.Tutorial][world_idx.Value - 1] = score;

            for (int i = 0; i < scores[Game.Type.Tutorial].Count; i++)
                if (scores[Game.Type.Tutorial][i] == 0)
                    break;
        }
        else
        {
            if (score > scores[game_type.Value][world_idx.Value - 1])
                scores[game_type.Value][world_idx.Value - 1] = score;
        }
    }

    /// <summary>
    /// Reads the same slot AddScore writes: the Tutorial list for follow-ups, else the game type's
    /// list, at index world_idx - 1.
    /// </summary>
    public static int GetScore(Game.Type game_type, bool follow_up, int world_idx)
    {
        if (follow_up)
        {
            return scores[Game.Type.Tutorial][world_idx - 1];
        }
        else
        {
            return scores[game_type][world_idx - 1];
        }
    }

    /// <summary>
    /// Fresh lists are assigned rather than cleared, so any code still holding the old perfects
    /// lists keeps the old values.
    /// </summary>
    public static void ResetScores()
    {
        scores = new Dictionary<Game.Type, List<int>>()
        {
            { Game.Type.Story, new List<int>() { 0, 0, 0, 0, 0 } },
            { Game.Type.Challenge,new List<int>() { 0, 0, 0, 0, 0 } },
            { Game.Type.Tutorial, new List<int>() { 0, 0, 0, 0, 0 } }
        };

        story_perfects = new List<bool>() { false, false, false, false, false };
        follow_up_perfects = new List<bool>() { false, false, false, false, false };
    }

    // Options
    public static void ToggleSound(bool active)
    {
        // GameObject.Find returns null when no object named "Sounds" exists, so this needs one
        // with a Sounds component in the current scene.
        sound = active;
        GameObject.Find("Sounds").GetComponent<Sounds>().ToggleSound(sound);
        SaveLoad.SaveOptions();
    }

    public static void ToggleMusic(bool active)
    {
        music = active;
        GameObject.Find("Sounds").GetComponent<Sounds>().ToggleMusic(music);
        SaveLoad.SaveOptions();
    }

    public static void ToggleVibration(bool active)
    {
        // Only stored and saved; nothing here acts on the setting.
        vibration = active;
        SaveLoad.SaveOptions();
    }

    void Start()
    {
        // A second Data, for example from reloading the scene that holds one, destroys its
        // GameObject and leaves _instance on the first.
        if (_instance != null && _instance != this)
        {
            Destroy(gameObject);
        }
        else
        {
            _instance = this;
        }
        DontDestroyOnLoad(this);

        if (face_sprites == null || face_sprites.Count == 0)
        {
            // Running index across the whole face sheet, carried from one character to the next.
            int idx = 0;
            for (int i = 0; i < face_counts.Count; i++)
            {
                face_sprites.Add(face_counts[i].Key, new List<Sprite>());
                for (int j = 0; j < face_counts[i].Value; j++)
                {
                    face_sprites[face_counts[i].Key].Add(Do.GetSprite("UI/Dialogue Faces", idx));
                    idx++;
                }
            }

            // CRAD and JETH2 are not in face_counts, so their faces are taken from fixed sheet
            // indices instead of the running index.
            face_sprites.Add("CRAD", new List<Sprite>()
            {
                Do.GetSprite("UI/Dialogue Faces", 36),
                Do.GetSprite("UI/Dialogue Faces", 37),
                Do.GetSprite("UI/Dialogue Faces", 38),
                Do.GetSprite("UI/Dialogue Faces", 39),
                Do.GetSprite("UI/Dialogue Faces", 40),
                Do.GetSprite("UI/Dialogue Faces", 41)
            }
                );
            face_sprites.Add("JETH2", new List<Sprite>()
            {
                Do.GetSprite("UI/Dialogue Faces", 62),
                Do.GetSprite("UI/Dialogue Faces", 63),
            }
               );
        }
    }

    /// <summary>
    /// Story and Tutorial get story data for the current world and follow-up flag; every other mode
    /// gets the constructor that takes only the text.
    /// </summary>
    public void UpdateStoryData()
    {
        if (game_type == Game.Type.Story || game_type == Game.Type.Tutorial)
        {
            story = new StoryData(Text, world_idx, follow_up);
        }
        else
        {
            story = new StoryData(Text);
        }
    }

    /// <summary>
    /// viewers keeps the running total, while result_viewers holds only this latest amount for the
    /// results screen.
    /// </summary>
    public static void AddViewers(int amount)
    {
        viewers += amount;
        result_viewers = amount;
    }

    public string GetGameType()
    {
        // Follow-up is checked first, so it wins over any game_type. Tutorial without follow-up
        // falls through to an empty string.
        if (follow_up)
            return Text.misc["follow-up"];
        else if (game_type == Game.Type.Story)
        {
            return Text.misc["story"];
        }
        else if (game_type == Game.Type.Challenge)
        {
            return Text.misc["challenge"];
        }
        return string.Empty;
    }

    /// <summary>
    /// Ids not in the table get 1; for example "BOSS" gives 3 and "DW" gives 1.
    /// </summary>
    public static float GetHeight(string char_id)
    {
        if (heights.ContainsKey(char_id))
        {
            return heights[char_id];
        }
        return 1;
    }

    public static Color GetColor(string char_id, bool icon_bg = false)
    {
        if (colors.ContainsKey(char_id))
        {
            // For example, GetColor("LION", true) returns LION's colour with brightness lowered by
            // 0.5, while GetColor("KO", true) returns KO's colour unchanged.
            if (icon_bg && darker_icon_bgs.Contains(char_id))
            {
                return Do.SetBrightness(Do.GetColor(colors[char_id]), -0.5f);
            }
            return Do.GetColor(colors[char_id]);
        }
        return Do.GetColor(colors["default"]);
    }
}
