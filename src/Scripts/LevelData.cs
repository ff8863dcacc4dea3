/*
 * Turns the "Data/Levels" text resource into rounds keyed "world-level-round" once, in the
 * constructor, and serves them to the game. GetRound returns a parsed round in Story and Tutorial
 * modes. In Challenge mode it builds a random round from the world number, the round index and the
 * combo count. Both lookups and NumRounds add 5 to the world for follow-ups, so follow-up levels
 * live under world numbers above 5 in the file. Randomness comes from a NewRandom instance and
 * from UnityEngine.Random.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public class LevelData
{
    #region Variables

    //One Key/Value pair for each round. The key is a string with the world, level, and round number
    private Dictionary<string, Round> rounds = new Dictionary<string, Round>();

    /// <summary>
    /// Shared by GetRound and MakeMods, so their picks come from one sequence.
    /// </summary>
    private NewRandom rng = new NewRandom();

    #endregion Variables

    #region Setup

    public LevelData()
    {
        Regex round_regex = new Regex(round_pattern);
        Regex combo_regex = new Regex(combo_pattern);

        TextAsset file = Resources.Load("Data/Levels") as TextAsset;
        string[] lines = file.text.Split('\n');

        // Until a header line is read, the key "0-0-0" does not exist, so any combo line placed
        // before the first header throws KeyNotFoundException.
        string curr_world = "0-0";
        string curr_level = "0-0-0";
        int add_to_level = 0;

        // Start time passed to the first round. The Round constructor hands back the value the
        // next round receives.
        float last_round_time = 200f;

        foreach (string line in lines)
        {
            if (line.Length == 0 || (line.Length > 0 && line[0] == '#')) //skip comments
                continue;

            Match line_match = round_regex.Match(line);
            if (line_match.Success)
            {
                // A header such as "1-2:" starts key "1-2-0". Each following ">:" header adds a
                // round to the same world and level, giving "1-2-1", "1-2-2" and so on. Round
                // numbers therefore run from 0 without gaps, which NumRounds relies on.
                string world_here = line_match.Groups[1].Value;
                if (world_here != ">")
                {
                    curr_world = world_here;
                    add_to_level = 0;
                }

                curr_level = curr_world + "-" + (add_to_level);

                add_to_level += 1;

                string[] mods = new string[0];

                // Modifiers are the comma-separated text inside the header's parentheses; for
                // example, "1-2 (a,b):" gives "a" and "b".
                if (line_match.Groups.Count == 4 && !string.IsNullOrEmpty(line_match.Groups[3].Value))
                    mods = line_match.Groups[3].Value.Split(',');

                rounds[curr_level] = new Round(mods, last_round_time, out last_round_time);
            }
            else if (line.Contains("@"))
            {
                // '@' separates several custom combos on one line, and each part is split into
                // space-separated tokens.
                foreach (string combo in line.Split('@'))
                {
                    if (!string.IsNullOrEmpty(combo.Trim()))
                        rounds[curr_level].combos.Add(new CustomCombo(combo.Split(' ')));
                }
            }
            else if (line.Contains("^") || line.Contains("="))
            {
                rounds[curr_level].combos.Add(new CustomCombo(line.Split(' ')));
            }
            else
            {
                foreach (string combo in line.Split(' '))
                {
                    Match combo_match = combo_regex.Match(combo);
                    if (combo_match.Success)
                    {
                        // For a token such as "S3(xy)", group 2 gives combo 3, group 3 gives
                        // "(xy)" with its parentheses, and the leading S sets the flag; the
                        // round's flipped and copy values are passed on too.
                        rounds[curr_level].combos.Add(new StandardCombo(int.Parse(combo_match.Groups[2].Value), combo_match.Groups[3].Value, combo_match.Groups[1].Value == "S", rounds[curr_level].flipped, rounds[curr_level].copy));
                    }
                }
            }
        }
    }

    #endregion Setup

    #region Get

    public int NumRounds(int level, bool count_tutorials = true)
    {
        int world_here = Data.world_idx;

        if (Data.follow_up)
            world_here += 5;

        int count = 0;
        // Counts up from round 0 and stops at the first missing key.
        for (int round = 0; rounds.ContainsKey(world_here + "-" + level + "-" + round); round++)
        {
            if (count_tutorials || !rounds[world_here + "-" + level + "-" + round].tutorial)
                count++;
        }
        return count;
    }

    public Round GetRound(int level, int round, int num_combos)
    {
        int world = Data.world_idx;
        if (Data.follow_up)
            world += 5;

        if (Data.game_type == Game.Type.Story || Data.game_type == Game.Type.Tutorial)
        {
            if (rounds.ContainsKey(world + "-" + level + "-" + round))
                return rounds[world + "-" + level + "-" + round];
        }
        else if (Data.game_type == Game.Type.Challenge)
        {
            // Here the world is 1-based after the follow-up offset. A world with no branch here
            // gets null.
            if (world == 1)
            {
                // With num_combos 2, time is max(100 - 30, 40) = 70 and choices is 5. From
                // num_combos 4 on, time stays at 40, and choices becomes 6 at num_combos 3.
                int total_rounds = 4 + round;
                int time = Mathf.Max(100 - num_combos * 15, 40);

                int choices = Mathf.Min(5 + (num_combos / 3), 6);
                List<Combo> combos = new List<Combo>();
                bool flipped = false;
                // Rounds 4, 6, 8 and so on are flipped.
                if (round > 3 && round % 2 == 0)
                    flipped = true;
                int[] which_combos = new int[total_rounds];

                for (int r = 0; r < total_rounds; r++)
                    which_combos[r] = rng.NextUnique(choices);

                for (int r = 0; r < total_rounds; r++)
                {
                    string mods = MakeMods(which_combos[r], 2, Mathf.Min(1 + num_combos / 5, 4));

                    combos.Add(new StandardCombo(which_combos[r], mods, false, flipped, false));
                }
                return new Round(combos, time, flipped, false, true);

            }
            else if (world == 2)
            {
                int[] combo_time_by_round = { 50, 40, 30, 23, 19, 17, 15, 13, 11, 10, 9, 8 };
                // Index clamps to the last entry, so round 11 and every later round get 8.
                int combo_time = combo_time_by_round[Mathf.Min(round, combo_time_by_round.Length - 1)];

                List<Combo> combos = new List<Combo>();

                for (int r = 0; r < 4; r++)
                {
                    combos.Add(ActionComboCreator.GetActionCombo(r,
                        new List<int>() { Move.RIGHT },
                        new List<int>() { Move.LEFT },
                        new List<int>() { Move.UP },
                        2, 0, 2));
                }

                return new Round() { combo_time = combo_time, combos = combos };
            }
            else if (world == 3)
            {
                // Rounds 0, 1 and 2 get 70, 55 and 40; round 3 and later get 30.
                int combo_time = Mathf.Max(70 - round * 15, 30);

                List<Combo> combos = new List<Combo>();

                for (int r = 0; r < 4; r++)
                {
                    combos.Add(ActionComboCreator.GetActionCombo(r,
                        new List<int>() { Move.UP },
                        new List<int>() { Move.DOWN },
                        new List<int>() { Move.RIGHT, Move.BOMB },
                        3, 1, 1));
                }

                return new Round() { combo_time = combo_time, combos = combos };
            }
            else if (world == 4)
            {
                int[] combo_time_by_round = { 60, 45, 35, 30, 35, 25, 30, 20 };
                int combo_time = combo_time_by_round[Mathf.Min(round, combo_time_by_round.Length - 1)];

                List<Combo> combos = new List<Combo>();

                bool flipped = false;
                if (round > 3 && round % 2 == 0)
                    flipped = true;

                for (int r = 0; r < 4 + round; r++)
                {
                    var combo = new EnidCombo(rng.NextUnique(EnidCombo.enid_combo_moves.Length), flipped);

                    // From round 2 on, each move that follows a DOWN move gets a bomb modifier
                    // with a 50% chance.
                    if (round > 1)
                        for (int c = 1; c < combo.moves.Count; c++)
                        {
                            if (combo.moves[c - 1].type == Move.DOWN && Random.Range(0f, 1f) < 0.5f)
                            {
                                combo.moves[c].mods.Add(Move.Mod.Bomb);
                            }
                        }

                    combos.Add(combo);
                }

                return new Round() { combo_time = combo_time, combos = combos, flipped = flipped };
            }
            else if (world == 5)
            {
                int combo_time = Mathf.Max(70 - round * 10, 30);

                // Random.Range with ints excludes its upper bound, so the index runs from 0 to
                // choices - 1.
                int choices = Mathf.Min(StandardCombo.combo_moves.Length, round + 5);

                List<Combo> combos = new List<Combo>();

                // Rounds 0–1 give one combo, rounds 2–3 give two, and so on.
                for (int r = 0; r < 1 + round / 2; r++)
                {
                    combos.Add(new StandardCombo(Random.Range(0, choices), string.Empty, false, false, true));
                }

                return new Round() { combo_time = combo_time, combos = combos, copy = true };
            }
        }

        return null;
    }

    #endregion Get

    #region Utility

    /// <summary>
    /// Group 1 is "world-level" or "&gt;", group 3 holds the modifiers inside parentheses, and a
    /// ':' must follow.
    /// </summary>
    private static string round_pattern = "\\s*(\\d*-\\d*|>)\\s*(\\((\\S+)\\))?:";
    private static string combo_pattern = "(S?)(\\d+)(\\([^\\)]*\\))?";

    /// <summary>
    /// Picks num_mods move positions of the combo and gives each a modifier from the first
    /// mod_range entries of Combo.mod_combos. The result is written as "position+modifier," with a
    /// trailing comma. A "b" modifier on position 0 is dropped, so the result can hold fewer
    /// entries than num_mods, or none.
    /// </summary>
    private string MakeMods(int combo, int num_mods, int mod_range)
    {
        string curr = "";
        List<int> combo_mods = rng.NextUniques(StandardCombo.combo_moves[combo].Length, num_mods);
        foreach (int idx in combo_mods)
        {
            string mod = Combo.mod_combos[rng.NextUnique(mod_range)];
            if (idx > 0 || mod != "b")
                curr += "" + idx + mod + ",";
        }
        return curr;
    }
}

#endregion Utility
