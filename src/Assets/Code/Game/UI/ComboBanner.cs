/*
 * Runs the combo banner overlay: a sliding banner with a combo name, a timer bar, a news logo that
 * grows and shrinks, a new-combo icon, and a separate animated rating popup. Awake builds every
 * child once, and creation order sets the draw order, so later images draw over earlier ones.
 * Callers then switch parts on and off through SetActive, SetCombo and SetRating. Most animation
 * comes from Motion components attached in Awake; the public methods only reset start positions,
 * colors, delays and counts, and leave those components to animate from there. Update keeps the
 * banner text within a fixed width each frame.
 */
using UnityEngine;
using UnityEngine.UI;

class ComboBanner : MonoBehaviour {
    /// <summary>
    /// Indexed either by combo.type or by Data.world_idx in SetCombo, so both must stay in 0..8 for
    /// these nine entries.
    /// </summary>
    private static Color[] combo_colors = {
        Do.GetColor("ff501add"), Do.GetColor("00c405dd"), Do.GetColor("675fffdd"), Do.GetColor("ff52ccdd"),
        Do.GetColor("bc5d43dd"), Do.GetColor("ff374add"), Do.GetColor("ffffffdd"), Do.GetColor("5bacffdd"),
        Do.GetColor("618900dd")
    };

    private const float banner_y = 92f;
    /// <summary>
    /// Width the banner text may take before Update squeezes it horizontally; also the box width
    /// given to the rating text.
    /// </summary>
    private const float banner_text_width = 1000f;

    private Image news_logo_back;
    private Image news_logo;
    private Image banner_bg;
    private Text banner_text_bg;
    private Text banner_text;
    public UIMoveTimer timer;
    public Crawler crawler = null;
    public GameScore game_score;
    private Image rating_bg;
    private Image rating_highlight;
    private Image rating_flash;
    private Text rating_text;
    private Text rating_text_highlight;
    private Image new_icon;

    void Awake() {
        transform.localScale = new Vector3(Do.ScaleProportion(1f), 1f, 1f);

        // The rating popup is built first, so the logo, crawler and banner created later draw on
        // top of it.
        rating_bg = Do.CreateImage(transform, LoadSprites.Load(LoadSprites.UIMODE, "combo rating bg"), 1100f, 400f);
        rating_bg.color = Do.GetColor("ffffff");
        rating_bg.GetComponent<RectTransform>().pivot = new Vector2(1f, 0f);
        rating_bg.transform.localPosition = new Vector3(460f, 90f);
        MotionScaleOverTime.AddTo(rating_bg.gameObject, Vector3.zero, 1f, 0, 0f);
        rating_bg.GetComponent<MotionScaleOverTime>().add = new Vector3(-0.003f, -0.003f);
        MotionActive.AddTo(rating_bg.gameObject, 0);
        MotionColorTarget.AddTo(rating_bg.gameObject, new Color(1f, 1f, 1f, 0f), 0.2f, 1f);

        // Child of rating_bg, so it moves and scales with it; the pivot matches the parent's
        // bottom-right pivot, so they stay aligned at a zero local position.
        rating_highlight = Do.CreateImage(rating_bg.transform, LoadSprites.Load(LoadSprites.UIMODE, "combo rating bg"), 1100f, 400f);
        rating_highlight.GetComponent<RectTransform>().pivot = new Vector2(1f, 0f);
        rating_highlight.transform.localPosition = Vector3.zero;
        MotionScaleTarget.AddTo(rating_highlight.gameObject, new Vector3(0.95f, 0.9f), 0.1f, 1f, true);
        MotionColorTarget.AddTo(rating_highlight.gameObject, new Color(1f, 1f, 1f, 0f), 0.1f, 1f);

        rating_text_highlight = UITextBox.NewText(transform, string.Empty, banner_text_width, 300f, 90, "Av-Black", color: Color.white, fit_height: UnityEngine.UI.ContentSizeFitter.FitMode.PreferredSize);
        MotionColorTarget.AddTo(rating_text_highlight.gameObject, new Color(1f, 1f, 1f, 0f), 0.4f, 1f);
        MotionPosTarget.AddTo(rating_text_highlight.gameObject, new Vector3(-110f, 170f), 0.4f).proportional = false;

        rating_text = UITextBox.NewText(transform, string.Empty, banner_text_width, 300f, 90, "Av-Black", color: Do.GetColor("030049"), fit_height: UnityEngine.UI.ContentSizeFitter.FitMode.PreferredSize);
        MotionPosTarget.AddTo(rating_text.gameObject, new Vector3(-100f, 170f), 0.4f).proportional = false;
        rating_text.GetComponent<MotionPosTarget>().drift = 50f;
        MotionPosShake.AddTo(rating_text.gameObject, 0f, 0f, 0.9f, 0);
        MotionColorTarget.AddTo(rating_text.gameObject, Do.GetColor("03004900"), 0.3f, 1f);

        rating_flash = Do.CreateImage(transform, LoadSprites.Load(LoadSprites.UIALL, "circle"), 1472f, 900f);
        MotionColorTarget.AddTo(rating_flash.gameObject, new Color(1f, 1f, 1f, 0f), 0.2f, 1f);

        news_logo_back = Do.CreateImage(transform, LoadSprites.Load(LoadSprites.UIMODE, "news logo back"), 360f, 300f);
        news_logo_back.GetComponent<RectTransform>().pivot = new Vector2(1f, 0f);
        news_logo_back.transform.localPosition = new Vector3(736f, 0f);
        MotionScaleTarget.AddTo(news_logo_back.gameObject, Vector3.one, 0.3f, 1f, true);

        // Created between the logo back and the logo, so the crawl strip draws over the back but
        // under the logo.
        crawler = Do.CreateImage(transform, LoadSprites.Load(LoadSprites.UIMODE, "crawl"), 1472f, 113).gameObject.AddComponent<Crawler>();
        crawler.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0f);

        news_logo = Do.CreateImage(transform, LoadSprites.Load(LoadSprites.UIMODE, "news logo"), 320f, 280f);
        news_logo.GetComponent<RectTransform>().pivot = new Vector2(1f, 0f);
        news_logo.transform.localPosition = new Vector3(736f, 0f);
        MotionScaleTarget.AddTo(news_logo.gameObject, Vector3.one, 0.3f, 1f, true);

        banner_bg = Do.CreateImage(transform, LoadSprites.Load(LoadSprites.UIMODE, "combo banner"), 1300f, 260f);
        banner_bg.GetComponent<RectTransform>().pivot = new Vector2(0f, 0f);
        // Starts at x = -1472, off to the left, while its MotionPosTarget aims at x = -810;
        // SetBannerActive puts it back here each time, so the banner slides in again on every
        // show.
        banner_bg.transform.localPosition = new Vector3(-1472f, banner_y);
        MotionPosTarget.AddTo(banner_bg.gameObject, new Vector3(-810f, banner_y), 0.5f).proportional = false;
        banner_bg.gameObject.SetActive(false);

        banner_text_bg = UITextBox.NewText(banner_bg.transform, string.Empty, banner_text_width, 250f, 120, "Av-BlackO", FontStyle.Bold, TextAnchor.MiddleCenter, Do.GetColor("675fff"), fit_height: UnityEngine.UI.ContentSizeFitter.FitMode.PreferredSize);
        MotionPosTarget.AddTo(banner_text_bg.gameObject, new Vector3(660f, 130f), 0.2f).proportional = false;

        banner_text = UITextBox.NewText(banner_bg.transform, string.Empty, banner_text_width, 250f, 120, "Av-BlackO", FontStyle.Bold, TextAnchor.MiddleCenter, Do.GetColor("000829"), fit_height: UnityEngine.UI.ContentSizeFitter.FitMode.PreferredSize);

        // The timer, banner texts and new icon are children of banner_bg, so they slide with the
        // banner and hide with it.
        timer = Do.CreateImage(banner_bg.transform, Do.GetColor("000829"), 1100f, 70f).gameObject.AddComponent<UIMoveTimer>();
        timer.GetComponent<RectTransform>().pivot = new Vector2(0f, 0f);
        timer.transform.localPosition = new Vector3(60f, 250f);
        timer.gameObject.SetActive(false);

        // Parented to the news logo, so it scales with whatever SetLogoActive sets.
        game_score = GameScore.New(news_logo.transform);
        game_score.transform.localPosition = new Vector3(-160f, 295f);
        game_score.gameObject.SetActive(false);

        new_icon = NewIcon.New(banner_bg.transform, 1100f, 230f, 0.8f);
        new_icon.gameObject.SetActive(false);
    }

    void Update() {
        // Squeezes only the x axis once the fitted text is wider than banner_text_width, e.g.
        // width 1250 gives 1000 / 1250 = 0.8; narrower text goes back to scale one, and both are
        // passed through Do.ScaleOppositeProportion.
        if (banner_text.GetComponent<RectTransform>().sizeDelta.x > banner_text_width) {
            banner_text.transform.localScale = Do.ScaleOppositeProportion(new Vector3(banner_text_width / banner_text.GetComponent<RectTransform>().sizeDelta.x, 1f, 1f));
        }
        else { banner_text.transform.localScale = Do.ScaleOppositeProportion(Vector3.one); }
        // The text behind copies the front text's scale, so the two stay matched in size.
        banner_text_bg.transform.localScale = banner_text.transform.localScale;
    }

    public void SetBannerActive(bool active) {
        banner_bg.gameObject.SetActive(active);
        // The position is reset even when hiding, so the next show always starts the slide from
        // off screen.
        banner_bg.transform.localPosition = new Vector3(-1472f, banner_y);
        // Puts the back text at x = 645, 15 units off its Awake target of x = 660, so each show
        // starts it from there again.
        banner_text_bg.transform.localPosition = new Vector3(645f, 130f);
    }

    public void SetTimerActive(bool active) {
        timer.gameObject.SetActive(active);
    }

    public void SetLogoActive(bool active) {
        // When inactive the logo shrinks to 0.7 and stays visible rather than being hidden.
        if (active) { news_logo.GetComponent<MotionScaleTarget>().target = Vector3.one; }
        else { news_logo.GetComponent<MotionScaleTarget>().target = new Vector3(0.7f, 0.7f); }
        // The back image copies the logo's target, so both scale together.
        news_logo_back.GetComponent<MotionScaleTarget>().target = news_logo.GetComponent<MotionScaleTarget>().target;
    }

    public void SetActive(bool banner_active, bool timer_active, bool logo_active) {
        SetBannerActive(banner_active);
        SetTimerActive(timer_active);
        SetLogoActive(logo_active);
    }

    public void SetCombo(Combo combo, bool timed) {
        SetBannerActive(true);
        SetLogoActive(true);
        SetTimerActive(timed);
        // set text/color
        string text;
        // A custom combo takes its text and color from the current world index instead of the
        // combo type.
        if (combo.type == Combo.CUSTOM) {
            text = Data.Instance.Text.misc["action-combo-" + Data.world_idx];
            banner_text_bg.color = combo_colors[Data.world_idx];
        }
        else {
            banner_text_bg.color = combo_colors[combo.type];
            // Order of choice: a special combo wins; otherwise challenge mode in world 4 uses the
            // Enid texts; otherwise the normal texts are used. All three are upper-cased.
            if (combo.special) { text = Data.Instance.Text.GetCombo(TextData.ComboType.Special, combo.type).ToUpper(); }
            else if (Data.game_type == Game.Type.Challenge && Data.world_idx == 4) { text = Data.Instance.Text.GetCombo(TextData.ComboType.Enid, combo.type).ToUpper(); }
            else { text = Data.Instance.Text.GetCombo(TextData.ComboType.Normal, combo.type).ToUpper(); }
        }
        banner_text.text = text;
        banner_text_bg.text = text;
        // The new icon shows only on a combo's first time and is hidden otherwise.
        new_icon.gameObject.SetActive(combo.first);
    }

    /// <summary>
    /// Sets the text and shows the banner only; the text color, logo, timer and new icon keep
    /// whatever they last had.
    /// </summary>
    public void SetCombo(string combo) {
        banner_text.text = combo;
        banner_text_bg.text = combo;
        SetBannerActive(true);
    }

    public void SetRating(int? rating) {
        // Hides the banner and restarts the popup counters, scale and fade delays, so every call
        // replays the rating animation from the start.
        SetBannerActive(false);
        rating_bg.gameObject.SetActive(true);
        rating_bg.GetComponent<MotionActive>().count = 25;
        rating_bg.GetComponent<MotionScaleOverTime>().count = 30;
        rating_bg.GetComponent<MotionScaleOverTime>().motion_scale = new Vector3(0.02f, 0.02f, 0f);
        rating_highlight.transform.localScale = new Vector3(0.6f, 0.6f);
        rating_bg.transform.localScale = new Vector3(1.3f, 1.3f);
        rating_bg.GetComponent<MotionColorTarget>().delay = 15;
        rating_highlight.GetComponent<MotionColorTarget>().delay = 15;
        rating_flash.color = Color.white;
        // A null rating shows a faded, empty popup; a rating value picks the highlight color and
        // text, and rating_text_highlight is left as it was in the null case.
        if (rating != null) {
            rating_bg.color = Color.white;
            rating_highlight.color = Game.rating_colors[rating.Value];
            // Concatenating the nullable int gives its number, e.g. rating 2 reads the key
            // "rating-2".
            rating_text.text = Data.Instance.Text.misc["rating-" + rating];
            rating_text.color = Do.GetColor("030049");
            rating_text.GetComponent<MotionColorTarget>().delay = 20;
            // Starts at x = -1000, off to the left of the x = -100 target set in Awake, so the
            // text moves in.
            rating_text.transform.localPosition = new Vector3(-1000f, 170f);
            // Integer division makes lower ratings shake harder: rating 0 gives 4, 1 gives 2, 2
            // and 3 give 1, and 4 or more give 0.
            rating_text.GetComponent<MotionPosShake>().SetRange(4/(rating.Value+1));
            rating_text_highlight.text = Data.Instance.Text.misc["rating-"+rating];
            rating_text_highlight.color = Color.white;
            rating_text_highlight.GetComponent<MotionColorTarget>().delay = 20;
            rating_text_highlight.transform.localPosition = new Vector3(-1000f, 170f);
        }
        else {
            rating_bg.color = new Color(1f, 1f, 1f, 0.7f);
            rating_highlight.color = new Color(1f, 1f, 1f, 0.9f);
            rating_text.text = string.Empty;
        }
    }

    /// <summary>
    /// Builds the banner on a new GameObject; Awake runs during AddComponent, before the parent is
    /// set. Passing false keeps the local layout under the canvas.
    /// </summary>
    public static ComboBanner New(Transform canvas, Image bottom_border) {
        ComboBanner banner = new GameObject().AddComponent<ComboBanner>();
        banner.transform.SetParent(canvas, false);
        return banner;
    }
}
