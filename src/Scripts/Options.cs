/*
 * Builds the options panel under a canvas: a framed background, a title, a close button, the
 * shared music, sound and vibration toggles, version and battery text, and a grid of action
 * buttons. Toggle moves the panel by setting its MotionPosTarget to either the centre or a point
 * 2592 units below. After a close, a countdown in Update keeps the public active flag true for a
 * few more frames. The delete-data button opens a ChoiceMenu confirmation and is hidden when
 * SaveLoad reports no files.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine.SceneManagement;

public class Options : MonoBehaviour {

	public bool active;

	Image bg, exit, mute_buttons;
	public ChoiceMenu sure;

	/// <summary>
	/// Frames left before active is cleared; -1 means no countdown is running.
	/// </summary>
	int active_count = -1;

	void Awake() {
		name = "Options";
	}
	
	void Update() {
		// Toggle(false) sets the count to 2, so active clears on the third Update: 2 becomes 1, 1
		// becomes 0, then 0 clears active and leaves -1.
		if (active_count >= 0) {
			if (active_count == 0) active = false;
			active_count--;
		}
	}

	/// <summary>
	/// Must run before Toggle, which reads the MotionPosTarget added here; main, pptou and
	/// more_games are captured by button listeners.
	/// </summary>
	public void Setup(Transform canvas, Sounds sounds, Main main, PPTOU pptou, MoreGames more_games) {
		gameObject.AddComponent<Canvas>();
		gameObject.AddComponent<GraphicRaycaster>();

		transform.SetParent(canvas, false);
		// The initial target is the same closed position that Toggle(false) uses.
		MotionPosTarget.AddTo(gameObject, new Vector3(0f, -2592f), 0.4f);

		bg = Do.CreateImage(transform, LoadSprites.Load(LoadSprites.UIALL, "rounded rect"), 1372f, 1800f);
		bg.transform.localPosition = new Vector3(0f, 250f);
		bg.color = Do.GetColor("3A8CC7FF");

		var inside1 = Do.CreateImage(bg.transform, LoadSprites.Load(LoadSprites.UIALL, "rounded rect"), 1350f, 1760f);
		inside1.color = Do.GetColor("DBEDF4FF");
		inside1.transform.localPosition = new Vector3(0f, 10f);

		var inside2 = Do.CreateImage(bg.transform, LoadSprites.Load(LoadSprites.UIALL, "rounded rect"), 1200f, 1613f);
		inside2.color = Do.GetColor("0F3652FF");
		inside2.transform.localPosition = new Vector3(0f, 6f);
		
		var inside3 = Do.CreateImage(bg.transform, LoadSprites.Load(LoadSprites.UIALL, "rounded rect"), 1180f, 1588f);
		inside3.color = Do.GetColor("160044FF");
		inside3.transform.localPosition = new Vector3(0f, 4f);

		var title_bg = Do.CreateImage(transform, LoadSprites.Load(LoadSprites.UIALL, "skewed box"), 1000f, 200f);
		title_bg.color = Do.GetColor("0063E2FF");
		title_bg.transform.localPosition = new Vector3(0, 1170);

		var title_bg2 = Do.CreateImage(title_bg.transform, LoadSprites.Load(LoadSprites.UIALL, "skewed box"), 985f, 170f);
		title_bg2.color = Do.GetColor("22B5FEFF");
		title_bg2.transform.localPosition = new Vector3(3, 10);

		var title_shadow = UITextBox.NewText(title_bg.transform, Data.Instance.Text.misc["options"], 1500f, 180f, 140, "lakefont", fc: Do.GetColor("0063E2FF"));
		// The white title is raised 17 units above the coloured copy made just before it, which
		// stays centred and shows as a drop shadow.
		var title = UITextBox.NewText(title_bg.transform, Data.Instance.Text.misc["options"], 1500f, 180f, 140, "lakefont", fc: Color.white);
		title.transform.localPosition = new Vector3(0, 17);

		exit = Do.CreateImage(transform, new Color(1f, 1f, 1f, 0f), 400f, 275f);
		var x = Do.CreateImage(exit.transform, LoadSprites.Load(LoadSprites.UIALL, "exit"), 150f, 150f);
		x.transform.localPosition = new Vector3(0f, -30f);
		// Closing from here also calls ResetFG and HideOverlay on main, which Toggle alone does
		// not do.
		exit.gameObject.AddComponent<Button>().onClick.AddListener(() => {
			Toggle(false);
			main.ResetFG();
			main.HideOverlay();
		});
		exit.transform.localPosition = new Vector3(650f, 1160f);

		mute_buttons = MuteButtons(transform, sounds);
		mute_buttons.transform.localPosition = new Vector3(0, 800);

		var version = UITextBox.NewText(transform, "Version "+Init.version+", "+BatteryData.GetBatteryLevel(), 800f, 100f, 45, "Av-LightO", fc: Color.blue);
		version.transform.localPosition = new Vector3(178f, -580f);
		version.alignment = TextAnchor.MiddleRight;

		// The confirmation menu is parented to the outer canvas, not to this panel, and stays
		// inactive until delete-data is pressed.
		sure = ChoiceMenu.New(canvas);
		sure.gameObject.SetActive(false);

		var buttons = new List<KeyValuePair<string,UnityEngine.Events.UnityAction>>() { 
			new KeyValuePair<string, UnityEngine.Events.UnityAction>(Data.Instance.Text.misc["credits"], ()=>{ SceneManager.LoadScene("Credits"); } ),
			new KeyValuePair<string, UnityEngine.Events.UnityAction>(Data.Instance.Text.misc["tutorial"], () => { Main.StartGame(Game.Type.Tutorial, 0, false); } ),
			new KeyValuePair<string, UnityEngine.Events.UnityAction>(Data.Instance.Text.misc["terms-of-use"], pptou.LoadTOU),
			new KeyValuePair<string, UnityEngine.Events.UnityAction>(Data.Instance.Text.misc["privacy-policy"], pptou.LoadPP), 
			new KeyValuePair<string, UnityEngine.Events.UnityAction>(Data.Instance.Text.misc["rate-game"], RateGame), 
			new KeyValuePair<string, UnityEngine.Events.UnityAction>(Data.Instance.Text.misc["more-games"], more_games.Load),
			new KeyValuePair<string, UnityEngine.Events.UnityAction>(Data.Instance.Text.misc["delete-data"], () => {
				sure.gameObject.SetActive(true);
				sure.Reset(
					Data.Instance.Text.misc["delete-data-prompt"],
					options_info: new List<KeyValuePair<string, UnityEngine.Events.UnityAction<MotionActive>>>() {
						new KeyValuePair<string, UnityEngine.Events.UnityAction<MotionActive>>(Data.Instance.Text.misc["delete-data-yes"], ( MotionActive m ) => {
							SaveLoad.DeleteAll();
							SceneManager.LoadScene("Main");
							Data.todo = Data.Todo.ShowTitle;
						} ),
						new KeyValuePair<string, UnityEngine.Events.UnityAction<MotionActive>>(Data.Instance.Text.misc["nevermind"], (MotionActive m) => {
							// Declining only sets the count on the MotionActive passed in, and
							// nothing is deleted.
							m.count = 2;
						} ) }
				);
			} ) };
		// Lays the buttons out in two columns: x is -290 for even i and 290 for odd i, and y drops
		// 250 per row from 400. For i = 3 that gives (290, 150).
		for (int i = 0; i < buttons.Count; i++) {
			var bg = Do.CreateImage(transform, LoadSprites.Load(LoadSprites.UIALL, "button bg"), 540f, 220f);
			bg.color = Do.GetColor("DDF5FEFF");

			var button = Do.CreateImage(bg.transform, LoadSprites.Load(LoadSprites.UIALL, "button bg"), 515f, 195f);
			var text = UITextBox.NewText(button.transform, buttons[i].Key, 515f, 195f, 60, "Av-BlackO", fc: Do.GetColor("DDF5FEFF"));
			button.gameObject.AddComponent<Button>().onClick.AddListener(buttons[i].Value);

			// Integer division i / 2 adds 0.2 red per row, and even i (the left column) adds 0.2
			// blue; i = 3 gets +0.2 red and no blue.
			var blue = Do.GetColor("5D23B5FF") + new Color(0.2f * (i / 2), 0, ((i + 1) % 2) * 0.2f);
			button.GetComponent<Button>().colors = new ColorBlock() { normalColor = blue, highlightedColor = blue, pressedColor = Do.GetColor("DDF5FEFF"), colorMultiplier = 1, fadeDuration = 0.1f };
			bg.transform.localPosition = new Vector3((i % 2) * 580 - 290, (i / 2) * -250 + 400);
			// The last entry is delete-data: it gets its own colour, a wider size and a centred
			// spot on the fourth row, and stays hidden when no save files exist.
			if (i == buttons.Count - 1) {
				button.GetComponent<Button>().colors = new ColorBlock() { normalColor = Do.GetColor("FF0045FF"), highlightedColor = Do.GetColor("FF0045FF"), pressedColor = Do.GetColor("DDF5FEFF"), colorMultiplier = 1, fadeDuration = 0.1f };
				if (!SaveLoad.AnyFiles()) bg.gameObject.SetActive(false);
				bg.GetComponent<RectTransform>().sizeDelta = new Vector2(725f, 220f);
				button.GetComponent<RectTransform>().sizeDelta = new Vector2(700f, 195f);
				bg.transform.localPosition = new Vector3(195f,-350f);
				bg.transform.localPosition = new Vector3(0,-350);
			}
		}
	}

	void RateGame() {
		Application.OpenURL("market://details?id=com.example.game");
	}

	/// <summary>
	/// Null flips the current state. Opening sets active at once, while closing starts the
	/// countdown so active stays true a little longer. Returns the state that was applied.
	/// </summary>
	public bool Toggle(bool? set = null) {
		bool to_set = set == null ? !active : (bool)set;
		if (to_set) {
			active = true;
			GetComponent<MotionPosTarget>().target = Vector3.zero;
		} else {
			active_count = 2;
			GetComponent<MotionPosTarget>().target = new Vector3(0, -2592f);
		}
		return to_set;
	}

	/// <summary>
	/// Used by both Options and PauseMenu. Each MuteButton takes its starting state from Data and
	/// calls the matching Data toggle on every change.
	/// </summary>
	public static Image MuteButtons( Transform canvas, Sounds sounds) {
		var mute_buttons = Do.CreateImage(canvas, 1130f, 400f);
		mute_buttons.color = Do.GetColor("28007AFF");
		var buttons = new List<MuteButton>() {
			MuteButton.AddTo( new GameObject(), LoadSprites.Load(LoadSprites.UIALL, "option icon 0"), Data.music, Data.ToggleMusic),
			MuteButton.AddTo( new GameObject(), LoadSprites.Load(LoadSprites.UIALL, "option icon 1"), Data.sound, Data.ToggleSound),
			MuteButton.AddTo( new GameObject(), LoadSprites.Load(LoadSprites.UIALL, "option icon 2"), Data.vibration, Data.ToggleVibration) };
		for (int i = 0; i < buttons.Count; i++) {
			buttons[i].transform.SetParent(mute_buttons.transform, false);
			// Spaces the three buttons 370 apart around the centre, at x = -370, 0 and 370.
			buttons[i].transform.localPosition = new Vector3(370 * (i-1), 0);
		}
		return mute_buttons;
	}
}
