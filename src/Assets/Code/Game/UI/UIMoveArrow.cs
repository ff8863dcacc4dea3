/*
 * Shows one move as a tap, arrow or unknown icon, built from a back image and a tinted front
 * image, with an optional multiplier badge. SetMove resets the hit count and copies the move's
 * mods and type. SetSprite then picks the sprites and rotation and calls SetMult for the colour
 * and badge. Each Hit lowers the shown multiplier, and NextMove reports when enough hits have
 * landed. SetCurrent switches the pulse, glow and lens flare of the active arrow. Awake builds
 * every child and motion component, so these exist before any other method runs.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
public class UIMoveArrow : MonoBehaviour {
	/// <summary>
	/// Tap and unknown icons use this square size. Directional arrows switch to arrow_size in
	/// SetSprite.
	/// </summary>
	private Vector2 size = new Vector2(250, 250);
	private Vector2 arrow_size = new Vector2(290, 208);
	private Sprite tap_front;
	private Sprite arrow_front;
	private Sprite unknown_front;
	private Sprite tap_back;
	private Sprite arrow_back;
	private Sprite unknown_back;

	static Color color_1 = Do.GetColor("683aff");
	static Color color_2 = Do.GetColor("ff8b1a");
	static Color color_3 = Do.GetColor("fe41e6");
	static Color color_bomb = Do.GetColor("ff0a3e");
	static Color color_flip = Do.GetColor("00ff00ff");

	public static Color[] action_colors = new Color[]{
		Color.white,
		Do.GetColor("A1FFA2CC"),
		Do.GetColor("079FF98A"),
		Do.GetColor("DB00FE9A"),
		Color.white
	};

	public Image glow;

	public Image back;
	public Image front;
	Image multiplier;
	Text multiplier_text;
	Image lens_flare;
	Image description_bg;
	Text description;

	public MotionPosTarget motion_pos_target;
	MotionScaleCycle base_scale_cycle;
	MotionScaleCycle front_scale_cycle;
	public MotionScaleOverTime make_big;
	public MotionScaleOverTime make_small;
	/// <summary>
	/// Counts Hit calls since the last SetMove. It drives both the multiplier shown and NextMove.
	/// </summary>
	int hit = 0;
	static float scale_size = 0.4f;

	public TouchInput.TouchType type = TouchInput.TouchType.Tap;
	public List<Move.Mod> mods = new List<Move.Mod>();

	void Awake () {
		name = "arrow";

		Vector2 main_img_size = new Vector2(300, 300);
		tap_back = LoadSprites.Load(LoadSprites.UIMODE, "tap_back");
		arrow_back = LoadSprites.Load(LoadSprites.UIMODE, "arrow_back");
		unknown_back = LoadSprites.Load(LoadSprites.UIMODE, "unknown_back");

		tap_front = LoadSprites.Load(LoadSprites.UIMODE, "tap_front");
		arrow_front = LoadSprites.Load(LoadSprites.UIMODE, "arrow_front");
		unknown_front = LoadSprites.Load(LoadSprites.UIMODE, "unknown_front");
		// At 1.5 times the main size this is 450 by 450. It stays hidden until SetCurrent(true).
		glow = Do.CreateImage(transform, LoadSprites.Load(LoadSprites.UIALL, "gradient circle"), main_img_size.x*1.5f, main_img_size.y*1.5f);
		glow.enabled = false;

		back = Do.CreateImage(transform, main_img_size.x, main_img_size.y);
		front = Do.CreateImage(back.transform, main_img_size.x, main_img_size.y);

		description_bg = Do.CreateImage(transform, LoadSprites.Load(LoadSprites.UIALL, "button2 bg"), 200, 50);
		description_bg.color = Do.GetColor("170050");
		description_bg.transform.localPosition = new Vector3(30, 180);
		description_bg.transform.Rotate(Vector3.forward, -2);
		description = UITextBox.NewText(description_bg.transform, string.Empty, 300, 60, 30, "Av-Black", FontStyle.Normal, TextAnchor.MiddleCenter, Color.white, ContentSizeFitter.FitMode.PreferredSize);
		description_bg.gameObject.SetActive(false);

		lens_flare = Do.CreateImage(transform, LoadSprites.Load(LoadSprites.UIALL, "lens flare"), main_img_size.x*1.5f, main_img_size.y*1.5f);
		// The flare slides toward (100, 50) and fades to transparent. SetCurrent moves it back and
		// restores white, so each activation replays the sweep.
		MotionPosTarget.AddTo(lens_flare.gameObject, new Vector3(100, 50), 0.2f, true);
		MotionColorTarget.AddTo(lens_flare.gameObject, new Color(1, 1, 1, 0), 0.05f, 1);
		MotionRotateOverTime.AddTo(lens_flare.gameObject, -2, 1, -1);
		lens_flare.GetComponent<MotionPosTarget>().proportional = false;
		lens_flare.gameObject.SetActive(false);

		multiplier = Do.CreateImage(transform, LoadSprites.Load(LoadSprites.UIMODE, "arrow_mult"), 150, 70);
		multiplier.transform.localPosition = new Vector3(130, -150);
		multiplier_text = UITextBox.NewText(multiplier.transform, string.Empty, 1000, 500, 200, "Av-Black", FontStyle.Normal, TextAnchor.MiddleCenter, null, ContentSizeFitter.FitMode.PreferredSize);
		// A 200-point font scaled by 0.2 appears at about 40 points.
		multiplier_text.transform.localScale = new Vector3(0.2f, 0.2f);
		multiplier.gameObject.SetActive(false);

		transform.localScale = new Vector3(0.7f, 0.7f);

		motion_pos_target = MotionPosTarget.AddTo(gameObject, new Vector3(), 0.40f, true);
		// make_big and make_small step the scale by plus and minus scale_size. MakeBig and
		// MakeSmall raise their count fields instead of calling them.
		make_big = MotionScaleOverTime.AddTo(gameObject, new Vector3(scale_size, scale_size), 1.0f);
		make_small = MotionScaleOverTime.AddTo(gameObject, new Vector3(-scale_size, -scale_size), 1.0f);
		base_scale_cycle = MotionScaleCycle.AddTo(gameObject, 0.190f, 0.190f, 0.6f, 0f, false);
		// The whole-arrow pulse stays off until SetCurrent(true). The front pulse runs from the
		// start.
		base_scale_cycle.enabled = false;
		front_scale_cycle = MotionScaleCycle.AddTo(front.gameObject, 0.030f, 0.030f, 0.6f, 0f, false);

	}

	/// <summary>
	/// With Triple, hits 0, 1 and 2 give SetMult(2), SetMult(1) and SetHit. With Double, hits 0 and
	/// 1 give SetMult(1) and SetHit. Without either mod, every hit calls SetHit.
	/// </summary>
	public void Hit() {
		if (mods.Contains(Move.Mod.Triple) && hit == 0) {
			SetMult(2);
		}
		else if ((mods.Contains(Move.Mod.Double) && hit == 0) || (mods.Contains(Move.Mod.Triple) && hit == 1)) {
			SetMult(1);
		}
		else if ((!mods.Contains(Move.Mod.Double) && !mods.Contains(Move.Mod.Triple)) || (mods.Contains(Move.Mod.Double) && hit == 1) || (mods.Contains(Move.Mod.Triple) && hit == 2)) {
			SetHit();
		}
		hit++;
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Returns true only after 3 hits for Triple, 2 for Double, and 1 otherwise.
	/// </summary>
	public bool NextMove() {
		if (mods.Contains(Move.Mod.Triple) && hit <= 2) {
			return false;
		}
		else if (mods.Contains(Move.Mod.Double) && hit <= 1) {
			return false;
		}
		else if (hit <= 0) {
			return false;
		}
		return true;
	}

	public void SetSprite(bool robot, bool reaction) {
		// In reaction mode only the front image is drawn.
		back.enabled = !reaction;
		front.enabled = true;
		back.GetComponent<RectTransform>().sizeDelta = size;
		front.GetComponent<RectTransform>().sizeDelta = size;

		if (mods.Contains(Move.Mod.Missing) && robot) {
			front.color = color_1;
		}

		// Missing moves show the unknown sprites to the player. The rotation step below is skipped
		// for them, so the icon stays upright.
		if (mods.Contains(Move.Mod.Missing) && !robot) {
			back.sprite = unknown_back;
			front.sprite = unknown_front;
			front.color = color_1;
		}
		else if (type == TouchInput.TouchType.Tap) {
			back.sprite = tap_back;
			front.sprite = tap_front;
		}
		else {
			back.GetComponent<RectTransform>().sizeDelta = arrow_size;
			front.GetComponent<RectTransform>().sizeDelta = arrow_size;
			back.sprite = arrow_back;
			front.sprite = arrow_front;
		}
		// The rotation is reset before it is applied, so repeated calls do not accumulate.
		back.transform.rotation = Quaternion.identity;
		if (robot || !mods.Contains(Move.Mod.Missing)) {
			back.transform.Rotate(Vector3.forward, Rotate((int)type, mods.Contains(Move.Mod.Flip)));
		}
		// The starting badge shows the total hits needed: 3 for Triple, 2 for Double, otherwise 1.
		if (mods.Contains(Move.Mod.Triple)) {
			SetMult(3);
		}
		else if (mods.Contains(Move.Mod.Double)) {
			SetMult(2);
		}
		else {
			SetMult(1);
		}
		// The robot colour is set last, so it overrides the colour chosen by SetMult.
		if (robot) {
			front.color = Do.GetColor("6A7D98FF");
		}
	}

	/// <summary>
	/// Right or any other type gives 0, Up 90, Left 180 and Down 270. Flip adds 180, so a flipped
	/// Left returns 360.
	/// </summary>
	public static float Rotate(int type, bool flip) {
		int add = flip ? 180 : 0;
		if (type == Move.LEFT)
			return 180 + add;
		if (type == Move.UP)
			return 90 + add;
		if (type == Move.DOWN)
			return 270 + add;
		return add;
	}

	/// <summary>
	/// Priority runs Bomb, then Flip at mult 1, then Missing, then the plain multiplier. A value
	/// above 3 shows the badge without changing its text or colour.
	/// </summary>
	public void SetMult(int mult) {

		if (mods.Contains(Move.Mod.Bomb)) {
			front.color = color_bomb;
			multiplier.gameObject.SetActive(false);
		}
		else if (mods.Contains(Move.Mod.Flip) && mult == 1) {
			front.color = color_flip;
			multiplier.gameObject.SetActive(false);
		}
		else if (mods.Contains(Move.Mod.Missing)) {
			multiplier.gameObject.SetActive(false);
		}
		else if (mult == 1) {
			multiplier.gameObject.SetActive(false);
			front.color = color_1;
		}
		else {

			multiplier.gameObject.SetActive(true);
			if (mult == 2) {
				front.color = color_2;
				multiplier_text.text = "x2";
			}
			
			else if (mult == 3) {
				front.color = color_3;
				multiplier_text.text = "x3";
			}
		}
	}

	public void SetSingle() {
		multiplier.gameObject.SetActive(false);
	}

	public void SetHit() {

	}

	public void SetMove(Move move, bool robot = false) {
		hit = 0;
		// mods now refers to the move's own list, so later changes to either are seen by both.
		mods = move.mods;
		type = (TouchInput.TouchType)move.type;
		SetSprite(robot, false);
	}

	/// <summary>
	/// A bomb hides its images whatever the value of active, and leaves the lens flare unchanged.
	/// The description is always hidden here.
	/// </summary>
	public void SetCurrent(bool active) {
		base_scale_cycle.enabled = active;
		if (mods.Contains(Move.Mod.Bomb)) {
			front.enabled = false;
			back.enabled = false;
			glow.enabled = false;
		}
		else {
			glow.enabled = active;
			lens_flare.gameObject.SetActive(active);
		}
		description_bg.gameObject.SetActive(false);

		if (active) {
			lens_flare.transform.localPosition = new Vector3(-200, 50);
			lens_flare.color = Color.white;
		}

	}

	/// <summary>
	/// Missing uses key move-6 and Bomb uses move-5. Otherwise the type number is appended, so type
	/// 2 looks up move-2.
	/// </summary>
	public void SetDescription() {
		description_bg.gameObject.SetActive(true);
		if (mods.Contains(Move.Mod.Missing)) {
			description.text = Data.Instance.Text.misc["move-6"];
		}
		else if (mods.Contains(Move.Mod.Bomb)) {
			description.text = Data.Instance.Text.misc["move-5"];
		}
		else {
			description.text = Data.Instance.Text.misc["move-" + (int)type];
		}
	}

	/// <summary>
	/// Awake runs inside AddComponent, so all children exist before the arrow is parented. Passing
	/// false to SetParent keeps the local layout.
	/// </summary>
	public static UIMoveArrow New(Transform canvas) {
		UIMoveArrow arrow = new GameObject().AddComponent<UIMoveArrow>();
		arrow.transform.SetParent(canvas, false);
		return arrow;
	}

	public void MakeBig() {
		make_big.count += 5;
	}

	public void MakeSmall() {
		make_small.count += 5;
	}
	public void SetBombProportion(float p) {
	}

}
