/*
 * Builds and styles one entry of a high score list: a background bar, a "rank. name" label, a
 * score label and a face icon with a dark shadow copy behind it. New adds the component, and Unity
 * runs Awake at that point to build the children, so New can assign the icon sprite straight away.
 * The owner later calls Set with the row's sorted position, which places the row and colours it by
 * Type. Each frame Update squeezes either label horizontally if its text grows past the allowed
 * width. CompareTo orders rows by score, and on a tie ranks Player above Friend and Friend above
 * CPU.
 */
using UnityEngine.UI;
using UnityEngine;

public class HighScoreRow : MonoBehaviour, System.IComparable<HighScoreRow> {
    public const float HEIGHT = 100f;
    public const float TITLE_WIDTH = 350f;
    public const float SCORE_WIDTH = 200f;

    public enum Type { Player, CPU, Friend };

    /// <summary>
    /// Chooses the colour scheme and icon size that Set applies; CompareTo also uses it to break
    /// ties.
    /// </summary>
    public Type type;
    public string title;
    public int score;

    private Text title_text;
    private Text score_text;
    private Image bg;

    private Image icon;
    private Image icon_shadow;

    public HighScoreRow () {
    }

    void Awake () {
        // The background is 90 tall inside a 100-tall slot, so stacked rows show a 10-unit gap.
        bg = gameObject.AddComponent<Image> ();
        bg.GetComponent<RectTransform> ().sizeDelta = new Vector2 (HighScores.WIDTH, 90f);
        bg.color = Do.GetColor ("dddddd");

        // A top pivot makes Set's y offset of -place * HEIGHT line up each row's top edge with its
        // slot.
        this.GetComponent<RectTransform>().pivot = new Vector2(.5f, 1f);

        title_text = UITextBox.NewText (this.transform, "", 305f, HighScoreRow.HEIGHT,
            50, "Av-Heavy", FontStyle.Normal, TextAnchor.MiddleLeft, Color.black, ContentSizeFitter.FitMode.PreferredSize);
        title_text.GetComponent<RectTransform>().pivot = new Vector2(0f, 1f);
        // Left-pivoted at -WIDTH/2 + 65, which is -260, so the name starts to the right of the
        // icon.
        title_text.transform.localPosition = new Vector3(
            -HighScores.WIDTH / 2 + 65f, 0);

        score_text = UITextBox.NewText (this.transform, "", HighScoreRow.SCORE_WIDTH + 125f, HighScoreRow.HEIGHT,
            60, "Av-HeavyO", FontStyle.Normal, TextAnchor.MiddleRight, Color.black, ContentSizeFitter.FitMode.PreferredSize);
        score_text.GetComponent<RectTransform>().pivot = new Vector2(1f, 1f);
        // The right pivot anchors the score's right edge at WIDTH/2 - 20, which is 305, so longer
        // numbers grow leftward.
        score_text.transform.localPosition = new Vector3(HighScores.WIDTH / 2 - 20f, 0);

        // The shadow is drawn first, so it sits behind the icon, and it is offset 2 left and 2
        // down from the icon's position.
        icon_shadow = Do.CreateImage(transform, HighScoreRow.HEIGHT + 40f, HighScoreRow.HEIGHT + 40f);
        icon_shadow.transform.localPosition = new Vector3(
            -(HighScores.WIDTH / 2) + 12f, -52);

        icon = Do.CreateImage(transform, HighScoreRow.HEIGHT + 30f, HighScoreRow.HEIGHT + 30f);
        icon.transform.localPosition = new Vector3(
            -(HighScores.WIDTH / 2) + 10f, -50);
    }

    void Update() {
        //Scale down text to fit in there.
        if (title_text.GetComponent<RectTransform>().sizeDelta.x > HighScoreRow.TITLE_WIDTH) {
            // The labels size themselves to their text, so a 700-wide name gets an x scale of
            // 350/700 = 0.5 and keeps its height.
            title_text.transform.localScale = new Vector3(
                    HighScoreRow.TITLE_WIDTH / title_text.GetComponent<RectTransform>().sizeDelta.x, 1f, 1f);
        } else {
            title_text.transform.localScale = Vector3.one;
        }
        if (score_text.GetComponent<RectTransform>().sizeDelta.x > HighScoreRow.SCORE_WIDTH) {
            score_text.transform.localScale = new Vector3(
                    HighScoreRow.SCORE_WIDTH / score_text.GetComponent<RectTransform>().sizeDelta.x, 1f, 1f);
        } else {
            score_text.transform.localScale = Vector3.one;
        }
    }

    public void Set(int place) {
        // The row is shifted right by TITLE_WIDTH, and each place is one HEIGHT lower: place 2
        // gives y = -200. The label shows place 2 as "3. ".
        this.transform.localPosition = new Vector3 (HighScoreRow.TITLE_WIDTH, -place * HighScoreRow.HEIGHT);

        title_text.text = (place + 1) + ". " + title;
        score_text.text = score.ToString ();

        switch (type) {
            case Type.Player :
                bg.color = Color.black;
                title_text.color = Color.white;
                score_text.color = Color.white;

                // The Player icon is drawn largest, at 130, with a 135 shadow; Friend uses 120/125
                // and CPU uses 100/105.
                icon.GetComponent<RectTransform>().sizeDelta = new Vector2(HighScoreRow.HEIGHT + 30f, HighScoreRow.HEIGHT + 30f);
                icon_shadow.GetComponent<RectTransform>().sizeDelta = new Vector2(HighScoreRow.HEIGHT + 35f, HighScoreRow.HEIGHT + 35f);
                break;
            case Type.CPU :
                bg.color = new Color(1f, 1f, 1f, 1f);
                title_text.color = new Color(0, 0, 0, 0.8f);
                score_text.color = new Color(0, 0, 0, 0.8f);

                icon.GetComponent<RectTransform>().sizeDelta = new Vector2(HighScoreRow.HEIGHT, HighScoreRow.HEIGHT);
                icon_shadow.GetComponent<RectTransform>().sizeDelta = new Vector2(105f, 105f);
                break;
            case Type.Friend:
                bg.color = Color.white;
                title_text.color = Color.black;
                score_text.color = Color.black;

                icon.GetComponent<RectTransform>().sizeDelta = new Vector2(120f, 120f);
                icon_shadow.GetComponent<RectTransform>().sizeDelta = new Vector2(125f, 125f);
                break;
        }
    }
    public static HighScoreRow New (Transform parent, string title, int score, Type type, Sprite icon) {
        var row = new GameObject ().AddComponent<HighScoreRow> ();

        row.transform.SetParent (parent, false);
        row.title = title;
        row.score = score;

        row.type = type;

        // Icon and shadow share one sprite, and the shadow is tinted 70% black to form a
        // silhouette.
        row.icon.sprite = icon;
        row.icon_shadow.sprite = icon;
        row.icon_shadow.color = new Color(0f, 0f, 0f, 0.7f);

        // Unity's object truth test catches a null sprite, and both images are then made fully
        // transparent instead of showing blank white squares.
        if (!icon) {
            row.icon.color = new Color(0f, 0f, 0f, 0f);
            row.icon_shadow.color = new Color(0f, 0f, 0f, 0f);
        }

        return row;
    }

    public int CompareTo (HighScoreRow other) {
        //in case of a tie 
        if (score == other.score) {
            if (this.type == Type.Player) {
                return (score + 1).CompareTo(other.score);
            }
            if (other.type == Type.Player) {
                return score.CompareTo(other.score + 1);
            }
            if (this.type == Type.Friend && other.type == Type.CPU) {
                return (score+1).CompareTo(other.score);
            }
            if (this.type == Type.CPU && other.type == Type.Friend) {
                return score.CompareTo(other.score + 1);
            }
        } 

        return score.CompareTo (other.score);
    }
}
