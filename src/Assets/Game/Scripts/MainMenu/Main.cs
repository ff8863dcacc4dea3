using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Main : SceneBehaviour
{
	/// <summary>
	/// Menu codes for OpenSubMenu, which compares them against the negated argument. The desk
	/// buttons pass OPTIONS, -NOTEBOOK and -SOUNDTEST, which leaves positive arguments free to mean
	/// world numbers.
	/// </summary>
	public const int OPTIONS = 0;
	public const int NOTEBOOK = 1;
	public const int SOUNDTEST = 2;

	/// <summary>
	/// Title holds the key art and play button; MainMenu holds the world map, desk items and
	/// popups.
	/// </summary>
	public enum S { Title, MainMenu };
    /// <summary>
    /// Current screen; its value and time are read throughout, and it is created in Awake before
    /// any handler can run.
    /// </summary>
    State<S> main_state;

    Sounds sounds;

    //======================================================
    // All the important variables...
    //======================================================
    public const float screen_width = 1472f;
    public const float screen_height = 2592f;
    public const float scale_width = 960f;
    public const float scale_height = 1792f;
    public const int FPS = 30;

    /// <summary>
    /// Five colours, one per world, indexed by world number minus one in OpenSubMenu for the back
    /// circle that grows from a world button. world_front_colors below feeds the front circle the
    /// same way.
    /// </summary>
    public static Color[] world_back_colors = new Color[]{
    Do.GetColor("1CBDFFFF"),
    Do.GetColor("00867BFF"),
    Do.GetColor("8D00ABFF"),
    Do.GetColor("F62672FF"),
    Do.GetColor("4F00D8FF")};

    public static Color[] world_front_colors = new Color[]{
    Do.GetColor("1C68FFFF"),
    Do.GetColor("004531FF"),
    Do.GetColor("65009AFF"),
    Do.GetColor("C7003EFF"),
    Do.GetColor("833CFFFF")};

    /// <summary>
    /// Prefab instantiated under the key art on the title path only.
    /// </summary>
    public GameObject deep_link_ui;
    //Language
	public static string language = "english";
    /// <summary>
    /// Filled in MainMenu__Init step 2 with five x,y pairs that place the world buttons on the map.
    /// </summary>
    float[][] world_pos;
    /// <summary>
    /// Built in MainMenu__Init step 2; index i holds world i + 1, and MainMenu__Update reveals the
    /// buttons in this order.
    /// </summary>
    public List<WorldButton> world_buttons;
    /// <summary>
    /// Holds the loading label and tap icon. On the title it is reused as the play-game prompt, and
    /// it is hidden in MainMenu step 6.
    /// </summary>
    GameObject start_loading;
    Image start_game_tap;
    Text start_loading_text;

    //Desk
    Image options_btn;
    Image notebook_btn;
    public Image sound_test_btn;

    GameObject main_bg;
    Image bg_screen;
    Image world_map;
    Image world_map_back_mask;
    Image world_map_front_mask;
    Image desk;
    Image overlay;

    //Loading Screen
    GameObject loading_canvas;

    public WorldDetails world_details;
    Image world_details_back_circle;
    Image world_details_front_circle;
    List<Image> world_details_backgrounds;


    //Popups
    Results results;
    Options options;
    Notebook notebook;
    public TotalViewers total_viewers;
    public SoundTestMenu sound_test;

    Image key_art;
    SkewedButton title_play;

    //Touch Inputs
    PPTOU pptou;
    MoreGames more_games;

    CameraMotion camera_motion;

    Image tutorial_transition;

    /// <summary>
    /// Exit confirmation shared by the Escape handling of both states.
    /// </summary>
    ChoiceMenu sure;

    /// <summary>
    /// Stops music left playing from the previous scene, removes a leftover loading canvas and
    /// creates the state machine, starting in Title.
    /// </summary>
    void Awake()
    {
        sounds = GameObject.Find("Sounds").GetComponent<Sounds>();
        sounds.music.Stop();
        loading_canvas = GameObject.Find("Loading Canvas");
        camera_motion = GameObject.Find("Main Camera").GetComponent<CameraMotion>();
        //Destroy the loading screen if present
        if (loading_canvas != null)
        {
            Destroy(loading_canvas);
        }

        if (Data.todo == Data.Todo.StartWorld1)
        {
            Data.todo = Data.Todo.None;
            StartGame(Game.Type.Story, 1, false);
        }

        // PPTOU and MoreGames are built before the state machine starts, because Options.Setup in
        // Title__Update and the Escape handling in MainMenu__Update both use them.
        pptou = new GameObject().AddComponent<PPTOU>().Setup(ui_canvas.transform);
        more_games = new GameObject().AddComponent<MoreGames>().Setup(ui_canvas.transform);

        // Only MainMenu gets a touch handler. Title taps come in through the play button's onClick
        // instead.
        main_state = new State<S>(S.Title,new Dictionary<S, State<S>.StateFunctions>{
            {S.Title, new State<S>.StateFunctions{init = Title__Init, update = Title__Update, exit = Title__Exit, touch_input = null}},
            {S.MainMenu, new State<S>.StateFunctions{init = MainMenu__Init, update = MainMenu__Update, exit = MainMenu__Exit, touch_input = MainMenu__Input}}
        });

        LoadSprites.UpdateUIMode(true);
    }
        
    #region TITLE-LOGIC
    /// <summary>
    /// Runs on entering Title. It loads the save, builds the background and the optional results
    /// popup, and queues the map music, returning true at once.
    /// </summary>
    public bool Title__Init(State<S> state)
    {

		// When Data.cheating is set, the save file is not loaded, so whatever values are already
		// in Data are kept.
		if(!Data.cheating)
		{
		    SaveLoad.Load(Data.file);
		}

        //Create the main BG
        main_bg = new GameObject();
        main_bg.transform.SetParent(ui_canvas.transform, false);
        // The main background carries scale and position targets, so later code can animate it by
        // changing only the target: the world zoom in OpenSubMenu and the reset in MainMenu step
        // 6.
        MotionScaleTarget.AddTo(main_bg, Vector3.one, 0.2f, 1f, true);
        MotionPosTarget.AddTo(main_bg, Vector3.one, 0.2f, true);

        //Add the keyArt!
        bg_screen = Do.CreateImage(main_bg.transform, Do.GetSprite("UI/map bg"), 2788f, scale_height);
        // On the title path the background is given an x of 600 and starts black. MainMenu step 6
        // sets its position target back to zero, and MainMenu step 1 sets the colour to white.
        if(Data.todo == Data.Todo.ShowTitle)
        {
            Do.SetPosition(main_bg, 600, 0);
            bg_screen.color = Color.black;
        }

        MotionColorCycle.AddTo(bg_screen.gameObject, Color.white, Do.GetColor("BBB6F6FF"), 0.003f, 0f);
        
        Do.SetBGScale(bg_screen, false, false, false);

        sure = ChoiceMenu.New(ui_canvas.transform);
        sure.gameObject.SetActive(false);

        // The return button's lambda reads start_loading only when clicked, which matters because
        // start_loading is only created later, in Title__Update.
        if(Data.todo == Data.Todo.ShowResults)
        {
            results = new GameObject().AddComponent<Results>();
            results.transform.SetParent(ui_canvas.transform, false);
            results.Set();

            results.return_map.GetComponent<Button>().onClick.AddListener(()=>{
                start_loading.gameObject.SetActive(true);
                state.ChangeState(S.MainMenu);
            });
        }

        // The map theme is added here but only started in MainMenu step 6.
        sounds.music.AddSong(new Song("00 Weather Map"));
        
        return true;
    }

    /// <summary>
    /// All title UI is built in the single frame where state.time is 1. The Escape and tutorial
    /// checks below run on every frame.
    /// </summary>
    public void Title__Update(State<S> state)
    {
        if(state.time == 1) 
        {
            // The overlay starts fully transparent and inactive. ShowOverlay and HideOverlay later
            // drive its colour target and MotionActive count.
            overlay = Do.CreateImage(ui_canvas.transform, screen_height, screen_height);
            overlay.color = new Color(0, 0, 0, 0);
            MotionColorTarget.AddTo(overlay.gameObject, new Color(0, 0, 0, 0.5f), 0.4f, 1f);
            MotionActive.AddTo(overlay.gameObject, -1);
            overlay.gameObject.SetActive(false);

            overlay.gameObject.AddComponent<Canvas>();
            overlay.gameObject.AddComponent<GraphicRaycaster>();

            // The desk starts at (1200, -2000) with a target of (0, -1040). The title path
            // retargets it to (900, -1280), and MainMenu step 6 moves it to (0, -1240).
            desk = Do.CreateImage(ui_canvas.transform, LoadSprites.Load(LoadSprites.UIMODE, "world map desk"), screen_height, 600);
            desk.transform.localPosition = new Vector3(1200, -2000);
            desk.gameObject.AddComponent<Canvas>();
            desk.gameObject.AddComponent<GraphicRaycaster>();
            MotionPosTarget.AddTo(desk.gameObject, new Vector3(0, -1040), 0.2f, true);
            MotionScaleTarget.AddTo(desk.gameObject, Vector3.one, 0.2f, 1f, true);

            start_loading = new GameObject();
            start_loading.transform.SetParent(ui_canvas.transform, false);
            start_loading.transform.localPosition = new Vector2(-300, -950);

            // The tap icon sits to the right of the loading text inside start_loading, at x = 130
            // + 248 = 378.
            start_game_tap = Do.CreateImage(start_loading.transform, LoadSprites.Load(LoadSprites.UIALL, "tap"), 130, 130);
            start_game_tap.transform.localPosition = new Vector3(130 + 248, 0);
            MotionScaleCycle.AddTo(start_game_tap.gameObject, 0.1f, 0.1f);

            start_loading_text = UITextBox.NewText(
				start_loading.transform,
				Data.Instance.Text.misc["loading"].ToUpper(),
				700, 250,
				80,
				anchor: TextAnchor.MiddleCenter,
				color: Color.white,
				font: "Av-O"
			);

			// Options is created now and parked one screen height down, because
			// OpenSubMenu(OPTIONS) can be called in either state.
			options = new GameObject().AddComponent<Options>();
			options.Setup(ui_canvas.transform, sounds, this, pptou, more_games);
			options.transform.localPosition = new Vector3(0, -screen_height);

			if(Data.todo == Data.Todo.ShowTitle)
            {
				// The key art width is screen_height times the device aspect ratio, so its shape
				// matches the screen. For example, a 1080x1920 screen gives 0.5625 * 2592 = 1458.
				key_art = Do.CreateImage(ui_canvas.transform, Do.GetSprite("UI/KeyArt"), (float)Screen.width / Screen.height * screen_height, screen_height);
                key_art.transform.localPosition = new Vector2(0, 0);
				MotionPosTarget.AddTo(key_art.gameObject, new Vector3(0, 0), 0.3f, true);
				key_art.transform.localScale = new Vector3(1.05f, 1.05f);
				MotionScaleTarget.AddTo(key_art.gameObject, new Vector3(1.05f, 1.05f), 0.3f, 1f, true);
                key_art.color = Color.black;
				MotionColorTarget.AddTo(key_art.gameObject, Color.white, 0.1f, 1f);
                // Options is moved to the end of the sibling list so it draws above the key art
                // just added.
                options.transform.SetAsLastSibling();
                title_play = new GameObject().AddComponent<SkewedButton>().Init(key_art.transform, Do.GetColor("00D82EFF"), false, LoadSprites.Load(LoadSprites.UIALL, "play"));
                title_play.transform.localPosition = new Vector2(0, -1000);
                title_play.transform.localScale = new Vector2(0.7f, 0.7f);
                MotionScaleCycle.AddTo(title_play.gameObject, 0.02f, 0.02f, 2f);
                var button = title_play.GetComponent<UnityEngine.UI.Button>();
                // Only the play button's click leads into Title__Input. A missing Button is logged
                // rather than thrown.
                if(button != null)
                    button.onClick.AddListener(Title__Input);
                else
                    Debug.LogError("Could not find play button!");

                var deep_link_ui_bg = Instantiate(deep_link_ui, key_art.transform);
                
                desk.GetComponent<MotionPosTarget>().target = new Vector2(900, -1280);
                start_loading_text.text = Data.Instance.Text.misc["play-game"];
                
                sounds.music.AddSong(new Song("00 Main Title"));
                sounds.music.StartSong("00 Main Title", 0.5f);

                // The tutorial transition is created inactive with a position target of (0, 0).
                // Title__Input activates it when no save exists, and the check at the end of this
                // method starts the tutorial once its x drops below 100.
                tutorial_transition = Do.CreateImage(ui_canvas.transform, 1572, 1346 * 2);
                tutorial_transition.transform.localScale = Do.ScaleProportion(Vector3.one);
                var tutorial_grad = Do.CreateImage(tutorial_transition.transform, LoadSprites.Load(LoadSprites.UIALL, "vertical gradient"), 1346 * 2, 800);
                tutorial_grad.transform.localPosition = new Vector3(-1136, 0);
                tutorial_grad.transform.Rotate(Vector3.forward, 90);
                MotionPosTarget.AddTo(tutorial_transition.gameObject, new Vector2(0, 0), 0.4f, true);
                
                Do.SetPosition(tutorial_transition, screen_width, 0, false, false);
                tutorial_transition.gameObject.SetActive(false);
            }

            else if(Data.todo == Data.Todo.ShowResults)
            {
                start_loading.gameObject.SetActive(false);
                desk.GetComponent<MotionPosTarget>().enabled = false;
                Data.todo = Data.Todo.None;
                sounds.music.AddSong(new Song("00 Leaderboard", false,false));
                sounds.music.StartSong("00 Leaderboard", 0.5f);
            }

            else
            {
                // With no title or results to show, the state changes to MainMenu on the very
                // first frame.
                start_game_tap.gameObject.SetActive(false);
                state.ChangeState(S.MainMenu);
            }

        }

        //Toggle the sure menu
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape opens the exit confirmation if it is hidden. If it is already showing, its
            // MotionActive count is set to 2, the same step its nevermind choice takes.
            if (!sure.gameObject.activeInHierarchy)
            {
	            sure.gameObject.SetActive(true);
	            sure.Reset("Are you sure you want to exit?",
	            new List<System.Collections.Generic.KeyValuePair<string, UnityEngine.Events.UnityAction<MotionActive>>>() { 
	                new System.Collections.Generic.KeyValuePair<string, UnityEngine.Events.UnityAction<MotionActive>>("Yeah", (m) => { Application.Quit(); })
	                ,new System.Collections.Generic.KeyValuePair<string, UnityEngine.Events.UnityAction<MotionActive>>(Data.Instance.Text.misc["nevermind"], (m) => { m.count = 2; })
	            });		            	
	        } else {
	        	sure.GetComponent<MotionActive>().count = 2;
	        }
        }

        // tutorial_transition is only created on the title path, so the null check keeps the other
        // paths out. Once its x is below 100, StartGame loads the Tutorial with world 0.
        if(tutorial_transition != null)
        {
            if(Do.GetPosition(tutorial_transition).x < 100)
            {
                StartGame(Game.Type.Tutorial, 0);
            }
        }

    }

    /// <summary>
    /// Always returns true. Title objects such as desk, overlay, options and start_loading are kept
    /// and reused by the menu.
    /// </summary>
    public bool Title__Exit(State<S> state)
    {
        return true;
    }

    /// <summary>
    /// Touch variant with the state-machine signature; it follows the same rules as the
    /// parameterless overload below.
    /// </summary>
    public void Title__Input(State<S> state, TouchInput.TouchType type, float x, float y)
    {

        // Taps are ignored while a state change is underway, on the frame the title is built (time
        // 1), and while the results popup is active. A tap opens the menu if any save file exists;
        // otherwise it starts the tutorial slide.
        if (!state.changing && state.time > 1 && (results == null || ! results.gameObject.activeInHierarchy))
        {
            sounds.PlaySFX("Special", 1f);
            if (SaveLoad.AnyFiles())
            {
				state.ChangeState(S.MainMenu);
            }
            else
            {
                tutorial_transition.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Hooked to the play button's onClick, so it reads main_state instead of receiving it as an
    /// argument.
    /// </summary>
    public void Title__Input()
    {

        if (!main_state.changing && main_state.time > 1 && (results == null || !results.gameObject.activeInHierarchy))
        {
            sounds.PlaySFX("Special", 1f);
            if (SaveLoad.AnyFiles())
            {
                main_state.ChangeState(S.MainMenu);
            }
            else
            {
                tutorial_transition.gameObject.SetActive(true);
            }
        }
    }

    #endregion

    #region MAIN-MENU-LOGIC

    /// <summary>
    /// Index of the next world button to reveal in MainMenu__Update; it climbs from 0 up to
    /// world_buttons.Count.
    /// </summary>
    int world_pop = 0;

    /// <summary>
    /// Builds the menu over six steps keyed on state.time, returning false until step 6 returns
    /// true. Each step relies on objects made in earlier steps and in Title__Update, such as
    /// start_loading, desk and overlay.
    /// </summary>
    public bool MainMenu__Init(State<S> state)
    {
        if (state.time == 1)
        {
            start_loading_text.text = Data.Instance.Text.misc["loading"].ToUpper();
            start_game_tap.gameObject.SetActive(false);

            // The map's current scale is captured as its scale target while that target is
            // disabled, and then the map is flattened to (0.8, 0). Enabling the target in step 6
            // animates the map back to full size.
            world_map = Do.CreateImage(main_bg.transform, LoadSprites.Load(LoadSprites.UIMODE, "world map"), 1010f, 1300);
            Do.SetBGScale(world_map, false, false, false);
            Do.SetPosition(world_map, 0, 273);
            MotionScaleTarget.AddTo(world_map.gameObject, world_map.transform.localScale, 0.2f, 1f, true).enabled = false;
            world_map.transform.localScale = new Vector3(0.8f, 0f);

            // The back mask is a copy of the map with its graphic hidden. It clips the back circle
            // made in step 3 to the map's shape.
            world_map_back_mask = Do.CreateImage(world_map.transform, LoadSprites.Load(LoadSprites.UIMODE, "world map"), 1010f, 1300);
            world_map_back_mask.gameObject.AddComponent<Mask>().showMaskGraphic = false;

            UITextBox.NewText(world_map.transform, "WORLD SELECT", 800, 400, 100, "Av-Black").transform.localPosition = new Vector3(0, -690);
            bg_screen.color = Color.white;
        }

        else if (state.time == 2)
        {
            var highlight = Do.CreateImage(world_map.transform, LoadSprites.Load(LoadSprites.UIMODE, "world map highlight"), 1000, 550);
            highlight.transform.localPosition = new Vector3(0, -366f);
            MotionColorCycle.AddTo(highlight.gameObject, Color.white, new Color(1f, 1f, 1f, 0.8f), 0.03f, 0.5f);

            // One x,y pair per world, in main_bg's local space; for example, world 1 goes to
            // (-436, -308).
            world_pos = new float[][]{ 
                                                                new float[]{-436, -308},
                                                                new float[]{-350, 890},
                                                                new float[]{321, 700},
                                                                new float[]{-176, 203},
                                                                new float[]{467, -302}
                                                            };

            world_buttons = new List<WorldButton>();

            // Buttons start inactive and are revealed one at a time in MainMenu__Update. IntStore
            // carries the world number i + 1.
            for (int i = 0; i < 5; i++)
            {
                WorldButton worldButton = new GameObject().AddComponent<WorldButton>();
                worldButton.Setup(main_bg.transform, i + 1, this);
                world_buttons.Add(worldButton);
                worldButton.gameObject.AddComponent<IntStore>();
                worldButton.GetComponent<IntStore>().value = i+1;
                
                worldButton.transform.localPosition = new Vector2(world_pos[i][0], world_pos[i][1]);

                worldButton.gameObject.SetActive(false);

                // A new icon marks a world whose score is still 0 for a given mode, when the world
                // is either unlocked for Challenge or is the current story world. For example,
                // with story_progress 3, world 3 keeps the icon until it has a Story score.
                if ((Data.GetScore(Game.Type.Challenge, false, (i + 1)) == 0 && Data.world_unlocks[Data.WorldUnlockType.Challenge][i].Unlocked())
                || (Data.GetScore(Game.Type.Story, false, (i + 1)) == 0 && (Data.story_progress == worldButton.GetComponent<IntStore>().value)))
                {
                    NewIcon.New(worldButton.transform, x:100, y: 115, size:0.8f);
                }
            }
        }
        else if(state.time == 3)
        {

            // Step 3 builds the popups and world detail pieces. overlay and desk are then moved
            // last so they draw over everything added before them.
            total_viewers = new GameObject().AddComponent<TotalViewers>();
            total_viewers.Setup(ui_canvas.transform);

            overlay.transform.SetAsLastSibling();
            desk.transform.SetAsLastSibling();

            // The back circle lives under the back mask, so when OpenSubMenu grows it from a
            // button it only shows inside the map shape.
            world_details_back_circle = Do.CreateImage(world_map_back_mask.transform, LoadSprites.Load(LoadSprites.UIALL, "circle"), 2800, 2800);
            MotionScaleTarget.AddTo(world_details_back_circle.gameObject, Vector3.one, 0.25f, 1f, true);
            world_details_back_circle.gameObject.SetActive(false);

            // The front mask is a second copy of the map, placed and scaled like world_map in step
            // 1. It clips the front circle and the world previews, and it stays inactive until a
            // world is opened.
            world_map_front_mask = Do.CreateImage(main_bg.transform, LoadSprites.Load(LoadSprites.UIMODE, "world map"), 1010, 1300);

            Do.SetBGScale(world_map_front_mask, false, false, false);
            Do.SetPosition(world_map_front_mask, 0, 273);

            world_map_front_mask.gameObject.AddComponent<Mask>().showMaskGraphic = false;
            world_map_front_mask.gameObject.SetActive(false);
            world_details_front_circle = Do.CreateImage(world_map_front_mask.transform, LoadSprites.Load(LoadSprites.UIALL, "circle"), 2800, 2800);
            MotionScaleTarget.AddTo(world_details_front_circle.gameObject, Vector3.one, 0.1f, 1f, true);
            world_details_front_circle.gameObject.SetActive(false);

            world_details_backgrounds = new List<Image>();

            for(int i = 0; i < 5; i++)
            {
                // One preview per world; each one moves toward (0, 403) once OpenSubMenu places it
                // at y 5000.
                world_details_backgrounds.Add(Do.CreateImage(world_map_front_mask.transform, 1010, 500));
                MotionPosTarget.AddTo(
                    world_details_backgrounds[i].gameObject,
                    new Vector3(0, 403), 
                    0.25f,
                    true
                );
                world_details_backgrounds[i].sprite = LoadSprites.Load(LoadSprites.UIMODE, "world preview " + (i+1));
                world_details_backgrounds[i].color = Do.GetColor("FEFEFEF8");
                world_details_backgrounds[i].gameObject.SetActive(false);
            }

            // world_details starts one screen height down, with its position target set to where
            // it already is. It therefore stays put until OpenSubMenu gives it a new target.
            world_details = new GameObject().AddComponent<WorldDetails>();
            world_details.transform.SetParent(main_bg.transform, false);
            world_details.transform.localPosition = new Vector3(0, -screen_height);
            world_details.GetComponent<MotionPosTarget>().target = Do.GetPosition(world_details);
			world_details.transform.localScale = new Vector3(0.9f, 0.9f);
            world_details.gameObject.SetActive(false);

            // options is moved last again so it draws above the map layers added in this step.
            options.transform.SetAsLastSibling();

            
            // notebook and sound_test are created only here, which is why OpenSubMenu avoids
            // touching them while in Title.
            notebook = new GameObject().AddComponent<Notebook>();
            notebook.transform.SetParent(ui_canvas.transform, false);
            notebook.Setup(ui_canvas.transform, this);
            notebook.transform.localPosition = new Vector3(0, -screen_height);

            sound_test = new GameObject().AddComponent<SoundTestMenu>();
            sound_test.transform.SetParent(ui_canvas.transform, false);
            sound_test.Setup(ui_canvas.transform, this);
            sound_test.transform.localPosition = new Vector3(0, -screen_height);

        }

        else if(state.time == 4)
        {
            // Step 4 turns the desk items into buttons. The notebook and sound test pass negated
            // codes so OpenSubMenu can tell them apart from world numbers; OPTIONS is 0, so its
            // sign does not matter.
            notebook_btn = Do.CreateImage(desk.transform, LoadSprites.Load(LoadSprites.UIALL, "desk item 1"), 491, 402);
            notebook_btn.transform.localPosition = new Vector3(11, 151);
            notebook_btn.transform.localScale = new Vector3(0.9f, 0.9f, 1f);

            options_btn = Do.CreateImage(desk.transform, LoadSprites.Load(LoadSprites.UIALL, "desk item 0"), 708, 576);
            options_btn.transform.localPosition = new Vector3(-490, 137);
            options_btn.transform.localScale = new Vector3(0.9f, 0.9f, 1f);

            options_btn.gameObject.AddComponent<Button>().onClick.AddListener(()=>{
                OpenSubMenu(OPTIONS, false);
            });

            notebook_btn.gameObject.AddComponent<Button>().onClick.AddListener(()=>{
                OpenSubMenu(-NOTEBOOK, false);
            });
            
            sound_test_btn = Do.CreateImage(desk.transform, LoadSprites.Load(LoadSprites.UIALL, "desk item 2"), 722, 473);
            sound_test_btn.transform.localPosition = new Vector3(516, 139);
            sound_test_btn.transform.localScale = new Vector3(0.9f, 0.9f, 1f);

            sound_test_btn.gameObject.AddComponent<Button>().onClick.AddListener(()=>{
                OpenSubMenu(-SOUNDTEST, false);
            });

        }

        else if(state.time == 5)
        {
            // Step 5 draws one path per cleared world, at most four paths between the five worlds;
            // for example, story_progress 2 draws paths 1 and 2. Each inline array holds width,
            // height, position, fill direction or origin for paths 1 to 4.
            for (int i = 0, l = Math.Min(Data.story_progress, 4); i < l; i++)
            {
                var path = Do.CreateImage(
                    world_map.transform,
                    LoadSprites.Load(LoadSprites.UIMODE, "world map path " + (i + 1)),
                    new float[] { 92, 372, 336, 256 }[i],
                    new float[] { 550, 206, 351, 172 }[i]
                    );
                path.transform.localPosition = new Vector3(
                    new float[] { -321, 74, 237, 16 }[i],
                    new float[] { -8, 514, -43, -300 }[i],
                    0
                    );
                path.type = Image.Type.Filled;
                path.fillAmount = 0;
                path.fillMethod = new Image.FillMethod[] { Image.FillMethod.Vertical, Image.FillMethod.Horizontal, Image.FillMethod.Vertical, Image.FillMethod.Horizontal }[i];
                path.fillOrigin = new int[] { 0, 0, 1, 0 }[i];
                // Paths start empty and fill to 1. i * 5 is passed along with the target, so path
                // 1 gets 0 and path 2 gets 5.
                MotionFillTarget.AddTo(path.gameObject, 0, 0.2f);
                path.GetComponent<MotionFillTarget>().Target(1f, i * 5);

            }
        }
        else if(state.time == 6)
        {
            // Step 6 starts the map theme, moves the key art's target off to the left at 0.8
            // scale, and releases the map and desk animations held back earlier.
            sounds.music.StartSong("00 Weather Map", 0.5f, FPS);
            if (key_art != null)
            {
                key_art.GetComponent<MotionPosTarget>().target.x = -screen_width;
                key_art.GetComponent<MotionScaleTarget>().target = new Vector3(0.8f, 0.8f);
            }

            start_loading.gameObject.SetActive(false);
            world_map.GetComponent<MotionScaleTarget>().enabled = true;

            main_bg.GetComponent<MotionPosTarget>().target = Vector3.zero;
            desk.GetComponent<MotionPosTarget>().enabled = true;
            desk.GetComponent<MotionPosTarget>().target = new Vector3(0, -1240);

            if(Data.todo == Data.Todo.ShowTitle)
            {
                Data.todo = Data.Todo.None;
            }
            // Only this branch returns true, which ends the multi-step init.
            return true;
        }

        return false;
    }

    public void MainMenu__Update(State<S> state)
    {
        // One world button appears on each frame number divisible by 5, so all five buttons appear
        // within about 25 frames.
        if(Time.frameCount % 5 == 0 && world_pop < world_buttons.Count)
        {
            world_buttons[world_pop].gameObject.SetActive(true);
            world_pop++;
        }

        // Escape closes the topmost layer first, in this order: the PPTOU web view, then the
        // more-games view, then the world details, which also closes every popup and resets the
        // foreground. Next comes the options' own confirmation, and only after that the exit
        // confirmation is toggled.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (pptou.webViewBG.gameObject.activeInHierarchy)
            {
                pptou.Hide();
            }

            else if(more_games.webViewBG.gameObject.activeInHierarchy)
            {
                more_games.Hide();   
            }

            else if (world_details.gameObject.activeInHierarchy)
            {
                world_details.gameObject.SetActive(false);
                sound_test.Toggle(false);
                options.Toggle(false);
                notebook.Toggle(false);
                HideOverlay();
                ResetFG();
            }
            else if(options.sure.gameObject.activeInHierarchy)
            {
                     options.sure.GetComponent<MotionActive>().count = 2;
            }
    
            else if(!sure.gameObject.activeInHierarchy)
            {
                    sure.gameObject.SetActive(true);
                    sure.Reset("Are you sure you want to exit?",
                    new List<System.Collections.Generic.KeyValuePair<string, UnityEngine.Events.UnityAction<MotionActive>>>() { 
                        new System.Collections.Generic.KeyValuePair<string, UnityEngine.Events.UnityAction<MotionActive>>("Yeah", (m) => { Application.Quit(); })
                        ,new System.Collections.Generic.KeyValuePair<string, UnityEngine.Events.UnityAction<MotionActive>>(Data.Instance.Text.misc["nevermind"], (m) => { m.count = 2; })
                    });                        
                }
            else 
            {
                sure.GetComponent<MotionActive>().count = 2;
            }
        }
    }

    public bool MainMenu__Exit(State<S> state)
    {
        
        return true;
    }

    /// <summary>
    /// Swipes turn notebook pages only while the notebook is open: Right calls ChangePage(false)
    /// and Left calls ChangePage(true).
    /// </summary>
    public void MainMenu__Input(State<S> state, TouchInput.TouchType type, float x, float y)
    {
        if(notebook.active)
        {
            if(type == TouchInput.TouchType.Right)
            {
                notebook.ChangePage(false);
            }

            else if(type == TouchInput.TouchType.Left)
            {
                notebook.ChangePage(true);
            }
        }
    }

    /// <summary>
    /// Operates as if there is a button to click
    /// </summary>
    public static void StartGame(Game.Type game_type, int world_idx, bool extra = false)
    {
        // Static so that Awake can call it before any menu objects exist, which is why it finds
        // Sounds by name instead of using the field. The choices reach the next scene through
        // Data: Story loads the TV scene and every other type loads Loading, both with
        // loading_scene set to intro.
        GameObject.Find("Sounds").GetComponent<Sounds>().music.Stop();
        Data.game_type = game_type;
        Data.world_idx = world_idx;
        Data.follow_up = extra;

        if(game_type == Game.Type.Story)
        {
            Data.loading_scene = "intro";
            SceneManager.LoadScene("TV");
        }
        else
        {
            Data.loading_scene = "intro";
            SceneManager.LoadScene("Loading");
        }
    }

    /// <summary>
    /// menu is either a negated desk code or a world number: 0 opens options, -1 the notebook, -2
    /// the sound test, and 1 to 5 a world. Positive 1 and 2 count as worlds, since only the negated
    /// value is compared with the codes. force_open makes a popup open instead of toggling.
    /// </summary>
    public void OpenSubMenu(int menu, bool force_open)
    {
        // Opening options closes the other popups and the world details only outside Title,
        // because those objects are created in MainMenu step 3.
        if (-menu == OPTIONS)
        {
            bool open;
            if(force_open)
            {
                open = options.Toggle(true);
            }
            else
            {
                open = options.Toggle();
            }
            if (open)
            {
                ShowOverlay();
                if(main_state.value != S.Title)
                {
                    notebook.Toggle(false);
                    sound_test.Toggle(false);
                    world_details.gameObject.SetActive(false);
                }
                sounds.PlaySFX("Tablet Open");
            }
            else
            {
                HideOverlay();
                sounds.PlaySFX("Tablet Close");
            }
            // ResetFG runs whether the popup opened or closed, so the desk and background always
            // return to rest.
            ResetFG();
        }
        else if (-menu == NOTEBOOK)
        {
            if(force_open)
            {
                notebook.Toggle(true);
            }
            else
            {
                notebook.Toggle();
            }
            if (notebook.active)
            {
                ShowOverlay();                
                options.Toggle(false);
                sound_test.Toggle(false);
                world_details.gameObject.SetActive(false);
                sounds.PlaySFX("Notes Enter");
            }
            else
            {
                HideOverlay();
                sounds.PlaySFX("Notes Exit");
            }
            ResetFG();
        }
        else if (-menu == SOUNDTEST)
        {
            if(force_open)
            {
                sound_test.Toggle(true);
            }
            else
            {
                sound_test.Toggle();
            }
            if (sound_test.active)
            {
                ShowOverlay();
                options.Toggle(false);
                notebook.Toggle(false);
                world_details.gameObject.SetActive(false);
                sounds.PlaySFX("Soundboard Enter");
            }
            else
            {
                HideOverlay();
                sounds.PlaySFX("Soundboard Exit");
            }
            ResetFG();
        }
        else
        {
            // A world opens only if it is at most one past story_progress; for example,
            // story_progress 2 allows worlds 1 to 3, and choosing world 4 does nothing.
            if (Data.story_progress + 1 >= menu)
            {
                world_details.gameObject.SetActive(true);
                world_details.Set(menu, this, sounds);
                world_details.GetComponent<MotionPosTarget>().target = Vector3.zero;
                // The value given to Do.SetPosition is the button position lowered by 75 and
                // scaled by 5. For world 1 at (-436, -308), that is (-2180, -1915), while the
                // motion target set above is zero.
                Do.SetPosition(world_details, (world_buttons[menu-1].transform.localPosition + new Vector3(0, -75)) * 5, false, false);
                desk.GetComponent<MotionPosTarget>().target = new Vector3(0, -1350);
                desk.GetComponent<MotionScaleTarget>().target = new Vector3(1.1f, 1.1f);
                // Both circles start at near-zero scale on the chosen button and have scale
                // targets of one. The front circle gets a delay of 3 and is clipped by the front
                // mask.
                world_details_back_circle.gameObject.SetActive(true);
                world_details_back_circle.transform.position = world_buttons[menu - 1].transform.position;
                world_details_back_circle.transform.localScale = new Vector3(0.0001f, 0.0001f);
                world_details_back_circle.color = world_back_colors[menu - 1];


                world_map_front_mask.gameObject.SetActive(true);
                world_details_front_circle.gameObject.SetActive(true);
                world_details_front_circle.transform.position = world_buttons[menu - 1].transform.position;
                world_details_front_circle.transform.localScale = new Vector3(0.0001f, 0.0001f);
                world_details_front_circle.GetComponent<MotionScaleTarget>().delay = 3;
                world_details_front_circle.color = world_front_colors[menu - 1];
                
                // Only the chosen world's preview stays active. It is placed at y 5000, away from
                // its (0, 403) position target.
                foreach(Image image in world_details_backgrounds)
                {
                    image.gameObject.SetActive(false);
                }

                world_details_backgrounds[menu - 1].gameObject.SetActive(true);
                world_details_backgrounds[menu - 1].transform.localPosition = new Vector3(0, 5000);

                // The background zoom to 1.1 and the desk move here are undone by ResetFG, which
                // sets both back to their resting targets.
                main_bg.GetComponent<MotionScaleTarget>().target = new Vector3(1.1f, 1.1f);

                options.Toggle(false);
                notebook.Toggle(false);
                sound_test.Toggle(false);

                sounds.PlaySFX("Map Open", 0.92f);

            }
        }
    }

    /// <summary>
    /// Activates the overlay and sets its colour target from alpha 0 up to bb on colour 00022f. The
    /// MotionActive count is set to -1, where HideOverlay sets 6.
    /// </summary>
    public void ShowOverlay()
    {
        overlay.gameObject.SetActive(true);
        overlay.color = Do.GetColor("00022f00");
        overlay.GetComponent<MotionColorTarget>().SetTarget(
            Do.GetColor("00022fbb"), -1);
        overlay.GetComponent<MotionActive>().count = -1;
    }

    /// <summary>
    /// Sets the overlay's colour target back to alpha 0 and its MotionActive count to 6; the object
    /// is not deactivated directly here.
    /// </summary>
    public void HideOverlay()
    {
        overlay.GetComponent<MotionActive>().count = 6;
        overlay.GetComponent<MotionColorTarget>().SetTarget(
            Do.GetColor("00022f00"), -1);
    }

    /// <summary>
    /// Returns the desk, background zoom and world-detail circles to rest. The MainMenu check
    /// matters because world_details_back_circle and world_map_front_mask are only made in MainMenu
    /// step 3, while options can be toggled from Title.
    /// </summary>
    public void ResetFG()
    {
        if(main_state.value == S.MainMenu)
        {
            desk.GetComponent<MotionPosTarget>().target = new Vector3(0, -1240);
            desk.GetComponent<MotionScaleTarget>().target = Vector3.one;
            world_details_back_circle.gameObject.SetActive(false);
            world_map_front_mask.gameObject.SetActive(false);
            main_bg.GetComponent<MotionScaleTarget>().target = Vector3.one;
        }
    }

    #endregion

    /// <summary>
    /// Touches go through the state machine to the current state's handler; Title registered null
    /// for it.
    /// </summary>
    public override void GameInput(TouchInput.TouchType type, float x, float y)
    {
        main_state.TouchInput(type, x, y);
    }

    void Update ()
    {
        // Advances the state machine once per frame; the state.time checks in the handlers above
        // depend on this.
        main_state.Update();
    }

    void OnDestroy ()
    {

    }

}
