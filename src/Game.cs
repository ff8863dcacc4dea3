/*
 * Runs one play session as a state machine built in Awake. It starts in FromLoading, which builds
 * the UI and the world over several steps, then cycles through LevelSetUp, Dialogue, and Moves or
 * CopyMoves, and ends in GameOver or ToLoading. Touches reach the current state's handler through
 * GameInput; in Moves a correct swipe goes through SucceedMove, while a wrong swipe, a timeout or
 * a tap on a bomb move goes through FailMove or FailToDialogue, which update streak, health, score
 * and the arrow strip. The level, round, combo and move indices, scores and health are fields
 * shared by every state, and game_world copies them for each call into World. Pause requests are
 * queued and applied at a fixed point in the frame, and game over or continue may first show a
 * preroll ad through FreeWheelController.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System;

// General info:
//
// Abbreviations:
//  - Dia: Dialogue
//
public class Game : SceneBehaviour {

    // INIT

	private bool world_loaded = false;
	/// <summary>
	/// Holds the state.time at which world.Load first returned true, or -1 until then. FromLoading
	/// leaves 30 steps after it in Story and 10 steps after it in Challenge and Tutorial.
	/// </summary>
	private int world_load_time = -1;

	/// <summary>
	/// These index the level within the world, the round within the level, the combo within the
	/// round and the move within the combo. LevelSetUp zeroes the round and combo; FinishCombo and
	/// NextDialogue advance the level and round.
	/// </summary>
	private int level_idx = 0;
	private int round_idx = 0;
	private int combo_idx = 0;
	private int move_idx = 0;
	/// <summary>
	/// Hero health has two tiers. hero_health_idx counts down from hero_health_max (6) in
	/// HitHeroHealth, and hero_bar_idx drops by one when it reaches 0. With hero_bar_max at 1, a
	/// bar count of 0 is what the game-over checks in Fail, Dialogue__Init and NextDialogue look
	/// for.
	/// </summary>
	private int hero_bar_idx = 0;
	private int hero_health_idx = 0;
	/// <summary>
	/// LevelSetUp sets this to the level's round count. It drops by one when a round's closing
	/// dialogue starts after a success, and World reads it as opponent_hearts_idx.
	/// </summary>
	private int opponent_bar_idx = 0;
	/// <summary>
	/// Seconds spent on the current combo, added from Time.deltaTime only while unpaused, in a
	/// timed round and outside the post-combo pose. InitCombo and InitCopyCombo set it back to 0.
	/// </summary>
	private float combo_time = 0f;
	/// <summary>
	/// Set once a timed combo runs out, so Moves__Input ignores further touches until Moves__Init
	/// clears it for the next round.
	/// </summary>
	private bool time_fail = false;
	/// <summary>
	/// -1 means no bomb is pending. 0 is set when a bomb arrow becomes current, and Moves__Update
	/// adds one per unpaused step; reaching bomb_time_max counts as surviving the bomb and calls
	/// SucceedMove.
	/// </summary>
	private int bomb_time = -1;

	/// <summary>
	/// Outcome of the latest move. Dialogue__Init, NextDialogue and CopyMoves__Init branch on it,
	/// and World receives it through game_world.
	/// </summary>
	private bool move_success = true;
	private FailType fail_type = FailType.move;
	/// <summary>
	/// Pre-seeded with every FailType so Dialogue__Init can index it without a missing key. The
	/// tally decides between world-specific fail lines, the generic two-line fail and the generic
	/// one-line fail.
	/// </summary>
	private Dictionary<FailType, int> fail_counts = new Dictionary<FailType, int>() {
		{FailType.move, 0},
		{FailType.bomb, 0},
		{FailType.timepose, 0},
		{FailType.timeaction, 0}
	};
	/// <summary>
	/// Result of the current arrow's NextMove in SucceedMove. When false, the success leaves
	/// move_idx on the same move and no arrow rotation happens.
	/// </summary>
	private bool move_change = false;

    /// <summary>
    /// Gives 70 in a tutorial round and 14 otherwise, including before any round is loaded.
    /// ComboTimeTotal and MinTime add it per bomb move before dividing by 30, so outside tutorials
    /// a bomb adds 14/30 ≈ 0.47 to both.
    /// </summary>
    public int bomb_time_max {
        get {
            if (round != null) {
                if (round.tutorial)
                    return 70;
            }
            return 14;
        }
    }

	/// <summary>
	/// Timers and input in every state check paused. paused_this_combo records any pause taken
	/// during Moves or CopyMoves and triggers a viewer penalty when that combo ends with a rating
	/// below 2.
	/// </summary>
	private bool paused = false;
	private bool paused_this_combo;

	/// <summary>
	/// round is the current Round from Data.Instance.Level. combo is the entry of round.combos
	/// chosen by combo_idx in InitCombo or InitCopyCombo.
	/// </summary>
	private Round round;
	private Combo combo;

	/// <summary>
	/// score holds viewers banked from finished levels, and level_score holds those earned in the
	/// current level. The display shows their sum, and they are merged in LevelSetUp, in GameOver
	/// for Challenge and in ToLoading for Story.
	/// </summary>
	private int score = 0;
	private int level_score = 0;
	/// <summary>
	/// streak counts consecutive rated combos; Fail and ActualPauseToggle during a combo reset it.
	/// best_streak keeps the highest value for the results screen.
	/// </summary>
	private int streak = 0;
	private int best_streak = 0;
	private int ads_watched = 0;
	/// <summary>
	/// Starts at -1 so the first InitCombo raises it to 0. It is passed to every Level.GetRound
	/// lookup.
	/// </summary>
	private int total_combos = -1;
	/// <summary>
	/// exciting_chain counts consecutive combos rated 0 and picks which crowd chant plays.
	/// very_or_exciting remembers whether the previous rated combo scored 0 or 1.
	/// </summary>
	private int exciting_chain = 0;
	private bool very_or_exciting = false;

	/// <summary>
	/// Speaker ids that have already had their first-line voice clip in the current dialogue.
	/// Dialogue__Init clears it.
	/// </summary>
	private List<string> characters_spoken = new List<string>();

	/// <summary>
	/// current_dialogue holds the active dialogue's lines. dia_idx is the next line to show, and
	/// cur_dia_box is the index of the box last filled.
	/// </summary>
	private List<Dialogue> current_dialogue = new List<Dialogue>();
	private int dia_idx = 0;
	private int cur_dia_box = 0;
	/// <summary>
	/// fresh is set in LevelSetUp when transition_chars is null, which happens after Continue, and
	/// it forces characters to be built from scratch. mid_world_start marks a resumed Story level
	/// and is cleared in LevelSetUp__Exit.
	/// </summary>
	private bool fresh = false;
	private bool mid_world_start = false;

	/// <summary>
	/// Steps left in the pose after a combo ends, or -1 when no pose is running. SucceedMove and
	/// CopyMove set it from world.ComboPoseTime; when the countdown hits 0, the next combo or round
	/// step runs.
	/// </summary>
	private int combo_pose_timer = -1;
	private float combo_start_time = 0;

	private bool watch_ad = false;
	private float last_ad_watched_time = -180;
	/// <summary>
	/// Set by the Challenge results play button, so EndAd restarts the game instead of reopening
	/// the results.
	/// </summary>
	private bool waited_too_long_ad = false;

	/// <summary>
	/// Steps before a round's first combo starts. Moves__Init sets it to 20, and InitCombo runs
	/// when it reaches 0. It keeps counting below 0, and the negative value is what enables input
	/// and the timeout checks.
	/// </summary>
	private int round_intro_timer = -1;
	/// <summary>
	/// A pending pause or unpause from PauseToggle. Update applies a pause and LateUpdate applies
	/// an unpause.
	/// </summary>
	private bool pause_toggle = false;

    /// <summary>
    /// Holds the state.time of the last wrong swipe; Moves__Input ignores wrong swipes until 12
    /// steps have passed. Moves__Init sets it to -10, so at the start of a round it blocks only the
    /// first two steps.
    /// </summary>
    private int failFrame;

	public enum FailType {
		move,
		bomb,
		timepose,
		timeaction
	};

	private GameObject loading_canvas;
	/// <summary>
	/// Five arrows reused in rotation. Current is the arrow to hit, and Offset(i) addresses slots
	/// relative to it, so Offset(2) receives move move_idx + 2 and negative offsets reach arrows
	/// already passed.
	/// </summary>
	private RollingArray<UIMoveArrow> move_arrows;
    /// <summary>
    /// A large arrow shown near the centre after each hit, tinted pale, or after each wrong swipe,
    /// tinted red. It fades out through its MotionColorTarget.
    /// </summary>
    private UIMoveArrow reaction_arrow;
	private NoTapIcon no_tap_icon;
	private ComboBanner combo_banner;
	private HealthBar hero_health;
	private HealthBar opponent_health;
	private Image top_border;
	private Image bottom_border;
	private TVStaticVCR bottom_static;
	private UITextBox top_update;
    private Image pause_button;
    private UITextBox mini_dialogue;
    private PauseMenu pause_menu;
	private Image black_overlay;
	private GameOver game_over;
	private Results results;

    /// <summary>
    /// FromLoading creates num_dia_boxes (3) of these, and NextDialogue fills them in turn.
    /// </summary>
    private List<DiaBox> dialogue_boxes = new List<DiaBox>();
	private Image round_label;
    private Text round_label_text;
    /// <summary>
    /// Faces that carry a combo's earned viewers to the score. FromLoading creates
    /// ScoreData.score_mults[0] of them, and SucceedMove activates as many as the rating earns.
    /// </summary>
    private List<ReactionFace> reaction_faces;

	public enum Type {
		Story,
		Challenge,
		Tutorial
	};

    private const int V_TOTAL = 0;
    private const int V_STREAK = 1;
    private const int V_PAUSE = 2;

    private SpriteRenderer bg_sprite;
	private World world;
	private SpriteChar[] heroes;
	private SpriteChar[] opponents;
	private TransitionChars transition_chars = new TransitionChars();
	/// <summary>
	/// Maps each story Character to its sprite on stage. SetCharacters keeps it in sync, and
	/// NextDialogue looks up pose, pan, jump and speaker targets in it.
	/// </summary>
	private Dictionary<Character, SpriteChar> stage_characters = new Dictionary<Character, SpriteChar>();

    private SpriteRenderer game_over_overlay;
	private Hit hit_effect;

	private SpriteRenderer excite_flash;
	private SpriteRenderer excite_bg;
	RollingList<SpriteRenderer> excite_lines;
	private CameraMotion camera_motion;
	private Sounds sounds;

	/// <summary>
	/// Current gameplay state. Each value of S has init, update, exit and touch handlers,
	/// registered in Awake.
	/// </summary>
	public State<S> game_state;
	public enum S
	{
        FromLoading,
		LevelSetUp,
		Moves,
		CopyMoves,
		Dialogue,
		GameOver,
		ToLoading
	}

    /// <summary>
    /// Builds the state table, and the machine starts in FromLoading. The ad-finished and ad-played
    /// listeners added here are removed in OnDestroy, so any change to one list needs the same
    /// change to the other.
    /// </summary>
    void Awake() { // AWAKE

        camera_motion = camera.GetComponent<CameraMotion>();
        sounds = GameObject.Find("Sounds").GetComponent<Sounds>();
		loading_canvas = GameObject.Find("Loading Canvas");

        camera_motion.SetTargetMod(Vector3.zero);

        // Clears any task left for the main scene. ToLoading sets a new one, ShowResults or
        // StartWorld1, before leaving.
        Data.todo = Data.Todo.None;

        FreeWheelController.instance.showEnded.AddListener(EndAd);
        FreeWheelController.instance.showPlayedFine.AddListener(AdBonus);

		this.game_state = new State<S>(
            S.FromLoading, new Dictionary<S, State<S>.StateFunctions>() {
			{S.FromLoading, new State<S>.StateFunctions() {
				init = FromLoading__Init,
				update = FromLoading__Update,
				exit = FromLoading__Exit,
                touch_input = FromLoading__Input
			}},
            {S.Moves, new State<S>.StateFunctions() {
                init = Moves__Init,
                update = Moves__Update,
                exit = Moves__Exit,
                touch_input = Moves__Input
            }},
            {S.CopyMoves, new State<S>.StateFunctions() {
                init = CopyMoves__Init,
                update = CopyMoves__Update,
                exit = CopyMoves__Exit,
                touch_input = CopyMoves__Input
            }},

            {S.Dialogue, new State<S>.StateFunctions() {
                init = Dialogue__Init,
                update = Dialogue__Update,
                exit = Dialogue__Exit,
                touch_input = Dialogue__Input
            }},
            {S.LevelSetUp, new State<S>.StateFunctions() {
                init = LevelSetUp__Init,
                update = LevelSetUp__Update,
                exit = LevelSetUp__Exit,
                touch_input = LevelSetUp__Input
            }},

            {S.GameOver, new State<S>.StateFunctions() {
                init = GameOver__Init,
                update = GameOver__Update,
                exit = GameOver__Exit,
                touch_input = GameOver__Input
            }},
            {S.ToLoading, new State<S>.StateFunctions() {
                init = ToLoading__Init,
                update = ToLoading__Update,
                exit = ToLoading__Exit,
                touch_input = ToLoading__Input
            }}
        }
        );

    }

	/// <summary>
	/// Runs the current state, then World's per-frame logic with a fresh game_world snapshot. A
	/// queued pause is applied after both, while a queued unpause waits for LateUpdate, so paused
	/// stays true for the whole of this frame's Update.
	/// </summary>
	void Update () {
		game_state.Update();

        if (world != null)
            world.StateUpdate(game_world);

        if (pause_toggle && !paused)
            ActualPauseToggle(game_state);

        // Back key during play: a hidden pause menu queues a pause; an open menu without its
        // confirm panel goes back to the map; with the confirm panel open, its MotionActive count
        // is set to 2. On the game over screen the key leaves for the Main scene.
        if (Input.GetKeyDown(KeyCode.Escape)) {
            if (game_state.value != S.ToLoading &&
                game_state.value != S.FromLoading &&
                game_state.value != S.GameOver) {

                if (!pause_menu.gameObject.activeInHierarchy) {
                    PauseToggle(game_state);
                } else if (!pause_menu.are_you_sure.gameObject.activeInHierarchy) {
                    pause_menu.ReturnMap();
                } else {
                    pause_menu.are_you_sure.GetComponent<MotionActive>().count = 2;
                }

            } else if (game_state.value == S.GameOver) {
                // While an ad is playing, the back key does nothing on the game over screen.
                if (!Data.adIsBeingWatched) {
                    Destroy(GameObject.Find("TV Canvas"));
                    SceneManager.LoadScene ("Main");
                }
            }
        }

        // Low battery keeps queuing a pause during play on every frame until the pause menu is
        // visible.
        if (BatteryData.Instance.GetLowBattery()) {
            if (game_state.value != S.ToLoading &&
                game_state.value != S.FromLoading &&
                game_state.value != S.GameOver &&
                !pause_menu.gameObject.activeInHierarchy) 
            {
                PauseToggle(game_state);
            }
        }

	}

    /// <summary>
    /// The unpause half of the queued toggle. It runs after every Update, so the frame's state
    /// logic has already been skipped as paused.
    /// </summary>
    void LateUpdate() {
        if (pause_toggle && paused)
            ActualPauseToggle(game_state);
    }

    void OnDestroy() {
		FreeWheelController.instance.showEnded.RemoveListener(EndAd);
		FreeWheelController.instance.showPlayedFine.RemoveListener(AdBonus);
    }

    /// <summary>
    /// Forwards every touch to the current state's touch_input handler.
    /// </summary>
    public override void GameInput(TouchInput.TouchType type, float x, float y) {
        game_state.TouchInput(type, x, y);
    }

    // State: FromLoading

    public bool FromLoading__Init(State<S> state) {
        // Through InitReturn this is false until state.time reaches 1, and after that it also
        // depends on world.StateInit once the world exists.
        return InitReturn(true);
    }

    /// <summary>
    /// Builds the scene in stages keyed to state.time: 5 for the main UI, 10 for the pause, health,
    /// overlay and character set-up, and 15 to create the world. From 17 it polls world.Load until
    /// it succeeds, then waits before handing over to LevelSetUp.
    /// </summary>
    public void FromLoading__Update(State<S> state) {

        // The first stage creates the borders, top ticker, dialogue boxes, combo banner, reaction
        // faces, round label, arrow strip, reaction arrow, no-tap icon and game over panel. Each
        // starts off-screen or inactive.
        if (state.time == 5)
        {
            this.camera_motion.SetZoom("wide", false);

            this.top_border = Do.CreateImage(ui_canvas.transform, LoadSprites.Load(LoadSprites.UIMODE, "top bg"), 2592, 290);
            Do.SetPosition(this.top_border, new Vector3(0, 1696));
            this.top_border.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 1f);
            MotionPosTarget.AddTo(this.top_border.gameObject, Do.GetPosition(this.top_border), 0.3f, true);

            // The bottom border pivots at its bottom edge. Its MotionScaleTarget y is later set to
            // 0.2 during moves and to 1 during dialogue.
            this.bottom_border = Do.CreateImage(ui_canvas.transform, LoadSprites.Load(LoadSprites.UIALL, "skewed box"), 1572, Game.bottom_border_y);
            this.bottom_border.color = Do.GetColor("030020FF");
            this.bottom_border.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0f);
            MotionColorTarget.AddTo(this.bottom_border.gameObject, this.bottom_border.color, 0.05f, 1f);
            Do.SetPosition(this.bottom_border, new Vector3(0, -1296));
            MotionScaleTarget.AddTo(this.bottom_border.gameObject, new Vector3(Do.ScaleProportion(1f), 1f, 1f), 0.25f, 1f, true);

            this.bottom_static = new GameObject().AddComponent<TVStaticVCR>();
            this.bottom_static.transform.SetParent(this.bottom_border.transform, false);

            this.top_update = UITextBox.New(ui_canvas.transform, string.Empty, 1272, 500, 80, "Av-HeavyO", FontStyle.Italic, TextAnchor.UpperLeft, Color.black, Do.GetColor("FFCB5BFF"), null, ContentSizeFitter.FitMode.PreferredSize, true, new Vector2(50, 50));
            MotionColorCycle.AddTo(this.top_update.gameObject, Do.GetColor("FFF077FF"), Do.GetColor("FFCB5BFF"), 0.02f);
            this.top_update.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 1f);
            Do.SetPosition(this.top_update, 0, 2592);
            MotionPosTarget.AddTo(this.top_update.gameObject, new Vector3(0, 2592), 0.1f, true);
			this.top_update.transform.localScale = Do.ScaleProportion(this.top_update.transform.localScale);

            // Dialogue boxes
            for (int i = 0; i < num_dia_boxes; i++)
            {
                // Each box starts at y -2592 with its tween target on the same spot, so it stays
                // put until its target is changed. Dialogue__Exit sends every box back here.
                DiaBox box = new GameObject().AddComponent<DiaBox>();
                box.Setup(ui_canvas.transform);
                dialogue_boxes.Add(box);

                Do.SetPosition(box, 0, -2592);
                box.GetComponent<MotionPosTarget>().target = Do.GetPosition(dialogue_boxes[i]);
            }

            combo_banner = ComboBanner.New(ui_canvas.transform, bottom_border);
            Do.SetPosition(combo_banner, 0, -1296);
			// The viewers display starts at score + level_score. For a resumed Story run, both are
			// still the initial zeros here because the resume values are read at stage 10.
			combo_banner.game_score.SetViewers(score + level_score);

            this.reaction_faces = new List<ReactionFace>();
            // One face per entry of ScoreData.score_mults[0]. Each face idles at (-1472,
            // reaction_y) and gets the next smaller follow value from the speeds table.
            for (int i = 0; i < ScoreData.score_mults[0]; i++) {

                this.reaction_faces.Add(new GameObject().AddComponent<ReactionFace>());
                this.reaction_faces[i].transform.SetParent(ui_canvas.transform);
                this.reaction_faces[i].name = "Reaction Face " + i;

                float[] speeds = {0.4f, 0.3f, 0.25f, 0.22f, 0.2f, 0.18f};
                MotionPosTarget.AddTo(this.reaction_faces[i].gameObject, new Vector3(-1472, reaction_y), speeds[i], true);
                MotionScaleTarget.AddTo(this.reaction_faces[i].gameObject, Vector3.one, 0.2f, 1f);
                // The first callback reports whether the face is within 20 units of viewers_pos,
                // adding one viewer and playing a sound when it is. The second puts the face back
                // at (1472, reaction_y). FinishCombo points active faces at viewers_pos, which is
                // how a combo's viewers are counted one by one.
                MotionActive.AddTo(this.reaction_faces[i].gameObject,
                    (MotionActive m) => {
                        if (Do.Near(viewers_pos, Do.GetPosition(m), 20)) {
                            combo_banner.game_score.AddViewer();
                            sounds.PlaySFX("Viewer", 0.3f, 0);
                        }
                        return Do.Near(viewers_pos, Do.GetPosition(m), 20);
                    },
                    (MotionActive m) => {
                        Do.SetPosition(m, 1472, reaction_y);
                    }
                    );
                this.reaction_faces[i].gameObject.SetActive(false);
            }

			// The round label waits at y 2592 with its target at 1696. Moves__Init moves the
			// target to 650 for the intro, and InitCombo sends it back.
			this.round_label = Do.CreateImage(ui_canvas.transform, LoadSprites.Load(LoadSprites.UIALL, "button2 bg"), 1000, 250);
            this.round_label.color = Do.GetColor("170050");
            this.round_label.transform.localPosition = new Vector3(0, 2592);
			MotionPosTarget.AddTo(this.round_label.gameObject, new Vector3(0, 1696), 0.3f, true);
            this.round_label_text = UITextBox.NewText(this.round_label.transform, Data.Instance.Text.misc["round"], 1000, 400, 180, "Av-Black", FontStyle.Italic, TextAnchor.MiddleCenter, Do.GetColor("ffffff"));
			MotionLensFlare.AddTo(this.round_label.gameObject, new Vector3(-500, 125), new Vector3(500, 125), 1000, Do.GetColor("60edff"));

            // Arrow i starts at x 1472 + 500·i (1472, 1972 … 3472) with its target on the same
            // spot, so all five rest off-screen to the right until InitCombo lays them out.
            this.move_arrows = new RollingArray<UIMoveArrow>(5);
            for (int i = 0; i < move_arrows.Count; i++) {
                this.move_arrows.list[i] = UIMoveArrow.New(ui_canvas.transform);
                Do.SetPosition(this.move_arrows.list[i], 1472 + (i * 500), arrow_y);
                this.move_arrows.list[i].motion_pos_target.target = Do.GetPosition(this.move_arrows.list[i]);
            }
            this.move_arrows.Current.MakeBig();

            // The reaction arrow starts fully transparent red with its back hidden. FailMove and
            // SucceedMove set its colour, scale and position for each flash.
            reaction_arrow = UIMoveArrow.New(ui_canvas.transform);
            reaction_arrow.transform.localScale = new Vector3(reaction_arrow_scale, reaction_arrow_scale, 1f);
            reaction_arrow.front.color = new Color(1f, 0f, 0f, 0f);
            reaction_arrow.back.enabled = false;
            MotionColorTarget.AddTo(reaction_arrow.front.gameObject, new Color(1f, 0f, 0f, 0f), 0.1f, 1f);
            MotionScaleOverTime.AddTo(reaction_arrow.gameObject, (new Vector3(0.08f, 0.08f, 0)), 1f, 20);
            Do.SetPosition(reaction_arrow, 0, arrow_y + 60);
            MotionPosTarget.AddTo(reaction_arrow.gameObject, new Vector3(-500, arrow_y + 60), 0.1f, true);

            no_tap_icon = new GameObject().AddComponent<NoTapIcon>();
            no_tap_icon.transform.SetParent(ui_canvas.transform, false);

            // Return to map leaves for the Main scene. Play calls Continue, which restarts the
            // level.
            game_over = new GameObject().AddComponent<GameOver>();
            game_over.transform.SetParent(ui_canvas.transform, false);
            game_over.return_map.GetComponent<Button>().onClick.AddListener(() => {
                Destroy(GameObject.Find("TV Canvas"));
                SceneManager.LoadScene("Main");
            });
            game_over.play.GetComponent<Button>().onClick.AddListener(() => {
                Continue(this.game_state);
            });
            game_over.gameObject.SetActive(false);

        }
        // The second stage builds the pause menu, health bars, pause button, mini dialogue, game
        // over overlay, results panel, characters, hit effect, black overlay, excite background
        // and music list.
        if (state.time == 10)
        {

            pause_menu = new GameObject().AddComponent<PauseMenu>();
            pause_menu.transform.SetParent(ui_canvas.transform, false);
            pause_menu.Setup(sounds, false);
            pause_menu.gameObject.SetActive(false);
            // The pause menu's play button and the pause button both queue a toggle through
            // PauseToggle rather than changing paused directly.
            pause_menu.play.GetComponent<Button>().onClick.AddListener(() => {
                PauseToggle(state);
            });

            hero_health = HealthBar.New(ui_canvas.transform);
            Do.SetPosition(hero_health, -736, 1596);
            hero_health.GetComponent<MotionPosTarget>().target = Do.GetPosition(hero_health);
            hero_health.transform.localScale = Vector3.Scale(new Vector3(0.67f, 0.67f, 1), Do.ScaleProportion(hero_health.transform.localScale));
			hero_health.gameObject.SetActive(false);

            // The opponent bar mirrors the hero bar with a negative x scale. Its name text is
            // flipped back and right-aligned so it still reads normally, and its tween follows a
            // little more slowly.
            opponent_health = HealthBar.New(ui_canvas.transform);
            Do.SetPosition(opponent_health, 736, 1596);
            opponent_health.GetComponent<MotionPosTarget>().target = Do.GetPosition(opponent_health);
            opponent_health.GetComponent<MotionPosTarget>().speed -= 0.03f;
			opponent_health.transform.localScale = Vector3.Scale(new Vector3(-0.67f, 0.67f, 1), Do.ScaleProportion(opponent_health.transform.localScale));
			opponent_health.name_text.transform.localScale = Vector3.Scale(opponent_health.name_text.transform.localScale, new Vector3(-1, 1, 1));
			opponent_health.name_text.alignment = TextAnchor.UpperRight;
			opponent_health.gameObject.SetActive(false);

            pause_button = Do.CreateImage(this.ui_canvas.transform, new Color(1, 1, 1, 0), 1000, 300);
            Image pause = Do.CreateImage(pause_button.transform, LoadSprites.Load(LoadSprites.UIMODE, "pause"), 150, 140);
            pause_button.transform.localScale = Do.ScaleProportion(pause_button.transform.localScale);
            Do.SetPosition(pause_button, 0, 1596);
            MotionPosTarget.AddTo(pause_button.gameObject, Do.GetPosition(pause_button), 0.2f, true);
            pause_button.gameObject.AddComponent<Button>().onClick.AddListener(() => {
                PauseToggle(state);
            });
            pause_button.gameObject.SetActive(false);

            mini_dialogue = (UnityEngine.Object.Instantiate(Resources.Load("Prefabs/UIMiniDialogue") as GameObject)).GetComponent<UITextBox>();
			mini_dialogue.transform.SetParent(ui_canvas.transform, false);
            mini_dialogue.gameObject.SetActive(false);

            this.game_over_overlay = Do.CreateSpriteRenderer(LoadSprites.Load(LoadSprites.UIMODE, "GameOver"));
            this.game_over_overlay.transform.localScale = new Vector3(5f, 5f, 5f);
            this.game_over_overlay.color = Color.black;
            this.game_over_overlay.gameObject.SetActive(false);
            MotionColorTarget.AddTo(this.game_over_overlay.gameObject, new Color(0, 0, 0, 0), 0.1f, 1f);
            this.game_over_overlay.name = "Game Over Overlay";
            this.game_over_overlay.gameObject.SetActive(false);

            results = new GameObject().AddComponent<Results>();
            results.transform.SetParent(ui_canvas.transform, false);
            results.gameObject.SetActive(false);

            combo_banner.SetActive(false, false, false);

            // Resumes a saved Story run when this world is the one recorded as in progress and the
            // run is not a follow-up. Level, banked score and perfect flag come from Data, as
            // saved by LevelSetUp__Init.
            if (Data.world_idx == Data.current_world && Data.game_type == Type.Story && !Data.follow_up) {
                level_idx = Data.current_level;
                mid_world_start = true;
                score = Data.current_world_score;
                perfect = Data.current_world_perfect;
            }

            // A run that starts at level 0 begins with 4 pending viewers, which LevelSetUp banks
            // into score.
            if (level_idx == 0) {
                level_score = 4;
            }

            // The first cast is built with fresh set to true, so no previous level is consulted
            // and every character is created new and registered in stage_characters.
            transition_chars = new TransitionChars();
            SpriteChar[] heroes = SetCharacters(SpriteChar.Type.Hero, true);
            SpriteChar[] opponents = SetCharacters(SpriteChar.Type.Opponent, true);
            this.heroes = heroes;
            this.opponents = opponents;

            this.hit_effect = new GameObject().AddComponent<Hit>();
            hit_effect.gameObject.SetActive(false);

            this.black_overlay = Do.CreateImage(ui_canvas.transform, 1482, 2602);
            this.black_overlay.transform.localScale = Do.ScaleProportion(black_overlay.transform.localScale);
            this.black_overlay.color = Color.black;
			MotionColorTarget.AddTo(this.black_overlay.gameObject, Color.black, 0.2f, 1f);
            MotionActive.AddTo(this.black_overlay.gameObject);
            this.black_overlay.gameObject.SetActive(false);

			// The excite background is scaled to fill the view, then enlarged 2.3 times.
			// Moves__Init tints it white, or green for flipped rounds.
			excite_bg = Do.CreateSpriteRenderer(Resources.Load<Sprite>("Images/UI/excite bg"));
            Do.SetBGScale(excite_bg, false, false, true);
			excite_bg.transform.localScale *= 2.3f;

			excite_flash = Do.CreateSpriteRenderer(LoadSprites.Load(LoadSprites.UIALL, "circle"));
			excite_flash.transform.localScale = new Vector3(3f, 3f);
			MotionColorTarget.AddTo(excite_flash.gameObject, new Color(1, 1, 1, 0), 0.1f, 1f);

			MotionColorTarget.AddTo(excite_bg.gameObject, Color.white, 0.1f, 1f);

			excite_lines = new RollingList<SpriteRenderer>();
			// Three scrolling lines spaced 1472·2/3 ≈ 981 apart (x 0, 981, 1963). Each drifts
			// toward x -1572, and its FunctionBehaviour jumps it back to 1472 once it passes -786,
			// which keeps the loop continuous.
			for (int i = 0; i < 3; i++)
			{
				SpriteRenderer line = Do.CreateSpriteRenderer(excite_bg.transform, Resources.Load<Sprite>("Images/UI/excite line"));
				line.transform.localPosition = new Vector3(i * 1472 * 2f / 3f, 0);
				line.transform.localScale = new Vector3(1, 0.7f, 1f);
				MotionPosTarget.AddTo(line.gameObject, new Vector3(-1572, 0), 60f, false, true);

				FunctionBehaviour.AddTo(line, (GameObject g) => {
					if (Do.GetPosition(g).x <= -786) {
						Do.SetPosition(g, 1472, 0, true);
					}
				});

				excite_lines.list.Add(line);
			}

            excite_bg.gameObject.SetActive(false);

			// Replaces the song list with the game over and leaderboard tracks that EndAd starts.
			sounds.music.ResetSongs();
			sounds.music.AddSong(new Song("00 Game Over", false, false, 0));
			sounds.music.AddSong(new Song("00 Leaderboard", false, false, 0));
		}
		if (state.time == 15)
		{
			// The world is fetched at state.time 15 and handed to the camera before loading
			// begins.
			this.world = World.GetWorld(this.camera_motion, sounds);
			camera_motion.world = world;
		}
		// world.Load is called every step until it returns true, and the step of success is
		// recorded for the hand-over delay.
		if (state.time > 16 && !world_loaded)
		{
			world_loaded = world.Load(game_world);

            if (world_loaded) {

                world_load_time = state.time;

                // In Story, the loading TV fades out and scales up toward the scene. In other
                // modes, the loading overlay clears (to transparent white in Tutorial), and the
                // loading text and logo slide off to opposite sides.
                if (Data.game_type == Type.Story) {
                    UITV tv1 = GameObject.Find("TV Image").GetComponent<UITV>();
                    MotionColorTarget.AddTo(tv1.tv_slide_base.gameObject, new Color(1, 1, 1, 0), 0.12f, 1f);
                    tv1.tv_overlay.GetComponent<MotionColorCycle>().color1 = new Color(1, 1, 1, 0);
                    tv1.tv_overlay.GetComponent<MotionColorCycle>().color2 = new Color(1, 1, 1, 0);
                    tv1.tv_overlay.GetComponent<MotionColorCycle>().speed = 0.16f;
                    tv1.tv_static.alpha = 0;
                    tv1.scale_target.target = new Vector3(6.5f, 6.5f, 1f);
                    tv1.scale_target.speed = 0.016f;
					camera_motion.SetZoom("wide", false);
                } else {
                    MotionColorTarget overlay = GameObject.Find("Loading Overlay").GetComponent<MotionColorTarget>();
                    overlay.SetTarget(new Color(0,0,0,0));
                    GameObject.Find("Loading Loading Text").GetComponent<MotionPosTarget>().target.x = -2592;
                    GameObject.Find("Loading Title Logo").GetComponent<MotionPosTarget>().target.x = 2592;
                    if (Data.game_type == Type.Tutorial)
                        overlay.SetTarget(new Color(1, 1, 1, 0));
                }
            }
		}
        // For example, if the world loads at state.time 40, Story leaves at 71 and other modes at
        // 51. The loading TV is destroyed, the loading canvas hidden and unused assets released
        // before LevelSetUp.
        if (world_loaded) {
            if ((state.time > (world_load_time + 30) && Data.game_type == Type.Story) || 
                ((Data.game_type == Type.Challenge || Data.game_type == Type.Tutorial) 
                 && state.time > (world_load_time + 10))) {
                Destroy(GameObject.Find("TV Image"));
                loading_canvas.SetActive(false);
                Resources.UnloadUnusedAssets();
                state.ChangeState(S.LevelSetUp);
            }

        }

    }

    public bool FromLoading__Exit(State<S> state) {
        return true;
    }

    public void FromLoading__Input(State<S> state, TouchInput.TouchType type, float x, float y) {
    }

    // State: Moves

    public bool Moves__Init(State<S> state) {
        // Set-up runs on the first step only; the method still returns through InitReturn on every
        // call.
        if (state.time == 1) {

            // A new round is fetched unless the current one is a copy round, because CopyMoves
            // already loaded the round the player now repeats. The exception is a copy round at
            // round index 0 in Story. paused_this_combo is cleared only when a round is fetched.
            if (round == null || !round.copy || (round.copy && round_idx == 0 && Data.game_type == Type.Story)) {
                round = Data.Instance.Level.GetRound(level_idx, round_idx, total_combos);
                this.paused_this_combo = false;
            }

            // The round intro lasts 20 unpaused steps. During it the round label shows and input
            // is ignored, and InitCombo runs when the count reaches 0.
            round_intro_timer = 20;
            sounds.PlaySFX("Round Begin", 1, 0);
            bottom_border.GetComponent<MotionScaleTarget>().target.y = 0.2f;
            bottom_border.GetComponent<MotionColorTarget>().SetTarget(Do.GetColor("020026"));
            bottom_static.SetColor(TVStaticVCR.purple);
            bottom_static.move_mode = true;
            this.combo_banner.SetLogoActive(true);

			this.camera_motion.Untarget();
			// The camera height comes from the world. Action levels use the "wide" zoom, and pose
			// levels use the fixed 800.
			this.camera_motion.SetPosition(new Vector3(0, world.CameraMovesY(game_world)));
			if (world.Action(Data.game_type, level_idx)) {
				this.camera_motion.SetZoom("wide", false);
			} else {
				this.camera_motion.SetZoom(800, false);
			}

            foreach (SpriteChar h in heroes)
                AnimationData.Pose(h, world.RoundStart(h, game_world));
            foreach (SpriteChar o in opponents)
                AnimationData.Pose(o, world.RoundStart(o, game_world));

            heroes[0].GetComponent<Shadow>().Show();
            heroes[0].GetComponent<Aura>().Show();

            // In pose levels, the first combo of a round resets the opponent bar (shown as 0 in
            // Challenge) and starts the excite background. The lines are placed at (i + 1)·981
            // (981, 1963, 2944) and tinted to match the background.
            if (!world.Action(Data.game_type, level_idx) && combo_idx == 0) {
                int new_opponent_bar_idx = opponent_bar_idx;
                if (Data.game_type == Type.Challenge)
                    new_opponent_bar_idx = 0;
                opponent_health.Reset(opponents, new_opponent_bar_idx, round.combos.Count, false, level_idx);
                excite_bg.gameObject.SetActive(true);
                excite_bg.color = new Color(1, 1, 1, 0);
                if (round.flipped) {
					excite_bg.GetComponent<MotionColorTarget>().SetTarget(Do.GetColor("4EFE09FF"));
                } else {
					excite_bg.GetComponent<MotionColorTarget>().SetTarget(Color.white);
				}
				excite_flash.color = Color.white;
				for (int i = 0; i < excite_lines.Count; i++) {
					excite_lines.list[i].color = round.flipped ? Do.GetColor("A5FF4FFF") : Color.white;
					Do.SetPosition(excite_lines.list[i], (i + 1) * 1472 * (2f / 3f), 0);
				}
            }

            // Brings the round label into view. Its text is numbered from 1, so round_idx 0 shows
            // as round 1.
            round_label.GetComponent<MotionPosTarget>().target = new Vector3(0, 650);
            round_label_text.text = Data.Instance.Text.misc["round"] + " " + (round_idx + 1);

            round_label.GetComponent<MotionLensFlare>().StartOver();

			// TOP UPDATE (tutorial)
			if (round.tutorial) {
				// Tutorial rounds show a hint in the top box. It slides in from y 2592 to 1000
				// only when the world and level have hint text.
				string text = Data.story.GetTutorialDialogue(Data.world_idx, level_idx);
				
				top_update.text.text = text;

				if (!string.IsNullOrEmpty(text)) {
					top_update.text.text = text;
		            top_update.GetComponent<MotionPosTarget>().target = new Vector3(0, 1000);
		            Do.SetPosition(top_update, 0, 2592);
				}
			}

			// Tutorial mode keeps the viewers counter hidden. Other modes show score +
			// level_score.
			if (Data.game_type != Type.Tutorial) {
				combo_banner.game_score.gameObject.SetActive(true);
				combo_banner.game_score.SetViewers(score + level_score);
			}

            // Clears the timeout lock left by the previous round, and sets failFrame so wrong
            // swipes are accepted after the first two steps.
            failFrame = -10;
            time_fail = false;

        	sounds.music.EndIntro();
        
        }

		return InitReturn(true);
    }

    /// <summary>
    /// Once the intro is over, this scrolls the arrow strip, updates the timer bar and resolves a
    /// timeout or a survived bomb. When unpaused it then advances the combo timer, bomb counter,
    /// pose countdown and intro countdown, which start and finish combos.
    /// </summary>
    public void Moves__Update(State<S> state) {

        // While the current arrow sits at or past x 0 (mirrored for flipped rounds), every arrow's
        // target moves 3.6 units per step toward the other side, so the strip keeps creeping until
        // the current arrow is hit.
        if (round_intro_timer < 0) {
            if ((!round.flipped && 
                Do.GetPosition(move_arrows.Current).x >= 0) ||
               (round.flipped && 
                Do.GetPosition(move_arrows.Current).x <= 0)) {
                for (int i = 0; i < move_arrows.Count; i++) {
                    move_arrows.Offset(i).GetComponent<MotionPosTarget>().target.x -= 3.6f * (round.flipped ? -1 : 1);
                }
            }

            // The timer bar shows the remaining share of ComboTimeTotal, clamped at 0. The rating
            // passed with it is the one the combo would get if finished now.
            if (round.timed)
                combo_banner.timer.SetTime(Mathf.Max(1f - combo_time / ComboTimeTotal(), 0f), this.SpeedRating());

            // A timeout on the final move of a combo counts as a success if that move is a bomb,
            // since waiting it out is the goal. Otherwise it fails with timeaction in action
            // levels or timepose in pose levels.
            if (combo_time > ComboTimeTotal() && round.timed) {
                if (move_arrows.Current.mods.Contains(Move.Mod.Bomb) &&
                    move_idx == combo.moves.Count - 1) {
                    SucceedMove(state);
                } else {
                    time_fail = true;
                    if (world.Action(Data.game_type, level_idx))
                        fail_type = FailType.timeaction;
                    else
                        fail_type = FailType.timepose;
                    FailToDialogue(state);
                }
            } else if (bomb_time >= bomb_time_max) {
                SucceedMove(state);
            }
        }

        if (!paused) {

            // COMBO TIMER
            if (round.timed && combo_pose_timer < 0)
                combo_time += Time.deltaTime;

            // BOMB
            if (bomb_time >= 0) {
                // The bomb arrow's fill is bomb_time / bomb_time_max. For example, 7 of 14 steps
                // shows half.
                move_arrows.Current.SetBombProportion((float) bomb_time / bomb_time_max);
                bomb_time++;
            }

            // COMBO POSE TIMER
            if (combo_pose_timer >= 0)
                combo_pose_timer--;

            // ROUND INTRO TIMER
            round_intro_timer--;
			// The first combo starts when the intro countdown reaches exactly 0. combo_start_time
			// marks it for the 0.3 s grace period against wrong swipes.
			if (round_intro_timer == 0) {
				this.InitCombo();
				round_label.GetComponent<MotionPosTarget>().target = new Vector3(0, 1696);
                combo_start_time = Time.realtimeSinceStartup;
			}

            // FINAL COMBO POSE
            if (combo_idx == round.combos.Count &&
                combo_pose_timer == System.Math.Min(4, world.ComboPoseTime(Data.game_type, level_idx, round_idx) / 2)) {
                // This runs once while the closing pose of a round's last combo counts down, at
                // min(4, ComboPoseTime / 2) steps left. That is 4 for a pose time of 20, or 3 for
                // a pose time of 6.
                AnimationData.PoseFinalCombo(heroes[0]);
            }

            // COMBO TIMER FINISH
			if (combo_pose_timer == 0) {
				this.FinishCombo(state);
				combo_start_time = Time.realtimeSinceStartup;
			}

        }

    }

    /// <summary>
    /// Parks all five arrows off-screen right at 1472 + 500·i with their targets on the same spot,
    /// ready for the next layout, and hides the banner.
    /// </summary>
    public bool Moves__Exit(State<S> state) {
        for (int i = 0; i < move_arrows.Count; i++) {
            Do.SetPosition(move_arrows.Offset(i), 1472 + (i * 500), arrow_y);
            move_arrows.Offset(i).GetComponent<MotionPosTarget>().target = Do.GetPosition(move_arrows.Offset(i));
        }
        combo_banner.SetActive(false, false, false);
        return true;
    }

    public void Moves__Input(State<S> state, TouchInput.TouchType type, float x, float y) {

        // Input counts only when unpaused, outside the post-combo pose and after the round intro.
        // In a timed round it must also come before the time limit, and never after a timeout.
        if (!paused && combo_pose_timer <= 0 && round_intro_timer < 0) {
            if (!round.timed || combo_time < ComboTimeTotal()) {
                if (!time_fail) {
                    // Any touch during a bomb move fails it, whether or not it is a swipe, because
                    // bomb moves are passed by waiting.
                    if (combo.moves[move_idx].mods.Contains(Move.Mod.Bomb)) {
                        fail_type = FailType.bomb;
                        FailToDialogue(state);
                    } else {
                        if (TouchInput.move_inputs.Contains(type)) {
                            // The touch type is compared as an int with Move.type, so TouchInput's
                            // swipe values and move type numbers must share one numbering.
                            if ((int)type == combo.moves[move_idx].type) {
                                SucceedMove(state);
                            } else if ((Time.realtimeSinceStartup > combo_start_time + 0.3f) && state.time > failFrame + 12) {
                                // Ignores a wrong swipe right at the start of a combo or right after a fail,
                                // so a single swipe that crosses two directions is not counted twice.

                                fail_type = FailType.move;
                                // The red flash arrow shows the direction that was actually
                                // swiped.
                                reaction_arrow.type = type;
                                FailMove(state);
                            }
                        }
                    }
                }
            }
        }

    }

    // State: CopyMoves

    public bool CopyMoves__Init(State<S> state) {
        // Set-up runs only on the first step. A new round is fetched only after a success, so
        // after a fail the same copy round is shown again.
        if (state.time == 1) {
            if (move_success) {
                round = Data.Instance.Level.GetRound(level_idx, round_idx, total_combos);
            }

            // InitCopyCombo reads combo_idx, which FailToDialogue resets to 0 for copy rounds, so
            // a failed copy round restarts from its first combo.
            InitCopyCombo();

            excite_bg.gameObject.SetActive(true);
            bottom_border.GetComponent<MotionScaleTarget>().target.y = 0.2f;
            bottom_border.GetComponent<MotionColorTarget>().SetTarget(Do.GetColor("20001a"));
            bottom_static.SetColor(TVStaticVCR.purple);
            bottom_static.move_mode = true;

            camera_motion.Untarget();
            camera_motion.SetZoom(800, false);
            camera_motion.SetPosition (new Vector3 (0, world.CameraMovesY (game_world)));

            foreach (SpriteChar h in heroes) {
                AnimationData.Pose(h, "idle");
            }

            foreach (SpriteChar o in opponents) {
                AnimationData.Pose(o, "idle");
            }
        }

        return InitReturn(true);
    }

    /// <summary>
    /// The opponent demonstrates each combo. Moves are released as combo_time grows, the pose
    /// countdown moves between combos, and after the last one the player must repeat the round in
    /// Moves.
    /// </summary>
    public void CopyMoves__Update(State<S> state) {
        if (Do.GetPosition(move_arrows.Current).x >= 0) {
            foreach (UIMoveArrow m in move_arrows.list) {
                m.GetComponent<MotionPosTarget>().target.x -= 3.6f;
            }
        }

        if (!paused) {
            if (round.timed && combo_pose_timer < 0)
                combo_time += Time.deltaTime;

            if (combo_pose_timer >= 0)
                combo_pose_timer--;
        }

        // The timer bar stays full during the demonstration.
        combo_banner.timer.SetTime(1, 0);

		if (combo_idx == round.combos.Count &&
			combo_pose_timer == System.Math.Min(4, world.ComboPoseTime(Data.game_type, level_idx, round_idx) / 2)) {
			AnimationData.PoseFinalCombo(opponents[0]);
		}
			
        // Moves are spread over the first half of ComboTimeTotal in Story and the first 30% in
        // Challenge, because the right-hand side simplifies to (combo_time / window) · count. For
        // example, with ComboTimeTotal 2.5 and 3 moves, the Story window is 1.25, so at combo_time
        // 0.5 the value is 1.2 and move 0 plays. Other modes never call CopyMove.
        if (Data.game_type == Type.Story) {
            if (move_idx + 1 < (1f - ((ComboTimeTotal() / 2) - combo_time) / (ComboTimeTotal() / 2))
                                        * combo.moves.Count) {
                CopyMove(state);
            }
        } else if (Data.game_type == Type.Challenge &&
            move_idx + 1 < (1f - ((ComboTimeTotal() * 0.3f) - combo_time) / (ComboTimeTotal() * 0.3f))
            * combo.moves.Count) {
            CopyMove(state);
        }

        // Once every combo is shown, the indices reset and the state moves to Moves, which keeps
        // this copy round. Otherwise the opponent returns to idle and the next combo is set up.
        if (combo_pose_timer == 0) {
            if (combo_idx >= round.combos.Count) {
                camera_motion.SetShake(8);

                move_idx = 0;
                combo_idx = 0;
                state.ChangeState(S.Moves);

            } else {
				AnimationData.Pose(opponents[0], "idle");

                InitCopyCombo();
            }
        }

    }

    /// <summary>
    /// Parks the arrows off-screen right, as Moves__Exit does, before the next state lays them out.
    /// </summary>
    public bool CopyMoves__Exit(State<S> state) {
        for (int i = 0; i < move_arrows.Count; i++) {
            Do.SetPosition(move_arrows.Offset(i), 1472 + (i * 500), arrow_y);
            move_arrows.Offset(i).GetComponent<MotionPosTarget>().target = Do.GetPosition(move_arrows.Offset(i));
        }
        return true;
    }

    public void CopyMoves__Input(State<S> state, TouchInput.TouchType type, float x, float y) {
    }

    // State: Dialogue

    private bool perfect = true;

    /// <summary>
    /// Picks the dialogue for the outcome on the first step, shows its first line, and restyles the
    /// screen for a success, a fail or a game over.
    /// </summary>
    public bool Dialogue__Init(State<S> state) {

        if (state.time == 1)
        {
			// The id selects which character's line set MiscDialogue uses: "RDW" for a world 1
			// follow-up and for world 5 Challenge, "DW" otherwise.
			string game_over_id = "DW";
			if ((Data.world_idx == 1 && Data.follow_up) || (Data.world_idx == 5 && Data.game_type == Game.Type.Challenge)) {
				game_over_id = "RDW";
			}

			if (Data.game_type == Game.Type.Story 
				|| Data.game_type == Game.Type.Tutorial) {

                // Story and Tutorial check in this order: level lines after a success, tutorial
                // fail lines in a tutorial round, last-chance lines in world 1 Story at one
                // health, game-over lines when out of bars, then fail lines for the fail type.
                if (move_success)
                {
                    current_dialogue = Data.story.GetLevelDialogue(Data.world_idx, level_idx, round_idx);
                } else if (round.tutorial) {
                    current_dialogue = Data.story.GetTutorialFailDialogue(Data.world_idx, level_idx);
                } else if (hero_health_idx == 1 && Data.game_type == Game.Type.Story && Data.world_idx == 1 && !Data.follow_up) {
					current_dialogue = Data.Instance.Text.MiscDialogue(game_over_id, new string[] { "last-chance-1", "last-chance-2" });
				}else if (hero_bar_idx <= 0 && Data.game_type != Game.Type.Tutorial) {
					if (!Data.story.GetGameOverDialogue(Data.world_idx, level_idx, out current_dialogue)) {
						current_dialogue = Data.Instance.Text.MiscDialogue(game_over_id, new string[] { "game-over-generic" });
					}
                }
                else
                {
                    // For example, for a bomb fail: the first time, the world's own bomb line is
                    // used if GetFailDialogue finds one, else the generic "fail-bomb-1" and
                    // "fail-bomb-2"; the second time, the generic pair; from the third time on,
                    // only "fail-bomb-1".
                    if (fail_counts[fail_type] > 0 ||
                        !Data.story.GetFailDialogue(Data.world_idx, fail_type, out current_dialogue)) {
                        if (fail_counts[fail_type] < 2) {
						current_dialogue = Data.Instance.Text.MiscDialogue(game_over_id,
                                new string[] {
                                    "fail-" + fail_type + "-1",
                                    "fail-" + fail_type + "-2"
                            });
                        } else {
						current_dialogue = Data.Instance.Text.MiscDialogue(game_over_id,
                                new string[] { "fail-" + fail_type + "-1" });
                        }
                    }
                    fail_counts[fail_type]++;
					this.camera_motion.SetZoom("wide", false);
                }
            } else if (Data.game_type == Game.Type.Challenge) {
                if (move_success) {
                    // Challenge success lines are keyed by the round index as text, for example
                    // "2" after the second round, because FinishCombo has already advanced
                    // round_idx.
                    current_dialogue = Data.story.GetChallengeDialouge(Data.world_idx, round_idx.ToString(), false);
                } else if (hero_bar_idx <= 0) {
                    current_dialogue = Data.story.GetChallengeDialouge(Data.world_idx, "gameover-0", false);
                } else {
                    Data.story.GetFailDialogue(Data.world_idx, fail_type, out current_dialogue);
                }
            }

            // A flipped camera from a flipped round is restored after a success only; after a fail
            // it stays flipped for the retry.
            if (this.camera_motion.flipped && move_success) {
                this.camera_motion.Flip();
            }

            this.dia_idx = 0;
            this.characters_spoken.Clear();

            // The first tutorial dialogue counts "DW" as already spoken, so that speaker's first
            // line plays no voice clip.
            if (Data.game_type == Game.Type.Tutorial && level_idx == 0 && round_idx == 0)
                this.characters_spoken.Add("DW");

            NextDialogue(state);

            this.heroes[0].GetComponent<Shadow>().Hide();
            this.heroes[0].GetComponent<Aura>().Hide();
            // After a won round past the first, the hint box leaves, one opponent bar is used up
            // if that bar is visible, and combo_idx resets for the next round. A fail tints the
            // screen red and hits the hero.
            if (move_success && round_idx > 0) {
				this.top_update.GetComponent<MotionPosTarget>().target = new Vector3(0, 2592);
                this.bottom_border.GetComponent<MotionColorTarget>().SetTarget(Do.GetColor("030020FF"));
                if (this.opponent_health.isActiveAndEnabled &&
					this.opponents.Length > 0)
                    this.opponent_bar_idx--;
                this.combo_idx = 0;
				this.camera_motion.SetZoom(50f, false, true);
                this.bottom_static.SetColor(TVStaticVCR.blue);
                this.bottom_static.move_mode = false;
            } else if (!move_success) {
                this.bottom_border.GetComponent<MotionColorTarget>().SetTarget(Do.GetColor("280029FF"));
                this.bottom_static.SetTempColor(Do.GetColor("ff0000"));
                this.bottom_static.SetColor(Do.GetColor("dd0000"));

                this.HitEffect(false);
            }

            this.bottom_border.GetComponent<MotionScaleTarget>().target.y = 1;
            mini_dialogue.gameObject.SetActive(false);

            if (Data.game_type != Game.Type.Tutorial) {

                combo_banner.game_score.HideBonuses();
            }

            if (this.move_success) {
                excite_bg.gameObject.SetActive(false);
            }

            no_tap_icon.Hide();
            // At exactly zero bars outside a tutorial round, the heroes lose their jump and
            // position tweens, heroes past index 1 slide 200 left, and the game over overlay fades
            // in just beneath the hero (sorting 49 against 50).
            if (!move_success && this.hero_bar_idx == 0 && !round.tutorial) {
                this.camera_motion.SetZoom("wide", false);
                this.heroes[0].GetComponent<SpriteRenderer>().sortingOrder = 50;
                for (int i = 0; i < heroes.Length; i++) {
                    foreach (MotionPosJumpTo m in heroes[i].GetComponents<MotionPosJumpTo>()) {
                        Destroy(m);
                    }
                    foreach (MotionPosTarget m in heroes[i].GetComponents<MotionPosTarget>()) {
                        Destroy(m);
                    }
                    if (i > 1)
                        MotionPosTarget.AddTo(heroes[i].gameObject, Do.GetPosition(heroes[i].transform) + new Vector3(-200, 0), 0.1f, true);
                }
                game_over_overlay.gameObject.SetActive(true);
                game_over_overlay.color = new Color(0, 0, 0, 0);
                game_over_overlay.GetComponent<MotionColorTarget>().SetTarget(new Color(0, 0, 0, 1));
                game_over_overlay.GetComponent<SpriteRenderer>().sortingOrder = 49;
                this.pause_button.gameObject.SetActive(false);
            }

        }

        return InitReturn(true);
    }

    /// <summary>
    /// Plays the outcome sounds on the first step (no fanfare after a first-round success), warns
    /// on the second step when health is at 0, and slows the music while the hero is out of bars.
    /// </summary>
    public void Dialogue__Update(State<S> state) {

		if (this.move_success)
		{
			if (state.time == 1 && this.round_idx > 0)
				sounds.PlaySFX("Special", 1, 0);
		} else
		{
            if (state.time == 1)
                sounds.PlaySFX("Fail Combo", 1.5f, 0);
		}

		if (state.time == 2 && hero_health_idx == 0 && Data.game_type != Type.Tutorial) {
			sounds.PlaySFX("LowHealth", 1, 0);
		}

        if (hero_bar_idx <= 0 && Data.game_type != Game.Type.Tutorial) {
            sounds.music.SlowDown();
        }
    }

    /// <summary>
    /// Sends every dialogue box back to y -2592 so the next dialogue starts from off-screen.
    /// </summary>
    public bool Dialogue__Exit(State<S> state) {
        foreach (DiaBox d in dialogue_boxes) {
            Do.SetPosition(d, 0, -2592);
            d.GetComponent<MotionPosTarget>().target = Do.GetPosition(d);
        }

        return true;
    }

    public void Dialogue__Input(State<S> state, TouchInput.TouchType type, float x, float y) {
        // Swipes advance the dialogue only after 8 steps, while unpaused and while no state change
        // is pending, so one swipe cannot skip several lines.
        if (state.time > 8 && !paused && TouchInput.move_inputs.Contains(type) && state.changing == false) {
            NextDialogue(state);
        }
        // The CheatNext input skips to the next level, or to ToLoading from the last one.
        if (!paused && type == TouchInput.TouchType.CheatNext) {
            if (level_idx < world.total_levels - 1) {
                level_idx++;
                state.ChangeState(S.LevelSetUp);
            } else {
                state.ChangeState(S.ToLoading);
            }
        }
    }

    // State: LevelSetUp

    public bool LevelSetUp__Init(State<S> state) {

        // Set-up runs on the first step: it banks level_score, rebuilds the cast when needed,
        // refills health, places the bars and saves the Story checkpoint.
        if (state.time == 1) {

            round_idx = 0;
            combo_idx = 0;

            // Banks the previous level's viewers before any checkpoint save, so the saved score
            // includes every finished level.
            score += level_score;
            level_score = 0;

			if (combo_banner.game_score.gameObject.activeInHierarchy)
				combo_banner.game_score.SetViewers(score);

            // Continue sets transition_chars to null, so a fresh set-up after a continue rebuilds
            // the cast and reinitialises the world.
            fresh = transition_chars == null;

            // Both SetCharacters calls read this.heroes and this.opponents from the previous
            // level, so the fields are replaced only after both calls. A resumed Story level keeps
            // the cast FromLoading already built for it.
            if (level_idx > 0 || fresh) {
                if (!mid_world_start) {
                    transition_chars = new TransitionChars();
                    SpriteChar[] heroes = SetCharacters(SpriteChar.Type.Hero, fresh);
                    SpriteChar[] opponents = SetCharacters(SpriteChar.Type.Opponent, fresh);
                    this.heroes = heroes;
                    this.opponents = opponents;
                }
            }
            if (fresh && !mid_world_start) {
                 world.Init(game_world);
            }

            // Shadow and aura are added to the lead hero once and reused across levels.
            if (heroes[0].GetComponent<Shadow>() == null) {
                Shadow.AddTo(heroes[0].gameObject, World.CharOrder(0) - 5, 0.4f, Do.GetColor("DDF1FFFF"), (int a) => {
                    return a >= 22;
                });
                Aura.AddTo(heroes[0].gameObject, 3, World.CharOrder(0) - 10, heroes[0].character.id, Mathf.PI);
            }

            foreach (SpriteChar c in heroes)
                AnimationData.Pose(c, "idle");
            foreach (SpriteChar c in opponents)
                AnimationData.Pose(c, "idle");

            pause_button.GetComponent<MotionPosTarget>().target.y = pause_button_y;
            bottom_border.GetComponent<MotionColorTarget>().SetTarget(Do.GetColor("030020FF"));

			// Health is refilled at the start of every non-tutorial level: bars to 1 and health to
			// 6.
			if (Data.game_type != Game.Type.Tutorial) {
                
                top_border.GetComponent<MotionPosTarget>().target = new Vector3(0, 1296);

	            hero_bar_idx = hero_bar_max;
	            hero_health_idx = hero_health_max;
				hero_health.Reset(new SpriteChar[] { heroes[0] }, hero_bar_max, hero_health_max, false, level_idx);

				hero_health.GetComponent<MotionPosTarget>().target = new Vector3(-706, heart_y);
				hero_health.gameObject.SetActive(true);
                pause_button.gameObject.SetActive(true);

                if (world.Action(Data.game_type, level_idx)) {
					opponent_health.gameObject.SetActive(false);
				} else {
	                // The opponent gets one bar per round of the level. Challenge shows the bar at
	                // 0 while the field keeps the round count.
	                opponent_bar_idx = Data.Instance.Level.NumRounds(level_idx, true);
                    int new_opponent_bar_idx = opponent_bar_idx;
                    if (Data.game_type == Type.Challenge)
                        new_opponent_bar_idx = 0;
                    
	                opponent_health.Reset(opponents, new_opponent_bar_idx, Data.Instance.Level.GetRound(level_idx, 0, total_combos).combos.Count, false, level_idx);
				   
                    opponent_health.GetComponent<MotionPosTarget>().target = new Vector3(706, heart_y);
					opponent_health.gameObject.SetActive(true);
				}
            }

            camera_motion.Untarget();
            camera_motion.SetZoom("wide", false);
			camera_motion.SetPosition(Vector3.zero);

            if (Data.game_type == Type.Story) {
                string ticker = Data.story.GetTicker(Data.world_idx, level_idx);
                if (!string.IsNullOrEmpty(ticker)) {
                    combo_banner.crawler.SetText(ticker);
                }
            }

			// From level 1 on, Story saves a checkpoint of world, level, banked score and perfect
			// flag. FromLoading reads it back to resume a run.
			if (level_idx > 0 && Data.game_type == Type.Story) {
				Data.current_world = Data.world_idx;
				Data.current_level = level_idx;
                Data.current_world_score = this.score;
                Data.current_world_perfect = perfect;
				SaveLoad.SaveLevelProgress();
			}
        }

        return InitReturn(true);

    }

    public void LevelSetUp__Update(State<S> state) {
		// LevelSetUp lasts one update; its intro dialogue follows at once.
		state.ChangeState(S.Dialogue);
    }

    public bool LevelSetUp__Exit(State<S> state) {
        // Applies the cast that SetCharacters prepared and destroys the characters that left the
        // stage.
        heroes = transition_chars.next[SpriteChar.Type.Hero];
        opponents = transition_chars.next[SpriteChar.Type.Opponent];

        Do.DestroyList(transition_chars.leaving);

        mid_world_start = false;

        return true;
    }

    public void LevelSetUp__Input(State<S> state, TouchInput.TouchType type, float x, float y) {
    }

    // State: GameOver

    public bool GameOver__Init(State<S> state) {
        // Shows the game over screen over a fading black overlay and hides the HUD. It offers an
        // ad when more than 179 s have passed since the last one, otherwise it shows the buttons
        // directly.
        if (state.time == 1) {
            this.game_over_overlay.gameObject.SetActive(true);
            this.game_over.gameObject.SetActive(true);
            this.black_overlay.gameObject.SetActive(true);
            this.black_overlay.color = Color.black;
            this.black_overlay.GetComponent<MotionColorTarget>().SetTarget(new Color(0, 0, 0, 0));
            this.black_overlay.GetComponent<MotionActive>().count = 20;
			this.hero_health.gameObject.SetActive(false);
			opponent_health.gameObject.SetActive(false);
			pause_button.gameObject.SetActive(false);

            if (camera_motion.flipped)
                camera_motion.Flip();

            if (Time.realtimeSinceStartup - Data.timeOfLastAd > 179) {
                game_over.ShowDynamite();
                this.WatchAd();
            } else {
                EndAd();
                game_over.ShowButtons();
            }

			// Challenge ends here: viewers are banked, the results are recorded, and bonus viewers
			// for best streak and ads watched are added before saving.
			if (Data.game_type == Game.Type.Challenge) {

				score += level_score;
				level_score = 0;

				Data.AddScore(score);
				Data.result_score = score;
				Data.result_streak = best_streak;
	            Data.result_ads = ads_watched;
				Data.AddViewers(score + ScoreData.BestStreak(best_streak) + ScoreData.Ad(ads_watched));
				SaveLoad.Save();

				results.Set();
                // The results play button first offers an ad when more than 179 s have passed
                // since the last one. Otherwise EndAd restarts the game at once because
                // waited_too_long_ad is set.
                results.play.GetComponent<Button>().onClick.AddListener(() => {
	                waited_too_long_ad = true;
	                if (Time.realtimeSinceStartup - Data.timeOfLastAd > 179) {
                        results.gameObject.SetActive(false);
						game_over.ShowDynamite();
	                    this.WatchAd();
	                } else {
	                    EndAd();
	                }
				});
			}

        }

        return InitReturn(true);
    }

    public void GameOver__Update(State<S> state) {
    }

    /// <summary>
    /// Clears the game over screen and brings the HUD back for a continue.
    /// </summary>
    public bool GameOver__Exit(State<S> state) {
        this.black_overlay.color = Color.black;
        this.black_overlay.GetComponent<MotionColorTarget>().SetTarget(Color.black);
        this.black_overlay.gameObject.SetActive(false);
        this.game_over.gameObject.SetActive(false);
        this.game_over_overlay.gameObject.SetActive(false);
        this.pause_button.gameObject.SetActive(true);
		this.hero_health.gameObject.SetActive(true);
        return true;
    }

    public void GameOver__Input(State<S> state, TouchInput.TouchType type, float x, float y) {
    }

    // State: ToLoading

    public bool ToLoading__Init(State<S> state) {
        // Records the run's results on the first step, then saves progress for Story and Tutorial.
        if (state.time == 1) {

            best_streak = Math.Max(streak, best_streak);

            if (Data.game_type == Type.Story) {

                score += level_score;
                level_score = 0;

                Data.AddScore(score);
                Data.result_score = score;
                Data.result_streak = best_streak;
                Data.result_ads = ads_watched;
                Data.AddViewers(score + ScoreData.BestStreak(best_streak) + ScoreData.Ad(ads_watched));

                // made_progress is true only when this world is beyond the furthest completed one.
                Data.made_progress = Data.story_progress < Data.world_idx;
                if (Data.made_progress)
                    Data.story_progress = Data.world_idx;

                if (Data.follow_up) {
                    if (perfect) {
                        // Perfect flags are indexed from world 1, so world 1 writes index 0.
                        // Follow-ups keep their own list and do not clear the checkpoint or ask
                        // for results.
                        Data.follow_up_perfects[Data.world_idx - 1] = true;
                    }
                } else {
                    Data.todo = Data.Todo.ShowResults;

                    if (perfect) {
                        Data.story_perfects[Data.world_idx - 1] = true;
                    }

                    Data.current_world = -1;
                    Data.current_level = -1;
                    Data.current_world_score = 0;
                    Data.current_world_perfect = false;
                }
            }
            if (Data.game_type == Type.Story || Data.game_type == Type.Tutorial)
                SaveLoad.Save();

        }
        return InitReturn(true);
    }

    /// <summary>
    /// Story world 5 goes straight to the Credits scene. Other Story worlds zoom a loading TV out
    /// from scale 15 and load the TV scene at state.time 55. Other modes fade to black and load the
    /// Loading scene at 30.
    /// </summary>
    public void ToLoading__Update(State<S> state) {

        // Loading the Outro
		if (Data.game_type == Type.Story) {
			if (Data.world_idx == 5) {
				Destroy(GameObject.Find("TV Canvas"));
				SceneManager.LoadScene ("Credits");
			} else {
	            if (state.time == 1) {
					loading_canvas.SetActive(true);
					UITV img_tv = UITV.NewTV(loading_canvas.transform, Data.Instance.Text.misc["loading"]);
					img_tv.transform.SetAsFirstSibling();
					Do.SetPosition(img_tv, 0, 400);
					MotionColorTarget.AddTo(img_tv.tv_slide.gameObject, new Color(1, 1, 1, 0), 0.2f, 1f);
					img_tv.transform.localScale = new Vector3(15, 15);
					img_tv.scale_target.target = new Vector3(1, 1, 1);
					img_tv.scale_target.speed = 0.005f;
					img_tv.tv_static.alpha = 0.05f;
					img_tv.tv_slide_base.color = new Color(1, 1, 1, 0);
					MotionColorTarget.AddTo(img_tv.tv_slide_base.gameObject, Color.white, 0.1f, 1f);
					img_tv.tv_static.alpha = 0.5f;
					img_tv.tv_text.gameObject.SetActive(false);
                    Data.loading_scene = "outro";
					
	            }
	            if (state.time == 55) {
	                SceneManager.LoadScene ("TV");
                }
			}
		} else {
			if (state.time == 1) {
				loading_canvas.gameObject.SetActive(true);
				Image o = GameObject.Find("Loading Overlay").GetComponent<Image>();
				o.color = new Color(0, 0, 0, 0);
				o.GetComponent<MotionColorTarget>().SetTarget(Color.black);
                Data.loading_scene = "outro";
                if (Data.game_type == Type.Tutorial)
                    Data.todo = Data.Todo.StartWorld1;
			}
			if (state.time == 30) {
				SceneManager.LoadScene ("Loading");
			}
		}
    }
    public bool ToLoading__Exit(State<S> state) {

        return true;
    }
    public void ToLoading__Input(State<S> state, TouchInput.TouchType type, float x, float y) {
    }

    // Utility

    public bool InitReturn(bool ret) {
        // Every state's init returns through here: false before state.time 1, then the caller's
        // value combined with world.StateInit once a world exists.
        if (this.game_state.time < 1)
            return false;

        if (world != null)
            return ret && world.StateInit(game_world);
        else
            return ret;
    }

    /// <summary>
    /// Lays out the combo's moves on the arrows with entry positions and targets like InitCombo's,
    /// marks the move as failed and moves to Dialogue.
    /// </summary>
    public void FailTutorial(State<S> state) {
        for (int i = 0; i < combo.moves.Count && i < move_arrows.Count - 1; i++) {
			move_arrows.Offset(i).SetMove(combo.moves[i], false);
		}
        for (int i = 0; i < move_arrows.Count; i++) {
			Do.SetPosition(move_arrows.Offset(i), 786 + (i * 500), arrow_y);
            move_arrows.Offset(i).GetComponent<MotionPosTarget>().target = new Vector3(arrow_x + (i * 500), arrow_y);
        }

        move_success = false;
        world.NextMove(game_world);
        state.ChangeState(S.Dialogue);
    }

    /// <summary>
    /// Works out the cast for one side of the current level and records, in transition_chars, which
    /// earlier sprites stay, move, leave or enter. Sprites are reused for characters who were on
    /// stage in the previous level, even from the other side.
    /// </summary>
    public SpriteChar[] SetCharacters(SpriteChar.Type char_type, bool fresh)
    {
        List<Character> this_chars = Data.story.GetCharacters(
                          char_type, Data.game_type, Data.world_idx, level_idx);
        List<Character> opponent_chars = Data.story.GetCharacters(
                          SpriteChar.Not(char_type), Data.game_type, Data.world_idx, level_idx);

        List<Character> last_chars = new List<Character>();
        List<Character> last_opponent_chars = new List<Character>();
        if (level_idx > 0 && !fresh) {
            last_chars = Data.story.GetCharacters(
                char_type, Data.game_type, Data.world_idx, level_idx - 1);
            last_opponent_chars = Data.story.GetCharacters(
                SpriteChar.Not(char_type), Data.game_type, Data.world_idx, level_idx - 1);
        }

        // A character still on this side at the same index stays put; one at a new index or now on
        // the other side moves; anyone else leaves and is removed from stage_characters. For
        // example, previous heroes [A, B] and new heroes [B] give B moving (index 1 to 0) and A
        // leaving, unless A is now an opponent.
        for (int i = 0; i < last_chars.Count; i++) {

            if (this_chars.IndexOf(last_chars[i]) != -1) {
                if (this_chars.IndexOf(last_chars[i]) == i) {
                    transition_chars.remaining.Add(stage_characters[last_chars[i]]);
                }
                else {
                    transition_chars.moving.Add(stage_characters[last_chars[i]]);
                }
            } else if (opponent_chars.IndexOf(last_chars[i]) != -1) {
                transition_chars.moving.Add(stage_characters[last_chars[i]]);
            } else
            if(stage_characters.ContainsKey(last_chars[i])){
                transition_chars.leaving.Add(stage_characters[last_chars[i]]);
                stage_characters.Remove(last_chars[i]);
            }
        }

        // STAGE CHARACTERS //

        SpriteChar[] this_chars_array = heroes;
        // Sprite arrays from the previous level, swapped when building opponents, so indices from
        // last_chars and last_opponent_chars point into the matching array.
        SpriteChar[] opponent_chars_array = opponents;
        if (char_type == SpriteChar.Type.Opponent) {
            this_chars_array = opponents;
            opponent_chars_array = heroes;
        }

        List<SpriteChar> ret = new List<SpriteChar>();

        for (int i = 0; i < this_chars.Count; i++) {

            if (last_chars.IndexOf(this_chars[i]) != -1) {
                ret.Add(this_chars_array[last_chars.IndexOf(this_chars[i])]);
            } else if (last_opponent_chars.IndexOf(this_chars[i]) != -1) {
                // A character who switches sides keeps its sprite but takes the new side, field
                // index and sorting order.
                SpriteChar s = opponent_chars_array[last_opponent_chars.IndexOf(this_chars[i])];
                s.type = char_type;
                Do.Scale(s.transform.localScale, new Vector3(-1f, 1f, 1f));
                s.field_index = i;
                s.GetComponent<SpriteRenderer>().sortingOrder = World.CharOrder(s.field_index);
                ret.Add(opponent_chars_array[last_opponent_chars.IndexOf(this_chars[i])]);
            } else {
                SpriteChar new_char = SpriteChar.NewChar(this_chars[i], i, char_type);
                ret.Add(new_char);
                this.stage_characters.Add(this_chars[i], new_char);
                transition_chars.entering.Add(new_char);
            }
        }

        // The result is also stored in transition_chars.next, which LevelSetUp__Exit applies.
        this.transition_chars.next[char_type] = ret.ToArray();

        return ret.ToArray();
    }

    // Move Arrows & Healthbar
	
	public static float arrow_x = 120;
	/// <summary>
	/// Layout constants in canvas units. arrow_x and arrow_y give the current arrow's resting spot;
	/// later arrows sit 500 apart, and 1472 is used as the off-screen x.
	/// </summary>
	public static float arrow_y = 0;
    public static float current_arrow_mult = 2.5f;
    public static float combo_label_y = -504;
    public static float combo_bg_y = 120;
	public static float heart_y = 1196 + 20;
    public static float pause_button_y = 1130;

    public static float char_y = -304;

    public static float dia_y = -725;
    public static float dia_above_y = 1196;

    public static float bottom_border_y = 700;

    public static float dia_offset = 200;

    public static float arrow_distance = 1.2f;

    public static float heart_spacing = 100;

    private static float reaction_arrow_scale = 3f;

	public static float[] char_spacing_x = new float[] {300, 550, 500};
	public static float[] char_spacing_y = new float[] {0f, -100f, 100f};
	public static int[] char_sort = new int[] {1, 2, 0};

    public static float pause_y = 2350f;

    private static float round_label_y = -800;
    public static float checkpoint_y = -484;
    public static float streak_y = -404;
    public static float rating_start_y = -900;
    public static float rating_end_y = -830;
    public static Color[] rating_colors = new Color[] {
                Do.GetColor("ff73f5"),
                Do.GetColor("66ff5e"),
                Do.GetColor("ffd33b"),
                Do.GetColor("ff5021"),
                Do.GetColor("EB1050")
            };
    public static float reaction_y = -900;
    /// <summary>
    /// The point where reaction faces are counted. FinishCombo sends faces here, and their
    /// MotionActive check adds a viewer on arrival.
    /// </summary>
    private static Vector3 viewers_pos = new Vector3(520, -860);
    /// <summary>
    /// Three dialogue boxes rotate in NextDialogue, so at most the current line, the previous one
    /// and one leaving box are in use.
    /// </summary>
    private static int num_dia_boxes = 3;

    /// <summary>
    /// hero_bar_max and hero_health_max are the values every non-tutorial level starts with.
    /// </summary>
    public static int hero_bar_max = 1;
    public static int hero_health_max = 6;

    /// <summary>
    /// Upper bounds for ratings 0 to 3, as shares of ComboTimeTotal. InitCombo overwrites them for
    /// each combo, and a combo slower than the last bound gets rating 4.
    /// </summary>
    public static float[] speed_ratings = new float[] { 0.15f, 0.3f, 0.5f, 0.8f };

    public int GetStreak() {
        return streak;
    }

    /// <summary>
    /// Rates how far the combo's time exceeds MinTime, relative to ComboTimeTotal. For example,
    /// with MinTime 0.5, total 2.5 and bounds [0.2, 0.3, 0.6, 0.8], a time of 1.0 gives 0.2 and
    /// rating 0, while 1.5 gives 0.4 and rating 2.
    /// </summary>
    public int SpeedRating() {
        int ret = speed_ratings.Length;

        for (int i = 0; i < speed_ratings.Length; i++) {
            if ((combo_time - MinTime()) / ComboTimeTotal() <= speed_ratings[i]) {
                ret = i;
                break;
            }
        }

        return ret;
    }

    /// <summary>
    /// Shared by FailMove and FailToDialogue. It ends the streak, shakes and tints the screen,
    /// takes health when asked, poses the cast (game-over pose once out of bars), clears the
    /// perfect flag on a health hit, vibrates if enabled and flashes the hit effect on the hero.
    /// </summary>
    public void Fail(bool hit_health) {
        if (streak > best_streak)
            best_streak = streak;

        streak = 0;
        
        camera_motion.SetShake(20);
        
        bottom_static.SetTempColor(Do.GetColor("9b001a"));
        this.bottom_border.color = Do.GetColor("280029FF");

        if (hit_health)
            HitHeroHealth();

        foreach (SpriteChar s in heroes) {
            if (hero_bar_idx <= 0 && Data.game_type != Game.Type.Tutorial) {
                AnimationData.Pose(s, "game-over");
            } else {
                AnimationData.Pose(s, world.FailReaction(s, game_world));
            }
        }
        foreach (SpriteChar s in opponents) {
            AnimationData.Pose(s, world.FailReaction(s, game_world));
        }

        if (hit_health) {
            this.combo_banner.game_score.perfect.gameObject.SetActive(false);
            this.perfect = false;
        }

        if (Data.vibration)
            Handheld.Vibrate();

        HitEffect(false);
    }

    /// <summary>
    /// Does nothing once out of bars. The first hit of a full bar resets the display first. For
    /// example, from 6 each hit lowers health by one, and the sixth reaches 0 and drops the bar
    /// from 1 to 0.
    /// </summary>
    public void HitHeroHealth() {
        if (hero_bar_idx <= 0)
            return;

        if (hero_health_idx == hero_health_max)
			hero_health.Reset(new SpriteChar[] { heroes[0] }, hero_bar_idx, hero_health_idx, true, level_idx);
        hero_health_idx--;
        hero_health.SetFill(true, hero_health_max - hero_health_idx, false, true);
        if (hero_health_idx == 0)
            hero_bar_idx--;
    }

    /// <summary>
    /// A wrong swipe costs health, outside tutorials, and shows a red arrow and a short line. Play
    /// stays in Moves unless one of the conditions below sends it to Dialogue.
    /// </summary>
    public void FailMove(State<S> state) {
        Fail(!round.tutorial && Data.game_type != Type.Tutorial);

        failFrame = state.time;

        sounds.PlaySFX("Fail Combo", 1.3f, 0);

        mini_dialogue.gameObject.SetActive(true);
        mini_dialogue.text.text = Data.Instance.Text.misc["fail-move-1"];
        mini_dialogue.text.color = Data.GetColor("DW", false);
        Do.SetPosition(mini_dialogue, 0, -200, true);

        if (!move_arrows.Current.mods.Contains(Move.Mod.Bomb)) {
			reaction_arrow.SetSprite(false, true);
            reaction_arrow.front.GetComponent<Image>().color = new Color(1, 0, 0, 1);
            reaction_arrow.front.GetComponent<MotionColorTarget>().SetTarget(new Color(1, 0, 0, 0));
            reaction_arrow.front.GetComponent<MotionColorTarget>().speed = 0.1f;
			reaction_arrow.transform.localScale = new Vector3(reaction_arrow_scale, reaction_arrow_scale, 1f);
			reaction_arrow.GetComponent<MotionScaleOverTime>().count = 20;
			reaction_arrow.GetComponent<MotionPosTarget>().speed = 0.05F;
			Do.SetPosition(reaction_arrow, 0, arrow_y + 60);
        }

        // With && binding before ||, there are three separate cases: out of bars outside Tutorial;
        // world 1 Story (not a follow-up) at one health or less, which gets the last-chance lines;
        // or a tutorial round whose move has a modifier.
        if (hero_bar_idx <= 0 && Data.game_type != Game.Type.Tutorial ||
            hero_health_idx <= 1 && Data.game_type == Type.Story && !Data.follow_up && Data.world_idx == 1 ||
            round.tutorial && combo.moves[move_idx].mods.Count > 0) {


            move_success = false;
            world.NextMove(game_world);
			state.ChangeState(S.Dialogue);
        }

        sounds.PlayVOWithAll (heroes[0].character.id, "Fail");
    }

    /// <summary>
    /// Used for timeouts and bomb taps. It always ends the attempt and goes to Dialogue. A copy
    /// round also restarts from its first combo.
    /// </summary>
    public void FailToDialogue(State<S> state) {
        move_success = false;

        Fail(!round.tutorial && Data.game_type != Type.Tutorial);

        if (round.copy) {
            combo_idx = 0;
        }

		camera_motion.SetZoom(300f, false, true);
        bomb_time = -1;
        world.NextMove(game_world);
		state.ChangeState(S.Dialogue);
    }

    /// <summary>
    /// Time limit for the current combo. round.combo_time plus a share of it per move (0.5 plain,
    /// 0.75 double, 1 triple) or bomb_time_max per bomb, divided by 30. For example, combo_time 30
    /// with three plain moves gives (30 + 45) / 30 = 2.5.
    /// </summary>
    public float ComboTimeTotal() {
        float ret = round.combo_time;
        foreach (Move m in combo.moves) {
            if (m.mods.Contains(Move.Mod.Bomb)) {
                ret += bomb_time_max;
            } else if (m.mods.Contains(Move.Mod.Double)) {
                ret += round.combo_time * 0.75f;
            } else if (m.mods.Contains(Move.Mod.Triple)) {
                ret += round.combo_time * 1f;
            } else {
                ret += round.combo_time * 0.5f;
            }
        }
        return ret / 30;
    }

    /// <summary>
    /// Lowest time used for rating: 5 per plain move, 7 per double, 9 per triple and bomb_time_max
    /// per bomb, divided by 30. For example, three plain moves give 15 / 30 = 0.5.
    /// </summary>
    public float MinTime() {
        float ret = 0;
        foreach (Move m in combo.moves) {
            if (m.mods.Contains(Move.Mod.Bomb)) {
                ret += bomb_time_max;
            } else if (m.mods.Contains(Move.Mod.Double)) {
                ret += 7;
            } else if (m.mods.Contains(Move.Mod.Triple)) {
                ret += 9;
            } else {
                ret += 5;
            }
        }
        return ret / 30;
    }

    // DIALOGUE

    public void NextDialogue(State<S> state) {
        // Applies the line's codes, then either ends the dialogue by choosing the next state or
        // shows the line in the next dialogue box. Each dialogue list needs a line with end set
        // before its last index, since only that line stops dia_idx from advancing.
        Dialogue dialogue = current_dialogue[dia_idx];

        bool shout = false;
        bool radio = false;
        int face = 0;
        int text_size = 80;
        bool panned = false;
        bool zoomed = false;

        // Each code is a token array whose first entry names the command. Unknown commands are
        // skipped, and bad character or zoom names are only logged.
        foreach (string[] code in dialogue.code) {
            if (code[0] == "pose") {
                if (Data.Instance.Text.characters.ContainsKey(code[1])) {
                    Character character = Data.Instance.Text.characters[code[1]];
                    if (stage_characters.ContainsKey(character)) {
                        int sprite_index;
                        // A numeric pose sets a sprite index directly; any other pose is a named
                        // animation, and "final1" also plays a swipe sound.
                        if (int.TryParse(code[2], out sprite_index)) {
                            Do.SetSpriteIndex(stage_characters[character].GetComponent<SpriteRenderer>(), sprite_index, true);
                        } else {
                            AnimationData.Pose(stage_characters[character], code[2]);
                            if (code[2] == "final1")
                                sounds.PlaySFX("Swipe 3", 1, 0);
                        }
                    } else {
                        Debug.LogError("Invalid pose, character is not on stage: " + code[1]);
                    }
                } else {
                    Debug.LogError("Invalid pose, character does not exist: " + code[1]);
                }
            } else if (code[0] == "face") {
                // Faces are written 1-based in the script and stored 0-based.
                face = int.Parse(code[1]) - 1;
            } else if (code[0] == "zoom") {
                float zoom;
                if (float.TryParse(code[1], out zoom)) {
                    camera_motion.SetZoom(zoom, false);
                } else if (CameraMotion.zoom_labels.ContainsKey(code[1])) {
                    camera_motion.SetZoom(code[1], false);
                } else {
                    Debug.LogError("Invalid zoom choice: " + code[1]);
                }
                zoomed = true;
            } else if (code[0] == "shout") {
                shout = true;
            } else if (code[0] == "radio") {
                radio = true;
            } else if (code[0] == "size") {
                text_size = int.Parse(code[1]);
            } else if (code[0] == "pan") {
                camera_motion.Untarget();
                if (Data.Instance.Text.characters.ContainsKey(code[1]) &&
                    stage_characters.ContainsKey(Data.Instance.Text.characters[code[1]])) {
                    camera_motion.Target(stage_characters[Data.Instance.Text.characters[code[1]]]);
                }
                // A pan value containing ';' is read as "x;y" camera coordinates. For example,
                // "100;-50" moves the camera to (100, -50) with no target.
                int separator = code[1].IndexOf(';');
                if (separator != -1) {
                    camera_motion.Untarget();
                    camera_motion.SetPosition(new Vector3(int.Parse(code[1].Substring(0, separator)), int.Parse(code[1].Substring(separator + 1))));
                }
                panned = true;
            } else if (code[0] == "jump") {
                if (Data.Instance.Text.characters.ContainsKey(code[1])) {
                    Character character = Data.Instance.Text.characters[code[1]];
                    if (stage_characters.ContainsKey(character)) {
                        SpriteChar jumper = stage_characters[character];
                        Vector2 position = Do.GetPosition(jumper);
                        MotionPosJumpTo jump = jumper.GetComponent<MotionPosJumpTo>();
                        if (jump != null) {
                            jump.Reset(position, position, 30, 300f, 0);
                        } else {
                            MotionPosJumpTo.AddTo(jumper.gameObject, position, position, 30, 300f, 0);
                        }
                    } else {
                        Debug.LogError("Invalid pose character does not exist: " + code[1]);
                    }
                } else {
                    Debug.LogError("Invalid pose character does not exist: " + code[1]);
                }
            } else if (code[0] == "sfx") {
                // The remaining tokens are joined with spaces, so ["sfx", "Crowd", "A"] plays
                // "Crowd A".
                string sfx_name = string.Empty;
                for (int i = 1; i < code.Length; i++) {
                    sfx_name += code[i];
                    if (i < code.Length - 1)
                        sfx_name += " ";
                }
                sounds.PlaySFX(sfx_name, 1, 0);
            } else if (code[0] == "vo") {
                sounds.PlayVO(dialogue.speaker.id, code[1]);
            } else if (code[0] == "nod") {
                camera_motion.Nod();
            } else if (code[0] == "notarget") {
                if (camera_motion.HasTarget())
                    camera_motion.Untarget();
                panned = true;
            }
        }

        // After a won round past the first, a line without its own pan or zoom punches in on the
        // speaker. Two lines in a row from the same speaker use "punch2".
        if (!panned && !dialogue.end && round_idx != 0 && move_success) {
            if (!zoomed) {
                camera_motion.SetZoom("punch", false);
                if (dia_idx > 0 && dialogue.speaker == current_dialogue[dia_idx - 1].speaker)
                    camera_motion.SetZoom("punch2", false);
            }
            if (stage_characters.ContainsKey(dialogue.speaker))
                camera_motion.Target(stage_characters[dialogue.speaker]);
        }

        // The end line picks the next state. If the level has the round, play continues (CopyMoves
        // for copy rounds) unless the player lost and has no bars left outside tutorials.
        // Otherwise play goes to the next level, or to ToLoading on the last level or in a
        // follow-up.
        if (dialogue.end) {
            Round next_round = Data.Instance.Level.GetRound(level_idx, round_idx, total_combos);
            if (next_round != null) {
                if (move_success || hero_bar_idx > 0 || Data.game_type == Type.Tutorial || next_round.tutorial) {
                    if (next_round.copy)
                        state.ChangeState(S.CopyMoves);
                    else
                        state.ChangeState(S.Moves);
                } else {
                    state.ChangeState(S.GameOver);
                }
            } else if (level_idx < world.total_levels - 1 && !Data.follow_up) {
                level_idx++;
                round_idx = 0;
                state.ChangeState(S.LevelSetUp);
            } else {
                state.ChangeState(S.ToLoading);
            }
            return;
        }

        // first line of each speaker plays a voice clip
        if (!characters_spoken.Contains(dialogue.speaker.id)) {
            // A hero speaker plays "Win" after a success and "Fail" after a fail; an opponent is
            // the reverse. A speaker not on stage always plays "Win".
            bool on_stage = false;
            foreach (KeyValuePair<Character, SpriteChar> pair in stage_characters) {
                if (dialogue.speaker.id == pair.Key.id) {
                    if (move_success && pair.Value.type == SpriteChar.Type.Hero ||
                        !move_success && pair.Value.type == SpriteChar.Type.Opponent) {
                        sounds.PlayVOWithAll(dialogue.speaker.id, "Win");
                    } else {
                        sounds.PlayVOWithAll(dialogue.speaker.id, "Fail");
                    }
                    on_stage = true;
                }
            }
            if (!on_stage)
                sounds.PlayVOWithAll(dialogue.speaker.id, "Win");
            characters_spoken.Add(dialogue.speaker.id);
        }

        // Boxes are used in turn as 1, 2, 0, 1… The box used for the previous line is marked as
        // previous, and from the third line on, the box from two lines back is told to exit.
        cur_dia_box++;
        if (cur_dia_box >= num_dia_boxes)
            cur_dia_box = 0;

        DiaBox box = dialogue_boxes[cur_dia_box];
        if (dia_idx > 0)
            dialogue_boxes[Do.Mod(cur_dia_box - 1, num_dia_boxes)].MakePrevious();

        // Speakers default to the hero side; on-stage opponents and the speakers "BOX" and "SHA"
        // go on the other side.
        bool hero_side = true;
        if (stage_characters.ContainsKey(dialogue.speaker))
            hero_side = stage_characters[dialogue.speaker].type == SpriteChar.Type.Hero;
        if (dialogue.speaker.id == "BOX" || dialogue.speaker.id == "SHA")
            hero_side = false;

        box.Init(dialogue, hero_side, shout, radio, face, text_size);

        if (dia_idx > 1)
            dialogue_boxes[Do.Mod(cur_dia_box - 2, num_dia_boxes)].Exit();

        sounds.PlaySFX("Pop", 0.6f, 0);
        dia_idx++;
    }

    // QUICK SET UP COMBO

    public void InitCombo() {

        // Lays out the combo on the arrow strip, sets the speed rating bounds, starts a bomb
        // counter if the first move is a bomb, labels the banner and plays the combo voice line.
        combo = round.combos[combo_idx];
        move_idx = 0;
        this.world.SetupCombo(game_world);

        for (int i = 0; i < combo.moves.Count && i < move_arrows.Count; i++) {
            move_arrows.Offset(i).SetMove(combo.moves[i], false);
        }

        for (int i = 0; i < move_arrows.Count; i++) {
            if (i < combo.moves.Count) {
                // Arrows for real moves enter at 786 + 500·i and settle at arrow_x + 500·i. For
                // example, arrow 1 enters at 1286 and settles at 620, or -1286 and -620 when
                // flipped. Spare arrows stay parked off-screen.
                Do.SetPosition(move_arrows.Offset(i), (786 + (i * 500)) * (round.flipped ? -1 : 1), arrow_y);
                move_arrows.Offset(i).GetComponent<MotionPosTarget>().target = new Vector3((arrow_x + (i * 500)) * (round.flipped ? -1 : 1), arrow_y);
            } else {
                Do.SetPosition(move_arrows.Offset(i), (1472 + (i * 500)) * (round.flipped ? -1 : 1), arrow_y);
                move_arrows.Offset(i).GetComponent<MotionPosTarget>().target = new Vector3((1472 + (i * 500)) * (round.flipped ? -1 : 1), arrow_y);
            }
        }

		move_arrows.Current.transform.localScale += new Vector3(1.6f, 1.6f);
        move_arrows.Current.SetCurrent(true);
		move_arrows.Current.glow.color = world.Action(Data.game_type, level_idx) ? UIMoveArrow.action_colors[Data.world_idx-1]  : Color.white;
		move_arrows.Current.make_small.count += 4;
		if (world.ShowMoveLabels(Data.game_type, level_idx, round_idx, combo_idx) && !Data.follow_up)
			move_arrows.Current.SetDescription();
		if (move_arrows.Current.mods.Contains(Move.Mod.Bomb))
			no_tap_icon.Show();


        combo_time = 0;

        // For example, with MinTime 0.5 and total 2.5: bound 0 is 0.2, bound 1 is min(0.3, 0.6) =
        // 0.3, bound 2 is min(0.6, 0.75) = 0.6, and bound 3 is max(1.5/2.5, 1 - 0.4/2) = max(0.6,
        // 0.8) = 0.8.
        speed_ratings[0] = MinTime() / ComboTimeTotal();
        speed_ratings[1] = Math.Min(speed_ratings[0] + 0.1f, 0.6f);
        speed_ratings[2] = Math.Min(speed_ratings[0] + 0.4f, 0.75f);
        speed_ratings[3] = Math.Max((ComboTimeTotal() - 1) / ComboTimeTotal(), 1 - (1 - speed_ratings[2]) / 2f);

        if (round.flipped && !camera_motion.flipped)
            camera_motion.Flip();

        if (combo.moves[move_idx].mods.Contains(Move.Mod.Bomb)) {
            bomb_time = 0;
        }

        // Copy rounds after the third and every copy round in Challenge hide the combo name.
        if (round.copy && (round_idx > 2 || Data.game_type == Type.Challenge)) {
            combo_banner.SetCombo("???");
        } else {
			combo_banner.SetCombo(combo, round.timed);
            if (Data.world_idx == 2 && level_idx == 6 && combo.type == Combo.CUSTOM) {
                combo_banner.SetCombo("Dodge The Missile!");
            }
        }

		combo_banner.game_score.HideBonuses();

        this.total_combos++;

        if (!world.Action(Data.game_type, level_idx))
			camera_motion.SetZoom(800, false);

        // Combo voice lines play for normal rounds and early non-Challenge copy rounds, in Story,
        // Tutorial and world 1 Challenge. The flag picks the alternate set for world 1 follow-ups
        // and world 5 Challenge.
        if (!round.copy || (round_idx <= 2 && Data.game_type != Type.Challenge)) {
            if (Data.game_type == Type.Story ||
                Data.game_type == Type.Tutorial ||
                 Data.game_type == Type.Challenge && Data.world_idx == 1) {
                bool other_game_mode = (Data.game_type == Type.Story && 
                                        Data.follow_up && 
                                        Data.world_idx == 1) ||
                                       (Data.game_type == Type.Challenge && 
                                        Data.world_idx == 5);
                sounds.PlayComboVO(combo.type, combo.special, other_game_mode);
            }
        }
    }

    public void InitCopyCombo() {
        // The opponent's version of InitCombo: arrows are laid out without flipping, and there is
        // no bomb counter, rating bounds or banner hiding.
        combo = round.combos[combo_idx];
        move_idx = 0;

        for (int i = 0; i < combo.moves.Count && i < move_arrows.Count; i++) {
            move_arrows.Offset(i).SetMove(combo.moves[i], true);
        }

        for (int i = 0; i < move_arrows.Count; i++) {
            if (i < combo.moves.Count) {
                Do.SetPosition(move_arrows.Offset(i), 786 + (i * 500), arrow_y);
                move_arrows.Offset(i).GetComponent<MotionPosTarget>().target = new Vector3(arrow_x + (i * 500), arrow_y);
            } else {
                Do.SetPosition(move_arrows.Offset(i), 1472 + (i * 500), arrow_y);
                move_arrows.Offset(i).GetComponent<MotionPosTarget>().target = new Vector3(1472 + (i * 500), arrow_y);
            }
        }

		camera_motion.SetZoom(800, false);
		combo_time = 0;
		combo_banner.SetCombo(combo, round.timed);
		sounds.PlayComboVO(combo.type, combo.special, Data.game_type == Type.Story);
    }

    // FINISH COMBO

    public void FinishCombo(State<S> state) {
        // Sends the faces earned by the combo to the viewers counter, where each adds a viewer on
        // arrival.
        for (int i = 0; i < reaction_faces.Count; i++) {
            if (reaction_faces[i].gameObject.activeInHierarchy) {
                reaction_faces[i].GetComponent<MotionPosTarget>().target = viewers_pos;
                reaction_faces[i].GetComponent<MotionScaleTarget>().target = new Vector3(0.3f, 0.3f);
            }
        }

        // A finished round goes to its closing dialogue if the level has one for the new round
        // index, otherwise straight to the next level. Challenge always goes to Dialogue. An
        // unfinished round starts its next combo.
        if (combo_idx >= round.combos.Count) {
            camera_motion.SetShake(8);
            round_idx++;
            if (Data.game_type != Type.Challenge) {
                if (Data.story.GetLevelDialogue (Data.world_idx, level_idx, round_idx) != null) {
                    state.ChangeState(S.Dialogue);
                } else {
                    level_idx++;
                    round_idx = 0;
                    state.ChangeState (S.LevelSetUp);
                }
            } else {
                state.ChangeState (S.Dialogue);
            }
        } else {
            if (combo.type != Combo.CUSTOM)
                AnimationData.Pose(heroes[0], "idle");
            InitCombo();
        }
    }

    public void HitEffect(bool opponent) {
        hit_effect.gameObject.SetActive(true);
        hit_effect.Start();

        // The hit flash appears above the target's head: 150 + height·300 units up, for example
        // 450 for a height of 1. It is mirrored for the hero.
        if (opponent && opponents.Length > 0) {
            hit_effect.transform.localScale = new Vector3(1.5f, 1.5f);
            Do.SetPosition(hit_effect, Do.GetPosition(opponents[0]) + new Vector3(0, 150 + (Data.GetHeight(opponents[0].character.id) * 300)));
        } else if (heroes.Length > 0) {
            hit_effect.transform.localScale = new Vector3(-1.5f, 1.5f);
            Do.SetPosition(hit_effect, Do.GetPosition(heroes[0]) + new Vector3(0, 150 + (Data.GetHeight(heroes[0].character.id) * 300)));
        }

        camera_motion.SetShake(12);
    }

    /// <summary>
    /// Handles a correct swipe, a survived bomb or a bomb timeout. It poses the cast, flashes the
    /// reaction arrow and advances the move when the arrow reports the move done. At the end of a
    /// combo it rates the speed and awards viewers; otherwise it rotates the arrow strip to the
    /// next move.
    /// </summary>
    public void SucceedMove(State<S> state) {
        move_success = true;

		move_arrows.Current.Hit();

        move_change = move_arrows.Current.NextMove();

        mini_dialogue.gameObject.SetActive(false);

        world.NextMove(game_world);

        // ANIMATIONS

        if (!combo.moves[move_idx].mods.Contains(Move.Mod.Bomb)) {
			// The final move of a non-custom combo plays the combo pose. Other moves play the
			// move's pose, and in custom combos that happens only for "DW" or "RDW" leads before
			// the last move or when the world allows a final pose.
			if (combo.type != Combo.CUSTOM && move_idx == combo.moves.Count - 1 && move_change) {
				AnimationData.PoseCombo(heroes[0], combo.type);
				heroes[0].MoveScale(-1);
			} else if (combo.type != Combo.CUSTOM 
				|| ((move_idx < combo.moves.Count-1 || world.ActionFinalPose) && (heroes[0].character.id == "DW" || heroes[0].character.id == "RDW"))) {
                AnimationData.Pose (heroes[0], AnimationData.moves [combo.moves [move_idx].type]);
				heroes[0].MoveScale(combo.moves[move_idx].type);
            }
        }

		if (!world.Action(Data.game_type, level_idx)) {
	        for (int i = 1; i < heroes.Length; i++) {
				AnimationData.Pose(heroes[i], "idle");
	        }
        }
        // At the end of a combo the other characters react: round reactions after the last combo,
        // combo reactions otherwise. The first move of a combo resets opponents to idle.
        if (move_idx >= combo.moves.Count - 1 && move_change) {
            if (combo_idx >= round.combos.Count-1) {
		        for (int i = 1; i < heroes.Length; i++) {
					AnimationData.Pose (heroes [i], world.RoundReaction (heroes [i], game_world));
				}
				foreach (SpriteChar s in opponents) {
					AnimationData.Pose (s, world.RoundReaction (s, game_world));
				}
            } else {
		        for (int i = 1; i < heroes.Length; i++) {
					AnimationData.Pose (heroes [i], world.ComboReaction(heroes [i], game_world));
				}
				foreach (SpriteChar s in opponents) {
					AnimationData.Pose (s, world.ComboReaction(s, game_world));
				}
            }
        } else if (move_idx == 0) {
            foreach (SpriteChar s in opponents) {
                AnimationData.Pose (s, "idle");
            }
        }
        camera_motion.SetShake (7);
		if (world.Action(Data.game_type, level_idx)) {
			if (camera_motion.GetZoom() >= 1000)
            	this.camera_motion.SetZoom (-5f, false, true);
		} else {
			if (camera_motion.GetZoom() >= 900)
            	this.camera_motion.SetZoom (-10f, false, true);
		}

		if (move_arrows.Current.mods.Contains(Move.Mod.Bomb)) {
			no_tap_icon.Hide();
		} else {
			reaction_arrow.type = move_arrows.Current.type;
			reaction_arrow.mods.Clear();
			reaction_arrow.SetSprite(false, true);
			reaction_arrow.front.color = new Color(0.9f, 1, 1, 1);
			reaction_arrow.transform.localScale = new Vector3(reaction_arrow_scale, reaction_arrow_scale, 1f);
			reaction_arrow.GetComponent<MotionScaleOverTime>().count = 20;
			reaction_arrow.front.GetComponent<MotionColorTarget>().SetTarget(new Color(0.7f, 1f, 1f, 0));
			reaction_arrow.front.GetComponent<MotionColorTarget>().speed = 0.2f;
			reaction_arrow.GetComponent<MotionPosTarget>().speed = 0.1F;
			Do.SetPosition(reaction_arrow, 0, arrow_y + 60);
        }

		bottom_static.SetTempColor(Do.GetColor("ca7fff"));

        if (move_change) {
            move_idx++;
        }

        bomb_time = -1;
        // The combo is complete once move_idx passes the last move. Timed non-tutorial rounds are
        // rated and scored; other rounds clear the rating.
        if (move_idx >= combo.moves.Count) {

            // the PERFECT
            if (round.timed && Data.game_type != Type.Tutorial) {
                // The rating from 0 to 4 sets how many reaction faces fly out. For example, 3
                // faces line up at x 100, -100 and -300.
                int rating = SpeedRating();
                int num_faces = ScoreData.Combo(rating);

				for (int i = 0; i < num_faces; i++) {
	                reaction_faces[i].gameObject.SetActive(true);
					reaction_faces[i].Set(rating);
					Do.SetPosition(reaction_faces[i], -368, -1296);
                    reaction_faces[i].GetComponent<MotionPosTarget>().target = new Vector3((num_faces / 2f - i - 1) * 200, reaction_y);
                    reaction_faces[i].GetComponent<MotionScaleTarget>().target = Vector3.one;
					reaction_faces[i].transform.localScale = new Vector3(0.1f, 0.1f);
				}

                // EXCITING CROWD CHANT
                if (rating == 0) { // exciting
                    // Consecutive combos rated 0 chant "Crowd C", then "Crowd B", then "Crowd A"
                    // from the third on.
                    if (exciting_chain == 0) { 
                        sounds.PlaySFX("Crowd C", 0.5f, 0); }
                    else if (exciting_chain == 1) { 
                        sounds.PlaySFX("Crowd B", 0.5f, 0); }
                    else { 
                        sounds.PlaySFX("Crowd A", 0.5f, 0); }
                    exciting_chain++;
                    very_or_exciting = true;
                } else if (rating == 1) { // very
                    sounds.PlaySFX("Crowd D", 0.5f, 0); 
                    exciting_chain = 0;
                    very_or_exciting = true;
                } else { // great
                    if (rating == 2 && very_or_exciting)
                        sounds.PlaySFX("Crowd F", 0.5f, 0); 
                    exciting_chain = 0;
                    very_or_exciting = false;
                }

                combo_banner.SetRating(rating);
                streak++;

                int streak_bonus = ScoreData.StreakScore(streak);

                if (streak_bonus > 0) {
                    combo_banner.game_score.SetStreak(streak_bonus);
                }

                // A pause during the combo costs ScoreData.Combo(1) viewers if the rating was 0 or
                // 1. The flag is kept across combos of copy rounds.
                int pause_penalty = 0;
                if (paused_this_combo) {
                    if (rating < 2) {
                        pause_penalty = ScoreData.Combo(1);
                        combo_banner.game_score.SetPause(pause_penalty);
                    }
                    if (!round.copy)
                        paused_this_combo = false;
                }

                // The faces' viewers are subtracted from the display because each face adds its
                // own viewer on arrival at viewers_pos.
                level_score += streak_bonus + num_faces - pause_penalty;
                combo_banner.game_score.SetViewers(score + level_score - num_faces);
            } else {
                combo_banner.SetRating(null);
            }

            sounds.PlaySFX ("Combo " + round.combos[combo_idx].type, 1, 0);

            if (!world.Action(Data.game_type, level_idx) && Data.game_type != Game.Type.Tutorial)
                sounds.PlaySFX("Hit Opponent", 1, 0); 

            combo_idx++;
            camera_motion.SetShake(4);

            bottom_static.SetTempColor(Do.GetColor("ffffff"));

            // combo pose timer
            combo_pose_timer = world.ComboPoseTime(Data.game_type, level_idx, round_idx);

            // MOVE FACES ///////////////////////////////
            foreach (UIMoveArrow m in move_arrows.list) {
                // Arrows still on screen are pushed 2944 units further toward the exit side,
                // mirrored for flipped rounds.
                if (round.flipped ? (Do.GetPosition(m).x > -736) : (Do.GetPosition(m).x < 736))
                    m.GetComponent<MotionPosTarget>().target.x += -2944 * (round.flipped ? -1 : 1);
            }

            // The opponent bar fills per combo, and the last combo of the round also hits the node
            // for the current bar.
            if (this.opponent_health.isActiveAndEnabled) {
                this.opponent_health.SetFill(false, combo_idx, false, combo_idx > 0);
                if (combo_idx >= round.combos.Count) {
                    this.opponent_health.HitNode(this.opponent_bar_idx);
                }
            }

			if (this.opponents.Length > 0 && !world.Action(Data.game_type, level_idx)) {
                HitEffect(true);
            }

			if (!world.Action(Data.game_type, level_idx)) {
				camera_motion.SetZoom ("wide", false);
			}

        } else {

            // The just-hit arrow shrinks, and the next becomes current and large with its glow,
            // label and no-tap icon as needed.
            if (move_change) {
                move_arrows.Current.MakeSmall();
                move_arrows.Current.SetCurrent(false);
                move_arrows.Next();
				move_arrows.Current.MakeBig();
				move_arrows.Current.SetCurrent(true);

				move_arrows.Current.glow.color = world.Action(Data.game_type, level_idx) ? UIMoveArrow.action_colors[Data.world_idx-1]  : Color.white;
				
                if (world.ShowMoveLabels(Data.game_type, level_idx, round_idx, combo_idx) && !Data.follow_up) {
                    move_arrows.Current.SetDescription();
                }
				if (move_arrows.Current.mods.Contains(Move.Mod.Bomb))
					no_tap_icon.Show();

                // Slots beyond the remaining moves (1 to 2 ahead) are parked at 1472. Slots
                // holding upcoming moves return to the right side if they are on the exit side,
                // then head to arrow_x + 500·i. The last one or two slots, which hold hit arrows,
                // snap off-screen right.
                for (int i = 0; i < move_arrows.Count; i++) {

                    if (i > combo.moves.Count - 1 - move_idx && i > 0 && i <= 2) {
                        move_arrows.Offset(i).GetComponent<MotionPosTarget>().target = new Vector3(1472 * (round.flipped ? -1 : 1), arrow_y);
                    } else if (i < move_arrows.Count - Math.Min(2, move_idx)) {
						if ((!round.flipped && Do.GetPosition(move_arrows.Offset(i)).x < 0) ||
							(round.flipped && Do.GetPosition(move_arrows.Offset(i)).x > 0))
	                        Do.SetPosition(move_arrows.Offset(i), 1472 * (round.flipped ? -1 : 1), arrow_y);
                        move_arrows.Offset(i).GetComponent<MotionPosTarget>().target = new Vector3((arrow_x + (i * 500)) * (round.flipped ? -1 : 1), arrow_y);
                    } else {
                        move_arrows.Offset(i).GetComponent<MotionPosTarget>().target = new Vector3(1472 * (round.flipped ? -1 : 1), arrow_y);
                        Do.SetPosition(move_arrows.Offset(i), 1472 * (round.flipped ? -1 : 1), arrow_y);
                    }
                }

                // 3rd move
                if (move_idx + 2 < combo.moves.Count) {
                    move_arrows.Offset(2).SetMove(combo.moves[move_idx + 2], false);
                }

                // reset fail overlay
                Do.SetPosition(move_arrows.Offset(-3), 1472 * (round.flipped ? -1 : 1), arrow_y);
            }
            // A bomb as the next move starts its counter.
            if (combo.moves[move_idx].mods.Contains(Move.Mod.Bomb)) {
                bomb_time = 0;
            }
        }

        // The swipe sound uses the move just finished, which is move_idx - 1 after an advance.
        if (move_change) {
            sounds.PlaySFX ("Swipe " + combo.moves [move_idx - 1].type, 1, 0);
        } else {
            sounds.PlaySFX ("Swipe " + combo.moves [move_idx].type, 1, 0);
        }
    }

    /// <summary>
    /// Plays one demonstrated move for the opponent: it poses, shakes, advances move_idx and, at
    /// the end of a combo, starts the pose countdown and clears the strip. Otherwise it rotates the
    /// arrows as SucceedMove does.
    /// </summary>
    public void CopyMove(State<S> state) {
		move_arrows.Current.Hit();

        if (move_idx < combo.moves.Count - 1) {
			AnimationData.Pose (opponents[0], AnimationData.moves [combo.moves [move_idx].type]);
			opponents [0].MoveScale (combo.moves [move_idx].type);
		} else if (combo.type != Combo.CUSTOM) {
            AnimationData.PoseCombo (opponents[0], combo.type);
			opponents[0].MoveScale(-1);
        }

        camera_motion.SetShake(7);
        if (camera_motion.GetZoom() >= 830) {
            this.camera_motion.SetZoom(camera_motion.GetZoom() - 10f, false);
        }

        bottom_static.SetTempColor(Do.GetColor("330066"));

		// END OF COMBO
        move_idx++;
        if (move_idx >= combo.moves.Count) {
            sounds.PlaySFX ("Combo " + round.combos [combo_idx].type, 1, 0);
            combo_idx++;
            camera_motion.SetShake(4);

            bottom_static.SetTempColor(Do.GetColor("8918EEFE"));

            // combo pose timer
            combo_pose_timer = world.ComboPoseTime(Data.game_type, level_idx, round_idx);

            foreach (UIMoveArrow m in move_arrows.list) {
                if (Do.GetPosition(m).x < 736) {
                    m.GetComponent<MotionPosTarget>().target.x += -2944;
                }
            }

            this.camera_motion.SetZoom("wide", false);

		// NEXT MOVE
        } else {
            move_arrows.Current.MakeSmall();
            move_arrows.Next();
            move_arrows.Current.MakeBig();

            for (int i = 0; i < move_arrows.Count; i++) {

                if (i > combo.moves.Count - 1 - move_idx && i > 0 && i <= 2) {
                    move_arrows.Offset(i).GetComponent<MotionPosTarget>().target = new Vector3(1472, arrow_y);
                } else if (i < move_arrows.Count - Math.Min(2, move_idx)) {
                    if (Do.GetPosition(move_arrows.Offset(i)).x < 0) Do.SetPosition(move_arrows.Offset(i), 1472, arrow_y);
                    move_arrows.Offset(i).GetComponent<MotionPosTarget>().target = new Vector3(arrow_x + (i * 500), arrow_y);
                } else {
                    // Unlike SucceedMove, the last slots slide left past the current arrow. For
                    // example, slot 4 targets 120 - 500 = -380.
                    move_arrows.Offset(i).GetComponent<MotionPosTarget>().target = new Vector3(arrow_x + ((i - move_arrows.Count) * 500), arrow_y);
                }

            }

            // 3rd move
            if (move_idx + 2 < combo.moves.Count) {
                move_arrows.Offset(2).SetMove(combo.moves[move_idx + 2], true);
            }

            Do.SetPosition(move_arrows.Offset(-3), 1472, arrow_y);
        }

        sounds.PlaySFX ("Swipe " + combo.moves [move_idx - 1].type, 1, 0);
    }

    // Others

    public void OnApplicationPause(bool appPaused) {
        // Unity calls this with false when the app resumes, so returning to the game during play
        // queues a pause if it is not already paused.
        if (game_state.value != S.ToLoading &&
            game_state.value != S.FromLoading &&
            game_state.value != S.GameOver &&
            !paused &&
            !appPaused) {
            PauseToggle(game_state);
        }
    }

    /// <summary>
    /// Only queues the toggle; Update applies a pause and LateUpdate applies an unpause.
    /// </summary>
    public void PauseToggle(State<S> state) {
        pause_toggle = true;
    }

    /// <summary>
    /// Flips paused and brings the pause menu to the front. Pausing or unpausing during Moves or
    /// CopyMoves marks the combo as paused and ends the streak.
    /// </summary>
    void ActualPauseToggle(State<S> state) {
        paused = !paused;
        pause_menu.transform.SetAsLastSibling();
        pause_menu.gameObject.SetActive(paused);
        if (paused)
            pause_menu.Enter();
        if (state.value == S.Moves || state.value == S.CopyMoves) {
            paused_this_combo = true;
            streak = 0;
        }

        pause_toggle = false;
    }

    /// <summary>
    /// Restarts the current level after a game over: it drops the level's viewers, destroys the
    /// cast and nulls transition_chars so LevelSetUp rebuilds everything. From level 1 on, when
    /// more than 177 s have passed since the last ad, it shows an ad instead and waits for play to
    /// be pressed again.
    /// </summary>
    public void Continue(State<S> state) {
        round_idx = 0;
        combo_idx = 0;

        level_score = 0;
        hero_health_idx = hero_health_max;

        move_success = true;

        stage_characters.Clear();
        Do.DestroyArray(heroes);
        Do.DestroyArray(opponents);
        transition_chars = null;

		sounds.music.Stop();

        if (level_idx > 0 && 
            (Time.realtimeSinceStartup - Data.timeOfLastAd) > 177) {
            WatchAd();
        } else {
            state.ChangeState(S.LevelSetUp);
        }

    }

    /// <summary>
    /// Stamps Data.timeOfLastAd at request time; the 177 s and 179 s checks elsewhere measure from
    /// this stamp.
    /// </summary>
    public void WatchAd() {
		Data.adIsBeingWatched = true;
        sounds.music.Stop();
        game_over.ShowDynamite();
        FreeWheelController.instance.RequestPrerollAd();
        Data.timeOfLastAd = Time.realtimeSinceStartup;
    }
    /// <summary>
    /// Called when an ad ends and also directly when no ad is due. In Challenge it opens the
    /// results, or restarts the game after the results play button. In other modes it shows the
    /// game over buttons and music.
    /// </summary>
    public void EndAd() {
		Data.adIsBeingWatched = false;

		if (Data.game_type == Game.Type.Challenge) {
            if (!waited_too_long_ad) {
                results.gameObject.SetActive(true);
                sounds.music.StartSong("00 Leaderboard", 0.5F);
            } else {
                waited_too_long_ad = false;
                Main.StartGame(Data.game_type, Data.world_idx, false);
            }
        } else {
            game_over.ShowButtons();
            sounds.music.StartSong("00 Game Over", 0.5F);
        }
    }
    /// <summary>
    /// Counts fully played ads; the total adds bonus viewers through ScoreData.Ad at the end of the
    /// run.
    /// </summary>
    public void AdBonus() {
        ads_watched++;
    }

    /// <summary>
    /// Builds a new snapshot on every access: the indices and flags are copied at that moment, and
    /// the character arrays and round are shared references. Assigning an int field on the snapshot
    /// does not change the field here.
    /// </summary>
    private GameWorld game_world {
        get {
            return new GameWorld() {
                state = this.game_state,
				canvas = this.ui_canvas.transform,
				chars = transition_chars,
                heroes = heroes,
                opponents = opponents,
                level_idx = level_idx,
                round_idx = round_idx,
                combo_idx = combo_idx,
                move_idx = move_idx,
                move_success = move_success,
                fail_type = fail_type,
                move_change = move_change,
                dia_idx = dia_idx,
                hero_health_idx = hero_health_idx,
                opponent_hearts_idx = opponent_bar_idx,
                fresh = fresh,
                round = round,
                mid_world_start = mid_world_start
            };
        }
    }
}
