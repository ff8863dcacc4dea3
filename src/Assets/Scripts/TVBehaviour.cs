/*
 * Runs the TV news cutscene shown before and after a level. A two-state machine plays dialogue
 * lines through a ring of three dialogue boxes and the TV banner, then loads the next scene. For
 * the intro it builds the canvas, TV, boxes and pause UI and keeps the canvas alive across scene
 * loads; for the outro it finds those same objects again by name. Touches reach Cutscene__Input
 * through GameInput, and each accepted touch calls NextDialogue, which reads each line's codes to
 * drive slides, voice, sound and TV effects. Pause requests are only flagged and then applied in
 * LateUpdate, and after the outro an ad may play before the Main scene loads.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Newtonsoft.Json.Linq;

public class TVBehaviour : SceneBehaviour
{
    public UITV tv;
    public GameObject tap_to_continue;
    public GameObject tap;
    /// <summary>
    /// Character portraits are created only for the intro of world 4 when not a follow-up, so they
    /// can be null outside that case.
    /// </summary>
    Image char1, char2;
    /// <summary>
    /// Size of the dialogue box ring; NextDialogue wraps cur_dia_box at this count.
    /// </summary>
    private static int num_dia_boxes = 3;
    /// <summary>
    /// Ring slot used by the latest dialogue line; it is advanced before use, so the first line
    /// goes into box 1.
    /// </summary>
    int cur_dia_box = 0;
    public List<DiaBox> dialogue_boxes = new List<DiaBox> ();
    public List<Dialogue> dialogue;
    /// <summary>
    /// Index of the next dialogue entry to show; it steps past every entry, including those routed
    /// to the TV banner.
    /// </summary>
    public int dia_idx;
    /// <summary>
    /// Number of entries shown on the TV banner, so dia_idx - tv_total counts the lines that went
    /// into dialogue boxes.
    /// </summary>
    public int tv_total;

    public static float pause_button_y = 1160f;
    /// <summary>
    /// Touches with y at or above this value, in TouchInput's 2592-high space, do not advance
    /// dialogue.
    /// </summary>
    public static float pause_y = 2350f;

    bool paused = false;
    /// <summary>
    /// Set by PauseToggle and consumed in LateUpdate, so several requests in one frame flip the
    /// pause only once.
    /// </summary>
    bool pause_toggle = false;
    Image pause_button;
    PauseMenu pause_menu;

    /// <summary>
    /// Ensures the outro requests at most one ad.
    /// </summary>
    bool showed_ad;
    /// <summary>
    /// Spinner shown while an ad is requested.
    /// </summary>
    Image loading_ad;

    Image watch_okko;

    public Sounds sounds;

    public enum S {Cutscene, LoadScene};
    public State<S> tv_state;

    void Start() 
    {
        sounds = GameObject.Find("Sounds").GetComponent<Sounds>();

        // Cutscene runs first; each state supplies the init, update, exit and touch handlers that
        // the state object calls.
        tv_state = new State<S>(S.Cutscene, new Dictionary<S, State<S>.StateFunctions>() {
            {S.Cutscene, new State<S>.StateFunctions(){
                init = Cutscene__Init, update = Cutscene__Update, exit = Cutscene__Exit, touch_input = Cutscene__Input
            }},
            {S.LoadScene, new State<S>.StateFunctions(){
                init = LoadScene__Init, update = LoadScene__Update, exit = LoadScene__Exit, touch_input = LoadScene__Input
            }}
        });

		// The spinner is built hidden; LoadScene__Update turns it on only when an ad is requested.
		loading_ad = Do.CreateImage(transform, LoadSprites.Load(LoadSprites.UIALL, "loading"), 100, 100);
		loading_ad.transform.localPosition = new Vector3(0, 840);
		MotionRotateOverTime.AddTo(loading_ad.gameObject, 10, 1, -1, 0);
		loading_ad.gameObject.SetActive(false);

		// The end of an ad loads the Main scene, and a fully played ad grants the bonus.
		FreeWheelController.instance.showEnded.AddListener(EndAd);
		FreeWheelController.instance.showPlayedFine.AddListener(AdBonus);

		LoadSprites.UpdateUIMode(false);
    }

	void OnDestroy()
	{
		// Removing the listeners stops the shared ad controller from calling into this component
		// after it is destroyed.
		FreeWheelController.instance.showEnded.RemoveListener(EndAd);
		FreeWheelController.instance.showPlayedFine.RemoveListener(AdBonus);
	}

    /// <summary>
    /// Works off state.time: the intro acts at times 0, 1 and 21 and returns true only at 21. The
    /// outro does all its setup in one call, shows the first line and returns true. Any other scene
    /// name returns false.
    /// </summary>
    public bool Cutscene__Init(State<S> state) {
        switch (Data.loading_scene) {
            case "intro":
                switch (state.time) {
                    case 0:
                        sounds.music.ResetSongs();
                        sounds.music.AddSong(new Song("00 News Report", false, false, 0));
                        sounds.music.StartSong("00 News Report", 0.5f);
                        break;
                    case 1:
                        // Keeps the canvas, with the TV, boxes and pause menu on it, alive through
                        // scene loads so the outro can find them again by name.
                        DontDestroyOnLoad(ui_canvas);
                        tv = UITV.NewTV(ui_canvas.transform, Data.Instance.Text.misc["loading"]);
                        tv.LoadTVScenes();
                        Do.SetPosition(tv, 0, 400, false);
                        MotionColorTarget.AddTo(tv.tv_slide.gameObject, new Color(1, 1, 1, 0), .2f, 1);
                        // Portraits exist only for world 4 outside a follow-up; they start away
                        // from their targets and slide in.
                        if (!Data.follow_up && Data.world_idx == 4) {
                            char1 = Do.CreateImage(ui_canvas.transform, Do.GetSprite("UI/TV DAR SHA", 0), 600, 1200);
                            char1.name = "Char 1";
                            char1.GetComponent<RectTransform>().pivot = new Vector2(0,0);
                            MotionPosTarget.AddTo(char1.gameObject, new Vector3(-756, -1316), .3f, true);
                            Do.SetPosition(char1, -1280-56, -1280-36);
                            MotionPosShake.AddTo(char1.gameObject, 0, 0, .9f, 0);
                            
                            char2 = Do.CreateImage(ui_canvas.transform, Do.GetSprite("UI/TV DAR SHA", 1), 600, 1200);
                            char2.name = "Char 2";
                            char2.GetComponent<RectTransform>().pivot = new Vector2(1,0);
                            MotionPosTarget.AddTo(char2.gameObject, new Vector3(756, -1316), .3f, true);
                            Do.SetPosition(char2, 1280+56, -1280-36);
                            MotionPosShake.AddTo(char2.gameObject, 0, 0, .9f, 0);
                        }
                        // Boxes are named "Dialogue 0" to "Dialogue 2" so the outro can look them
                        // up.
                        for (int i=0; i<num_dia_boxes; i++) {
                            DiaBox db = new GameObject().AddComponent<DiaBox> ();
                            db.Setup(ui_canvas.transform);
                            db.name = "Dialogue "+i;
                            dialogue_boxes.Add(db);
                        }
                        Data.Instance.UpdateStoryData();
                        // Story scenes take this world's cutscene lines. Challenges use two fixed
                        // lines whose keys include the world index; for example, world 2 gives
                        // "challenge-2-intro-0" and "challenge-2-intro-1". Other game types leave
                        // dialogue unset here.
                        if (Data.game_type == Game.Type.Story) dialogue = Data.story.GetCutsceneDialogue(Data.world_idx, Data.loading_scene);
                        else if (Data.game_type == Game.Type.Challenge) {
                            dialogue = Data.Instance.Text.MiscDialogue("DW", new string[]{"challenge-"+Data.world_idx+"-intro-0", "challenge-"+Data.world_idx+"-intro-1"});
                        }

                        sounds.AddChars(World.vo[Data.world_idx]);

                        tap_to_continue = UITextBox.New(ui_canvas.transform, Data.Instance.Text.misc["tap-to-continue"], 800, 400, 100, "Lakefont", FontStyle.Normal, TextAnchor.MiddleCenter, Color.white, new Color(0,0,0,0)).gameObject;
                        Do.SetPosition(tap_to_continue.transform, 0, -2592);
                        MotionPosTarget.AddTo(tap_to_continue, new Vector3(0, -2592), .2f, true);

                        tap = UIMoveArrow.New(tap_to_continue.transform).gameObject;
                        tap.GetComponent<UIMoveArrow>().SetMove(new Move(Move.Type.Right), false);
                        tap.transform.localPosition = new Vector3(0, -2592);
                        tap.transform.localScale = new Vector3(.5f, .5f);
                        tap.GetComponent<MotionPosTarget>().speed = 0;

                        // Transparent hit area for the pause icon; its click only flags a toggle.
                        pause_button = Do.CreateImage(ui_canvas.transform, new Color(1, 1, 1, 0), 1000, 300);
                        Image pause = Do.CreateImage(pause_button.transform, LoadSprites.Load(LoadSprites.UIMODE, "pause"), 150, 140);
                        pause_button.name = "Pause Button";
                        pause_button.transform.localScale = Do.ScaleProportion(pause_button.transform.localScale);
                        Do.SetPosition(pause_button, 0, pause_button_y);
                        pause.color = new Color(1, 1, 1, 0);
                        MotionColorTarget.AddTo(pause.gameObject, Color.white, .04f, 1);
                        pause_button.gameObject.AddComponent<Button>().onClick.AddListener(() => {
                            PauseToggle(state);
                        });

                        pause_menu = new GameObject().AddComponent<PauseMenu>();
                        pause_menu.name = "Pause Menu";
                        pause_menu.transform.SetParent(ui_canvas.transform, false);
                        pause_menu.Setup(sounds, true);
                        // The menu rests at this y while closed; ActualPauseToggle moves it to 0
                        // when pausing and back here when resuming.
                        Do.SetPosition(pause_menu, 0, 2888-96);
                        pause_menu.play.GetComponent<Button>().onClick.AddListener(() => {
                            PauseToggle(state);
                        });
                        break;
                    // Last intro step: moves the tap hint, sets the banner text, lowers the
                    // static, brings the slide back to full colour and slides the watch image in
                    // from the right.
                    case 21:
                        tap_to_continue.GetComponent<MotionPosTarget>().target = new Vector3(0, -1000);
                        tap.transform.localPosition = new Vector3(0, -130);
                        tv.tv_text.text.text = Data.Instance.Text.misc["action-news"];
                        tv.tv_static.alpha = 0.1f;
                        tv.tv_slide.GetComponent<MotionColorTarget>().SetTarget(Color.white);
                        watch_okko = Do.CreateImage(ui_canvas.transform, LoadSprites.Load(LoadSprites.UIMODE, "watch okko"), 682, 150);
                        watch_okko.name = "WatchOKKO";
                        watch_okko.transform.localScale = new Vector3(1.3f, 1.3f);
                        MotionPosTarget.AddTo(watch_okko.gameObject, new Vector3(32+238, -136), .4f, true);
                        Do.SetPosition(watch_okko, 1472, -136);
                        return true;
                }
                break;
            case "outro":
                // The outro reuses the objects kept from the intro; this scene's own canvas is
                // renamed and replaced by the found "TV Canvas".
                dialogue = Data.story.GetCutsceneDialogue(Data.world_idx, Data.loading_scene);
                
                ui_canvas.name = "Dont Bother";
                ui_canvas = GameObject.Find("TV Canvas");
                tv = GameObject.Find("TV Image").GetComponent<UITV>();
                tv.LoadTVScenes();
                watch_okko = GameObject.Find("WatchOKKO").GetComponent<Image>();
                watch_okko.transform.localScale = new Vector3(1.3f, 1.3f);
                Do.SetPosition(watch_okko, 1472, -136);
                // Portraits exist only if the intro made them; the second is hidden, and the first
                // is reused with a new sprite and width.
                if (GameObject.Find("Char 1")) {
                    char1 = GameObject.Find("Char 1").GetComponent<Image>();
                    char2 = GameObject.Find("Char 2").GetComponent<Image>();
                    char2.gameObject.SetActive(false);
                    char1.sprite = Do.GetSprite("UI/TV DEN", 0);
                    char1.GetComponent<RectTransform>().sizeDelta = new Vector2(900, 1200);
                    char1.GetComponent<MotionPosTarget>().target.x = -756;
                }
                for (int i=0; i<num_dia_boxes; i++) {
                    dialogue_boxes.Add(GameObject.Find("Dialogue "+i).GetComponent<DiaBox>());
                }
                pause_button = GameObject.Find("Pause Button").GetComponent<Image>();
                Do.SetPosition(pause_button, 0, pause_button_y);
                pause_button.GetComponent<Button>().onClick.AddListener(() => {
                    PauseToggle(state);
                });
                pause_menu = GameObject.Find("Pause Menu").GetComponent<PauseMenu>();
                Do.SetPosition(pause_menu, 0, 2888-96);
                pause_menu.play.GetComponent<Button>().onClick.AddListener(() => {
                    PauseToggle(state);
                });

                Do.SetSpriteIndex(tv.tv_slide, 7, true);
                tv.tv_slide.GetComponent<MotionColorTarget>().SetTarget(Color.white);

                // New empty objects give NextDialogue's SetActive calls on these fields something
                // to act on.
                tap = new GameObject();
                tap_to_continue = new GameObject();

                // The first line shows at once, without waiting for a tap.
                NextDialogue(state);
                return true;
        }
        return false;
    }

    /// <summary>
    /// Escape opens the pause menu while the cutscene runs. While paused, it asks the menu to
    /// return to the map unless the confirmation is already showing.
    /// </summary>
    public void Cutscene__Update(State<S> state) {
        if (Input.GetKeyDown(KeyCode.Escape)) {
            if (paused) {
                if (!pause_menu.are_you_sure.gameObject.activeInHierarchy) {
                    pause_menu.ReturnMap();
                }
                else pause_menu.are_you_sure.GetComponent<MotionActive>().count = 2;
            }
            else {
                PauseToggle(tv_state);
            }
        }
    }

    /// <summary>
    /// Applies the toggle after every Update and button callback in the frame, so Escape plus a
    /// click in the same frame still toggles once.
    /// </summary>
    void LateUpdate() {
        if (pause_toggle) {
            ActualPauseToggle(tv_state);
        }
    }

    /// <summary>
    /// At time 1 it starts the fade: the banner goes back to the loading text, the slide fades,
    /// static goes to full and music fades out; for the outro, the mask also moves to a set colour.
    /// It finishes at time 20, or at 50 for the outro, when the watch image slides back out.
    /// </summary>
    public bool Cutscene__Exit(State<S> state) {
        if (state.time == 1) {
            tv.tv_text.text.text = Data.Instance.Text.misc["loading"];
            tv.tv_slide.GetComponent<MotionColorTarget>().SetTarget(new Color(1, 1, 1, 0));
            tv.tv_slide.GetComponent<MotionColorTarget>().speed = 0.2f;
            tv.tv_static.alpha = 1;
            Destroy(tv.tv_slide.GetComponent<SpriteData>());
            if (Data.loading_scene == "outro") {
                tv.fade_mask.GetComponent<MotionColorTarget>().SetTarget(Do.GetColor("160044FF"));
            }
            sounds.music.FadeOut();
        }
        // Because && binds tighter than ||, this reads (not outro and time 20) or (outro and time
        // 50).
        if (Data.loading_scene != "outro" && state.time == 20 || Data.loading_scene == "outro" && state.time == 50) {
            watch_okko.GetComponent<MotionPosTarget>().target.x = 1472;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Acts only on release types, never on Press. For example, a tap at y 1000 advances and one at
    /// y 2400 does not; it also waits while a state change is in progress or the game is paused.
    /// </summary>
    public void Cutscene__Input(State<S> state, TouchInput.TouchType type, float x, float y) {
        if (!state.changing && type != TouchInput.TouchType.Press && y < pause_y && !paused) NextDialogue(state);
    }

    /// <summary>
    /// Moves the pause button to a new y once loading starts.
    /// </summary>
    public bool LoadScene__Init(State<S> state) {
        Do.SetPosition(pause_button, 0, 2624-32);
        return true;
    }

    /// <summary>
    /// The intro loads the Game scene straight away. The outro acts only at time 1: it plays an ad
    /// if more than 177 seconds of real time have passed since the last one. For example, a last ad
    /// at 100 and a current time of 300 give 200, so an ad is requested; otherwise it goes straight
    /// to Main.
    /// </summary>
    public void LoadScene__Update(State<S> state) {
        if (Data.loading_scene == "intro") {
            SceneManager.LoadScene("Game");
        }
        else if (Data.loading_scene == "outro" && state.time == 1) {
            if (Time.realtimeSinceStartup - Data.timeOfLastAd > 177 && !showed_ad) {
				// The gap is measured from the request, not from the end of the ad.
				showed_ad = true;
				Data.timeOfLastAd = Time.realtimeSinceStartup;
				sounds.music.Stop();
				loading_ad.gameObject.SetActive(true);
				FreeWheelController.instance.RequestPrerollAd();
			}
			else {
				EndAd();
			}
        }
    }

    public bool LoadScene__Exit(State<S> state) {
        return true;
    }

    public void LoadScene__Input(State<S> state, TouchInput.TouchType type, float x, float y) {

    }

    /// <summary>
    /// Advances one step. At the end of the list, or at an entry marked end, it clears all boxes,
    /// moves the portraits 700 units apart and switches to LoadScene; otherwise it shows the
    /// current entry and moves dia_idx on.
    /// </summary>
    public void NextDialogue(State<S> state) {
        sounds.PlaySFX("Pop",1f,0.001f);
        if (dia_idx >= dialogue.Count || dialogue[dia_idx].end) {
            foreach (DiaBox db in dialogue_boxes) {
                db.MakePrevious();
                db.Exit();
                db.GetComponent<MotionPosTarget>().speed = .2f;
            }
            if (char1 != null) {
                char1.GetComponent<MotionPosTarget>().target.x -= 700;
            }
            if (char2 != null) {
                char2.GetComponent<MotionPosTarget>().target.x += 700;
            }
            state.ChangeState(S.LoadScene);
        }
        else {
            // NEWS lines go to the TV banner, not a box, and count in tv_total. The following
            // entry is then shown in the same call, unless the list ends there, in which case the
            // next tap triggers the end branch.
            if (dialogue[dia_idx].speaker != null && dialogue[dia_idx].speaker.id == "NEWS") {
                tv.tv_text.text.text = dialogue[dia_idx].text;
                tv.tv_text.gameObject.SetActive(true);
                dia_idx++;
                tv_total++;
                if (dia_idx >= dialogue.Count || dialogue[dia_idx].end) return;
            }

            bool shout = false, radio = false;
            int face = 0, font_size = 80;

            // Each code is a token array whose first item names the effect; unknown names are
            // ignored.
            foreach (string[] code in dialogue[dia_idx].code) {
                switch (code[0]) {
                    case "shout":
                        shout = true;
                        break;
                    case "radio":
                        radio = true;
                        break;
                    case "face":
                        // Faces are numbered from 1 in the data, so "face 3" selects index 2.
                        face = int.Parse(code[1])-1;
                        break;
                    case "slide":
                        int frame = int.Parse(code[1]);
                        // Slide numbers start at 1, and 0 or below means frame 8; for example,
                        // "slide 0" sets index 7.
                        if (frame <= 0) frame = 8;
                        Do.SetSpriteIndex(tv.tv_slide, frame-1, true);
                        break;
                    case "vo":
                        // DW and RDW lines with a numeric id use the story voice set for this
                        // scene and world. The break exits the switch only in that case, so a
                        // non-numeric id falls through to the general voice lookup.
                        if (dialogue[dia_idx].speaker.id == "DW" || dialogue[dia_idx].speaker.id == "RDW") {
                            int vo_id;
                            if (int.TryParse(code[1], out vo_id)) {
                                sounds.PlayStoryVO(Data.loading_scene == "intro", Data.world_idx, vo_id);
                                break;
                            }
                        }
                        sounds.PlayVOWithAll(dialogue[dia_idx].speaker.id, code[1]);
                        break;
                    case "size":
                        font_size = int.Parse(code[1]);
                        break;
                    case "banner":
                        if (code[1] == "off") {
                            tv.tv_text.gameObject.SetActive(false);
                        }
                        else if (code[1] == "on") {
                            tv.tv_text.gameObject.SetActive(true);
                        }
                        break;
                    case "static":
                        float static_alpha;
                        if (float.TryParse(code[1], out static_alpha)) {
                            tv.tv_static.alpha = static_alpha;
                        }
                        break;
                    case "shake":
                        float shake_range;
                        if (float.TryParse(code[1], out shake_range)) {
                            tv.shake.SetRange(shake_range);
                        }
                        else {
                            // Without a valid number, the shake range defaults to 5.
                            tv.shake.SetRange(5);
                        }
                        break;
                    case "sfx": 
                        string sfx = "";
                        // Rejoins the remaining tokens with single spaces; for example, ["sfx",
                        // "door", "slam"] plays "door slam".
                        for (int c=1; c<code.Length; c++) {
                            sfx += code[c];
                            if (c < code.Length-1) sfx += " ";
                        }
                        sounds.PlaySFX(sfx);
                        break;
                }
            }
            // Steps round the ring of three boxes: 1, 2, 0, 1 and so on.
            cur_dia_box ++;
            if (cur_dia_box >= num_dia_boxes) cur_dia_box = 0;
            // The flag is true for speakers DW, DAR and RDW.
            dialogue_boxes[cur_dia_box].Init(dialogue[dia_idx], new List<string>{"DW", "DAR", "RDW"}.Contains(dialogue[dia_idx].speaker.id), shout, radio, face, font_size);

            // dia_idx - tv_total is the number of box lines before this one. From the second box
            // line on, the previous box is marked previous; from the third on, the box two slots
            // back exits. For example, with cur_dia_box 2 those are boxes 1 and 0.
            if (dia_idx-tv_total > 0) {
                dialogue_boxes[Do.Mod(cur_dia_box-1, num_dia_boxes)].MakePrevious();
            }
            if (dia_idx-tv_total > 1) {
                dialogue_boxes[Do.Mod(cur_dia_box-2, num_dia_boxes)].Exit();
            }

            // Scripted portrait moves for world 4, keyed to the index of the line being shown.
            if (!Data.follow_up && Data.world_idx == 4) {
                if (Data.loading_scene == "intro") {
                    if (dia_idx == 3) char2.GetComponent<MotionPosShake>().SetRange(20);
                    if (dia_idx == 4) char1.GetComponent<MotionPosShake>().SetRange(20);
                    if (dia_idx == 10) char1.GetComponent<MotionPosTarget>().target.x-=700;
                    if (dia_idx == 11) char2.GetComponent<MotionPosShake>().SetRange(20);
                }
                else if (Data.loading_scene == "outro") {
                    if (dia_idx == 7) char1.GetComponent<MotionPosShake>().SetRange(20);
                    if (dia_idx == 9) {
                        char1.sprite = Do.GetSprite("UI/TV DEN", 1);
                    }
                }
            }

            // Hides the tap hint once dialogue has moved on.
            tap_to_continue.gameObject.SetActive(false);
            tap.gameObject.SetActive(false);

            dia_idx++;
        }
    }

    /// <summary>
    /// Drops the canvas kept from the intro and loads the Main scene; it runs after an ad ends, or
    /// directly when no ad is due.
    /// </summary>
    public void EndAd()
	{
		Destroy(ui_canvas);
		SceneManager.LoadScene("Main");
	}

    /// <summary>
    /// Credits a fully played ad to the ad count and viewer totals, then saves.
    /// </summary>
    public void AdBonus()
	{
		Data.result_ads ++;
		Data.viewers += ScoreData.Ad(1);
		Data.result_viewers += ScoreData.Ad(1);
		SaveLoad.Save();
	}

    /// <summary>
    /// Only flags the request; LateUpdate performs it.
    /// </summary>
    public void PauseToggle(State<S> state) {
        pause_toggle = true;
    }

    /// <summary>
    /// Brings the menu to the top of the canvas order. When pausing, it moves the menu into view
    /// and calls Enter; when resuming, it moves the menu back to its resting y.
    /// </summary>
    void ActualPauseToggle(State<S> state) {
        paused = !paused;
        pause_menu.transform.SetAsLastSibling();
        if (paused) {
            Do.SetPosition(pause_menu, 0, 0);
            pause_menu.Enter();
        }
        else {
            Do.SetPosition(pause_menu, 0, 2888-96);
        }
        pause_toggle = false;
    }

    void Update() {
        tv_state.Update();
    }

	/// <summary>
	/// When the app resumes during the cutscene and the game is not already paused, it opens the
	/// pause menu.
	/// </summary>
	public void OnApplicationPause(bool app_paused)
	{
        if (!paused && !app_paused && tv_state.value == S.Cutscene) {
            PauseToggle(tv_state);
        }
    }

    /// <summary>
    /// Forwards TouchInput's classified touches to the current state's handler.
    /// </summary>
    public override void GameInput(TouchInput.TouchType type, float x, float y) {
        tv_state.TouchInput(type, x, y);
    }   
}
