/*
 * Shows a boxed "High Scores" panel with a vertically scrolling list of HighScoreRow entries.
 * Awake builds the background, header and scroll view and creates the row list, so it must run
 * before Set or AddFriendScore. Set destroys the old rows, adds the player's saved score and the
 * CPU characters' scores for one world, and PresentRows then sorts them best first. PresentRows
 * places each row by rank, sizes the scroll content to fit, and scrolls so the player's row is in
 * view. AddFriendScore can append friend rows later, and each one triggers a fresh sort and
 * layout.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HighScores : MonoBehaviour {
    public const int WIDTH = 650;
    public const int HEIGHT = 750;

    public const int SCROLL_EXTRA = 50;
    public const int HEADER_HEIGHT = 100;

	private Image bg;
	private Text header;

    private ScrollRect scroll_view;

    private List<HighScoreRow> rows;

    public HighScores () {
    }

    void Awake () {
		bg = gameObject.AddComponent<Image> ();
        bg.GetComponent<RectTransform> ().sizeDelta = new Vector2 (WIDTH, HEIGHT);
		bg.sprite = LoadSprites.Load (LoadSprites.UIALL, "skewed box");
		bg.color = Color.white;

        header = UITextBox.NewText (this.transform, "High Scores", WIDTH, HEADER_HEIGHT, 70,
			"Av-BlackO", FontStyle.Normal, TextAnchor.MiddleCenter, Color.black);
        // HEIGHT / 2 - 50 puts the header's centre 50 below the panel's top edge, which fills the
        // 100-tall header band.
        header.transform.localPosition = new Vector3 (0f, HEIGHT / 2 - 50);

        scroll_view = UnityEngine.Object.Instantiate<GameObject> (Resources.Load<GameObject> (
                    "Prefabs/Scroll View")).GetComponent<ScrollRect> ();
        scroll_view.transform.SetParent (transform, false);
        scroll_view.transform.localPosition = new Vector3 (0f, - SCROLL_EXTRA);
        // The view is 700 wide, so the vertical scrollbar falls outside the 650-wide rows. It is
        // 650 tall to fill the area under the header, and the -50 offset centres it in that area.
        scroll_view.GetComponent<RectTransform> ().sizeDelta = new Vector2 (
                WIDTH + SCROLL_EXTRA, HEIGHT - HEADER_HEIGHT);

        scroll_view.horizontal = false;
        scroll_view.verticalScrollbar.transform.localPosition -= new Vector3 (4f, 0f, 0f);

        rows = new List<HighScoreRow> ();
	}
		
		// Update is called once per frame
	void Update () {
	}

    public void Set (Game.Type game_type, int world_idx) {
        Do.DestroyList(rows);

        rows.Add (HighScoreRow.New (scroll_view.content.transform,
            "YOU", Data.GetScore(game_type, false, world_idx), HighScoreRow.Type.Player, Data.face_sprites["DW"][0]));
        AddCPUScores (game_type, world_idx);

        PresentRows ();
    }

    public void AddFriendScore(string name, int icon_idx, int score) {
        rows.Add(HighScoreRow.New(scroll_view.content.transform,
                name, score, HighScoreRow.Type.Friend, Data.face_sprites["DW"][1]));
        PresentRows();
    }
    
    void PresentRows () {
        int you_idx = 0;
        // The comparison is reversed to get a descending sort, so the highest score takes place 0.
        rows.Sort((a, b) => b.CompareTo(a));

        // Content height is one row height per row, which is what lets the scroll view scroll over
        // the whole list.
        scroll_view.content.sizeDelta = new Vector2 (0f, HighScoreRow.HEIGHT * rows.Count);
        for (int i = 0; i < rows.Count; i++) {
            rows[i].Set (i);
            if (rows[i].type == HighScoreRow.Type.Player)
                you_idx = i;
        }

        //scroll when it's lower.
        float pos_y = - HEIGHT / 2 + HighScores.SCROLL_EXTRA +
            (you_idx * HighScoreRow.HEIGHT);
        // Integer division makes HEIGHT / 2 = 375. A player at index 5 scrolls to -375 + 50 + 500
        // = 175, while index 2 gives -125, which clamps to 0 and leaves the list at its top.
        pos_y = Math.Max(pos_y, 0);

        scroll_view.content.transform.localPosition = new Vector3(0, pos_y);
    }

    void AddCPUScores (Game.Type game_type, int world_idx) {
        // Challenge mode passes -1 as the face sprite index to Do.Get, and every other mode passes
        // 0.
        int idx = (game_type == Game.Type.Challenge) ? -1 : 0;

        // world_idx is looked up at world_idx - 1, so world 1 reads the first entry of the
        // per-mode score table.
        foreach (KeyValuePair<string,int> character_score in ScoreData.scores[game_type][world_idx - 1]) {
            rows.Add( HighScoreRow.New(this.scroll_view.content.transform,
                    Data.Instance.Text.characters[character_score.Key].name,
                    character_score.Value,
                    HighScoreRow.Type.CPU,
                    Do.Get<Sprite>(Data.face_sprites[character_score.Key], idx)));
        }
    }

    public static HighScores New(Transform parent) {
        var score = new GameObject ().AddComponent<HighScores> ();
        score.transform.SetParent (parent, false);
        score.GetComponent<RectTransform>().sizeDelta = new Vector2(HighScores.WIDTH, HighScores.HEIGHT);
        return score;
    }
}
