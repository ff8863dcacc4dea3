/*
 * Shows a rating tally that counts up on screen: each entry's displayed count climbs one step at a
 * time toward its target, and the total adds that entry's multiplier per step. New instantiates
 * the prefab and labels the entries, SetScores supplies the targets, Update animates the count and
 * Finish jumps straight to the final numbers.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

class ScoreAdder : MonoBehaviour {
    public Text title;
    public List<ScoreAdderEntry> entries;
    public Text total_title, total_score_text;
    
    // scores
    public static int[] score_mults = { 25, 20, 10, 5, 1, 10 };
    List<int> scores = new List<int>(), entry_scores = new List<int>();
    int total_score, update_count;
    /// <summary>
    /// With a value of 1, Update advances the tally every frame.
    /// </summary>
    static int update_frame = 1;

    void Awake()
    {

    }

    void Update()
    {
        // Only the first entry still below its target advances in a frame, so entries fill in
        // order. For example, targets 2 and 1 take three frames and add 25, 25, then 20.
        if(update_count % update_frame == 0)
        for (int i = 0; i < scores.Count && i < entries.Count; ++i)
        {
            while (entry_scores.Count <= i) entry_scores.Add(0);
            if (scores[i] > entry_scores[i])
            {
                ++entry_scores[i];
                entries[i].score.text = entry_scores[i].ToString();
                total_score += score_mults[i];
                total_score_text.text = total_score.ToString();
                break;
            }
        }
        ++update_count;
    }

    public void Finish()
    {
        // Shares the target list, so Update finds nothing left to count afterwards.
        entry_scores = scores;
        total_score = 0;
        for (int i = 0; i < scores.Count && i < entries.Count; ++i)
        {
            entries[i].score.text = scores[i].ToString();
            // The total is recomputed from scratch; for example, three top ratings give 3 * 25 =
            // 75.
            total_score += scores[i] * score_mults[i];
        }
        total_score_text.text = total_score.ToString();
    }

    public void SetScores(List<int> scores)
    {
        for (int i = 0; i < scores.Count && i < entries.Count; ++i)
            entries[i].score.text = "0";
        this.scores = scores;
        this.entry_scores.Clear();
    }

    public static ScoreAdder New(Transform parent)
    {
        ScoreAdder result = Instantiate(Resources.Load("Prefabs/UIScoreAdder") as GameObject).GetComponent<ScoreAdder>();
        result.transform.SetParent(parent, false);

        // custom entries
        for (int i = 0; i < result.entries.Count - 1; ++i)
        {
            result.entries[i].title.text = Data.Instance.Text.misc["rating-" + i];
            result.entries[i].mult.text = "x" + score_mults[i];
            result.entries[i].title.color = Game.rating_colors[i];
            result.entries[i].score.color = Game.rating_colors[i];
            result.entries[i].mult.color = Game.rating_colors[i];
        }
        result.entries[result.entries.Count - 1].title.text = Data.Instance.Text.misc["streak-bonus"];
        result.entries[result.entries.Count - 1].mult.text = "x" + score_mults[score_mults.Length - 1];

        result.title.text = Data.Instance.Text.misc["results"];
        result.total_title.text = Data.Instance.Text.misc["total"];

        return result;
    }
}

class ScoreAdderEntry : MonoBehaviour {
    public Text title;
    public Text score;
    public Text mult;
}
