/*
 * Builds the pause screen: a backdrop with a colour motion, a tilted header, the shared mute
 * toggles, play and return-to-map buttons, and a return confirmation. Awake creates the backdrop,
 * the canvas and the ChoiceMenu. Setup adds the rest and must run before Enter. Each moving part's
 * motion target is its laid-out position, and Enter moves or squashes the parts away from those
 * targets.
 */
using UnityEngine;
using UnityEngine.UI;

public class PauseMenu : MonoBehaviour {

	Image bg, mute_buttons, notebook;
	public SkewedButton return_map, play;
	public ChoiceMenu are_you_sure;
	public Image header_bg;
	public Text header;

	void Awake() {
		bg = gameObject.AddComponent<Image>();
		bg.color = Color.black;
		bg.GetComponent<RectTransform>().sizeDelta = new Vector2(2592f, 2592f);
		// Enter resets the backdrop to black, so each pause starts away from this colour target.
		MotionColorTarget.AddTo(bg.gameObject, Do.GetColor("160044FF"), 0.25f, 1);

		gameObject.AddComponent<Canvas>();
		gameObject.AddComponent<GraphicRaycaster>();

		are_you_sure = ChoiceMenu.New(transform);
		are_you_sure.gameObject.SetActive(false);
	}

	public void Setup(Sounds sounds, bool tv) {
		header_bg = Do.CreateImage(transform, 3000f, 400f);
		header_bg.color = Do.GetColor("28007AFF");
		header_bg.transform.localPosition = new Vector3(0, 1207);
		header_bg.transform.Rotate(Vector3.forward, -1.5f);

		var header_below = Do.CreateImage(header_bg.transform, 3000f, 300f);
		header_below.color = Do.GetColor("FFC11AFF");

		header = UITextBox.NewText(header_bg.transform, Data.Instance.Text.misc["paused"], 800, 400, 120, "Av-BlackO", fc: Do.GetColor("28007AFF"));
		header.transform.Rotate(Vector3.forward, 1.5f);
		header.transform.localPosition = new Vector3(0, -24);

		// The scale target of one pairs with Enter, which shrinks the header to 0.01 wide.
		MotionScaleTarget.AddTo(header_bg.gameObject, Vector3.one, 0.25f, 1, true);

		mute_buttons = Options.MuteButtons( transform, sounds);
		mute_buttons.transform.localPosition = new Vector3(0f, -600f);
		// Do.GetPosition reads the position set just above, so the laid-out spot becomes the
		// target.
		MotionPosTarget.AddTo(mute_buttons.gameObject, Do.GetPosition(mute_buttons), 0.3f);

		play = new GameObject().AddComponent<SkewedButton>().Init(transform, Do.GetColor("00D82EFF"), false, LoadSprites.Load(LoadSprites.UIALL, "play"));
		play.transform.localScale = new Vector3(0.8f, 0.8f);
		play.transform.localPosition = new Vector3(300, -1050);
		MotionPosTarget.AddTo(play.gameObject, Do.GetPosition(play), 0.3f);

		return_map = new GameObject().AddComponent<SkewedButton>().Init(transform, Do.GetColor("FF0064FF"), false, LoadSprites.Load(LoadSprites.UIALL, "skewed box"));
		return_map.transform.localScale = new Vector3(0.8f, 0.8f);
		return_map.transform.localPosition = new Vector3(-300, -1050);
		MotionPosTarget.AddTo(return_map.gameObject, Do.GetPosition(return_map), 0.3f);
		return_map.GetComponent<Button>().onClick.AddListener(ReturnMap);

		if (tv) {
			bg.color = new Color(0f, 0f, 0f, 0.8f);
		}
	}

	/// <summary>
	/// Needs Setup first. It puts the toggles at y -1396 and both buttons at (0, -1596), below
	/// their laid-out spots.
	/// </summary>
	public void Enter() {
		bg.color = Color.black;
		header_bg.transform.localScale = new Vector3(0.01f, 1);
		mute_buttons.transform.localPosition = new Vector3(0, -1396);
		play.transform.localPosition = new Vector3(0, -1596);
		return_map.transform.localPosition = new Vector3(0, -1596);
	}

	public void ReturnMap() {
		are_you_sure.gameObject.SetActive(true);
		are_you_sure.Reset(
			Data.Instance.Text.misc["return-map-prompt"],
			options_info: new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, UnityEngine.Events.UnityAction<MotionActive>>>() {
				new System.Collections.Generic.KeyValuePair<string, UnityEngine.Events.UnityAction<MotionActive>>(Data.Instance.Text.misc["return-map"], ( MotionActive m ) => {
					SaveLoad.Save();
					Destroy(GameObject.Find("TV Canvas"));
					UnityEngine.SceneManagement.SceneManager.LoadScene("Main");
				} ),
				new System.Collections.Generic.KeyValuePair<string, UnityEngine.Events.UnityAction<MotionActive>>(Data.Instance.Text.misc["nevermind"], (MotionActive m) => {
					// Declining only sets the count on the MotionActive passed in, as in the
					// options delete prompt.
					m.count = 2;
				} ) }
		);
	}
}
