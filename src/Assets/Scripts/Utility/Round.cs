/*
 * Holds one round's combos, its seconds per combo and its flags. The string-array constructor
 * parses a line of tokens and reports the resulting time through time, so a caller can pass that
 * value as prev_time for the next round and let rounds without a number inherit it.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class Round
{
    public List<Combo> combos = new List<Combo>();
    public bool timed = true;

    public float combo_time;
    public bool tutorial;
    public bool flipped;
    public bool copy;

    public Round(List<Combo> combos, float combo_time, bool flipped = false, bool tutorial = false, bool timed = true)
    {
        this.combos = combos;
        this.combo_time = combo_time;
        this.flipped = flipped;
        this.tutorial = tutorial;
        this.timed = timed;
        // A tutorial round is never timed, whatever timed was passed.
        if (tutorial)
            this.timed = false;
    }

    public Round(string[] args, float prev_time, out float time)
    {
        this.combo_time = prev_time;
        // Tokens are trimmed. Any number read in the invariant culture sets the time, with the
        // last number winning; "*", "f" and "c" set tutorial, flipped and copy, and other tokens
        // are ignored. Args {"2.5", " f"} with prev_time 3 give 2.5, flipped and timed.
        foreach (string flag in args)
        {
            string flag_str = flag.Trim();
            float f;
            if (float.TryParse(flag_str, NumberStyles.Float, CultureInfo.InvariantCulture, out f))
            {
                this.combo_time = f;
            }
            else if (flag_str == "*")
            {
                this.tutorial = true;
            }
            else if (flag_str == "f")
            {
                this.flipped = true;
            }
            else if (flag_str == "c")
            {
                this.copy = true;
            }
        }

        // A negative time marks the round untimed; combos stays the empty list from its
        // initializer.
        if (this.tutorial || this.combo_time < 0)
            this.timed = false;

        time = this.combo_time;
    }

    public Round() { }
}
