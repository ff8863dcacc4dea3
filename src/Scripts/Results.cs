/*
 * Builds and runs the end-of-round results screen: a newspaper page with the round's headline,
 * story and photo, a score breakdown, viewer totals, high scores and two buttons. Awake creates
 * every UI element and its entry animations but leaves the text empty. Set must run afterwards to
 * fill the text from the shared Data state, pick the photo and wire the buttons by game type.
 * Update then keeps the heading and headline within the page width each frame, and spins the page
 * in until its scale and angle settle.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

class Results : MonoBehaviour {
    /// <summary>
    /// real_bg is the full-screen backdrop on this object itself; bg is the page that spins in and
    /// parents the newspaper content.
    /// </summary>
    Image real_bg, bg;

    Text heading, headline;
    Image photo;
    Text story;
    UITextBox score_banner;
    Text score_breakdown, score_breakdown_values;

    Image total_viewers_box;
    Text total_viewers_text;
    ViewersAmount new_viewers, total_viewers;
    HighScores high_scores;

    Image fg_fade;
    int frame;
    /// <summary>
    /// Cleared by Update once the page has finished rotating in; nothing sets it back to true.
    /// </summary>
    bool spinning = true;
    /// <summary>
    /// Both buttons are created in Awake as children of fg_fade, so they slide in with it; Set only
    /// swaps their icons and adds click listeners.
    /// </summary>
    public SkewedButton play;
    public SkewedButton return_map;

    public void Set()
    {
        // Reads Data.game_type and Data.world_idx, so these must be set before Set is called;
        // every field used below is created in Awake, so Set has to follow it.
        high_scores.Set(Data.game_type, Data.world_idx);
        
        // The newspaper list must hold at least four entries: 0 is the headline, 1 the subheading,
        // 2 the story body and 3 the text after the current date in the heading.
        List<Dialogue> newspaper = Data.story.GetNewspaper(Data.world_idx);
        heading.text = Data.Instance.Text.misc["newspaper"] + "  ...  " + System.DateTime.Now.ToShortDateString() + "  ...  " + newspaper[3].text;
        headline.text = "<size=90>" + newspaper[0].text + "</size>\n" + newspaper[1].text + "\n";
        story.text = newspaper[2].text + " <size=40>" + "<i>" + Data.Instance.Text.misc["np-cont"] + "</i></size>";

        score_banner.text.text = Data.result_score + " " + Data.Instance.Text.misc["viewers-tuned-in"];

        score_breakdown.text = Data.Instance.Text.misc["results-score"] + "\n" +
            Data.Instance.Text.misc["results-streak"] + "\n" +
            Data.Instance.Text.misc["results-ads"];

        total_viewers_text.text = Data.Instance.Text.misc["results-total"];

        new_viewers.Set(Data.result_viewers);

        total_viewers.Set(Data.viewers);

        // Values line up one per line with the labels in score_breakdown; the streak and ads lines
        // append their per-unit multiplier, from ScoreData called with 1, in smaller text.
        score_breakdown_values.text = Data.result_score + "\n" +
            Data.result_streak + "<size=40>x" + ScoreData.BestStreak(1) + "</size>\n" +
            Data.result_ads + "<size=40>x" + ScoreData.Ad(1) + "</size>";

        return_map.icon.sprite = LoadSprites.Load(LoadSprites.UIALL, "skewed box");
        // The replay icon stays for non-story games; the story branch below overwrites it with the
        // play icon.
        play.icon.sprite = LoadSprites.Load(LoadSprites.UIALL, "replay");

        if(Data.game_type == Game.Type.Story)
        {
            // low score
            photo.sprite = Do.GetSprite("UI/newspapers", (Data.world_idx - 1) * 2);

            return_map.GetComponent<Button>().onClick.AddListener(
               delegate
               {
                   // In story mode closing only hides this screen and loads no scene.
                   gameObject.SetActive(false);
               });

            play.icon.sprite = LoadSprites.Load(LoadSprites.UIALL, "play");
            // While Data.story_progress is below 5, play starts the next world; otherwise play is
            // hidden and return_map moves from x -300 to the centre of the fade bar as the only
            // button.
            if(Data.story_progress < 5)
                play.GetComponent<Button>().onClick.AddListener(
                    delegate
                    {
                        Main.StartGame(Data.game_type, Data.world_idx + 1);
                    });
            else
            {
                return_map.transform.localPosition = new Vector3(0, -50);
                play.gameObject.SetActive(false);
            }
        }
        else
        {
            // high score
            photo.sprite = Do.GetSprite("UI/newspapers", (Data.world_idx - 1) * 2 + 1);

            // Outside story mode the map button loads the Main scene.
            return_map.GetComponent<Button>().onClick.AddListener(
               () => SceneManager.LoadScene("Main"));

            play.GetComponent<Button>().onClick.AddListener(
                delegate
                {
                });
        }

        // The label and both viewer counts are placed here within total_viewers_box: new viewers
        // at the top, the total below it and the label at the bottom.
        total_viewers_text.transform.localPosition = new Vector3(0, -120);
        new_viewers.transform.localPosition = new Vector3(-120, 120);
        total_viewers.transform.localPosition = new Vector3(-120, 0);
    }

    void Awake () {
        // This object becomes its own Canvas with a GraphicRaycaster so its buttons receive
        // clicks; elements are stacked in creation order, and later siblings draw over earlier
        // ones.
        name = "Results";
        gameObject.AddComponent<Canvas>();
        gameObject.AddComponent<GraphicRaycaster>();

        real_bg = gameObject.AddComponent<Image>();
        real_bg.GetComponent<RectTransform>().sizeDelta = new Vector2(2592, 2592);
        real_bg.color = Do.GetColor("060027FF");

        // The page starts at 1% scale, and MotionScaleTarget is given 0.96; Update's spin ends
        // only once the scale passes 0.9, so the page grows while it rotates.
        bg = Do.CreateImage(transform, 1520, 2622);
        bg.color = Do.GetColor("676F81FF");
        bg.transform.localScale = new Vector3(0.01f, 0.01f);
        MotionScaleTarget.AddTo(bg.gameObject, new Vector3(0.96f, 0.96f), 0.04f, 1);

        Image pb = Do.CreateImage(bg.transform, 1492, 2602);
        pb.color = Do.GetColor("99A6A7FF");
        pb.transform.localPosition = new Vector3(-5, 5);

        Image paper = Do.CreateImage(bg.transform, LoadSprites.Load(LoadSprites.UIALL, "newspaper"), 1477, 2602);
        paper.transform.localPosition = new Vector3(-15, 15);

        heading = UITextBox.NewText(bg.transform, "", 1472, 60, 38, "Av-Light", FontStyle.Normal, TextAnchor.MiddleCenter, Do.GetColor("4F4585FD"), ContentSizeFitter.FitMode.PreferredSize);
        heading.transform.localPosition = new Vector3(0, 1260);

        headline = UITextBox.NewText(bg.transform, "", 1450, 370, 160, "Av-BlackO", FontStyle.Normal, TextAnchor.MiddleCenter, Do.GetColor("14142DFF"), ContentSizeFitter.FitMode.PreferredSize);
        // A top pivot makes the headline grow downward from y 1300 as its preferred height changes
        // with the text.
        headline.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 1);
        headline.transform.localPosition = new Vector3(0, 1300);
        headline.lineSpacing = 0.8f;
    
        photo = Do.CreateImage(bg.transform, 1300, 600);
        photo.transform.localPosition = new Vector3(0, 625);
        photo.color = Do.GetColor("E8DDFFFF");

        story = UITextBox.NewText(bg.transform, string.Empty, 1300, 400, 50, "Av", FontStyle.Normal, TextAnchor.UpperLeft, Do.GetColor("14142DFF"), null, ContentSizeFitter.FitMode.PreferredSize);
        // The story body also hangs from its top edge, just below the photo.
        story.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 1);
        story.transform.localPosition = new Vector3(0, 275);

        score_banner = UITextBox.New(bg.transform, "", 1300, 150, 100, "Av-BlackO", FontStyle.Normal, TextAnchor.MiddleCenter, Color.white, Do.GetColor("23348798"), null, null, false, new Vector2(1300, 150));
        score_banner.GetComponent<Image>().sprite = LoadSprites.Load(LoadSprites.UIMODE, "diabox");
        score_banner.transform.localPosition = new Vector3(0, -115);

        // score breakdown
        score_breakdown = UITextBox.NewText(bg.transform, string.Empty, 600, 350, 55, "Av-HeavyO", FontStyle.Normal, TextAnchor.UpperLeft, Do.GetColor("14142DFF"));
        score_breakdown.transform.localPosition = new Vector3(-380, -420);

        score_breakdown_values = UITextBox.NewText(bg.transform, string.Empty, 600, 350, 55, "Av-HeavyO", FontStyle.Normal, TextAnchor.UpperRight, Do.GetColor("14142DFF"));
        // This shares the exact rect of score_breakdown but aligns right, so each label and its
        // value sit on the same line at opposite ends.
        score_breakdown_values.transform.localPosition = new Vector3(-380, -420);

        // total viewers
        total_viewers_box = Do.CreateImage(bg.transform, LoadSprites.Load(LoadSprites.UIALL, "skewed box"), 650, 500);
        total_viewers_box.transform.localPosition = new Vector3(-360, -775);

        // new_viewers uses the plus variant and total_viewers the default; Set gives them
        // Data.result_viewers and Data.viewers.
        new_viewers = ViewersAmount.New(total_viewers_box.transform, Do.GetColor("1516FFFF"), ViewersAmount.Type.plus);
        total_viewers = ViewersAmount.New(total_viewers_box.transform, Do.GetColor("DB60FEFF"));

        total_viewers_text = UITextBox.NewText(total_viewers_box.transform, string.Empty, 640, 200, 60, "Av-HeavyO", FontStyle.Normal, TextAnchor.MiddleCenter, Do.GetColor("DB60FEFF"));

        // high scores
        high_scores = HighScores.New(bg.transform);
        high_scores.transform.localPosition = new Vector3(360, -650);
        high_scores.GetComponent<Image>().color = Do.GetColor("23348798");

        // buttons
        fg_fade = Do.CreateImage(transform, LoadSprites.Load(LoadSprites.UIALL, "vertical gradient"), 2592, 500);
        fg_fade.transform.localPosition = new Vector3(0, -1796);
        fg_fade.color = Do.GetColor("000033AB");
        // The fade bar starts below the screen and moves up to y -1070 after a delay of 40,
        // carrying both buttons with it.
        MotionPosTarget.AddTo(fg_fade.gameObject, new Vector3(0, -1070), 0.2f, true).delay = 40;

        play = new GameObject().AddComponent<SkewedButton>().Init
            (fg_fade.transform, Do.GetColor("00D82EFF"), false, LoadSprites.Load(LoadSprites.UIALL, "play"));
        play.transform.localScale = new Vector3(0.8f, 0.8f);
        play.transform.localPosition = new Vector3(300, -50);

        return_map = new GameObject().AddComponent<SkewedButton>().Init
            (fg_fade.transform, Do.GetColor("FF0064FF"), false, LoadSprites.Load(LoadSprites.UIALL, "skewed box"));
        return_map.transform.localScale = new Vector3(0.8f, 0.8f);
        return_map.transform.localPosition = new Vector3(-300, -50);

        // Fader
        Image fader = Do.CreateImage(transform, 2592, 2592);
        fader.color = Color.black;

        MotionColorTarget.AddTo(fader.gameObject, new Color(0, 0, 0, 0), 0.2f, 1);
        MotionActive.AddTo(fader.gameObject, 20);
    }

    void Update()
    {
        // fit heading to width
        heading.transform.localScale = Vector3.one;
        // Scale is reset before measuring so the check uses the unscaled text width. For example,
        // a width of 1800 gives an x scale of 1431 / 1800, about 0.795, which squeezes the heading
        // horizontally only.
        if (heading.GetComponent<RectTransform>().sizeDelta.x > 1431) 
            heading.transform.localScale = new Vector3(1431 / heading.GetComponent<RectTransform>().sizeDelta.x, 1, 1);

        // fit headline to width
        headline.transform.localScale = Vector3.one;
        // Same fit for the headline, against a 1400 limit.
        if (headline.GetComponent<RectTransform>().sizeDelta.x > 1400)
           headline.transform.localScale = new Vector3(1400 / headline.GetComponent<RectTransform>().sizeDelta.x, 1, 1);
    
        // Rotate in
        if(spinning)
        {
            // Turns the page 40 degrees clockwise every frame, so the spin speed depends on frame
            // rate.
            bg.transform.Rotate(Vector3.forward, -40);
            // The spin stops only when the page has grown past 0.9 scale and its angle reads above
            // 320. It then snaps to a fixed 2 degree clockwise tilt.
            if (bg.transform.localScale.x > 0.9f)
                if (bg.transform.localRotation.eulerAngles.z > 320)
                {
                    spinning = false;
                    bg.transform.rotation = Quaternion.identity;
                    bg.transform.Rotate(Vector3.forward, -2);
                }
        }
    }
}
