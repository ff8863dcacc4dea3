/*
 * Builds a framed TV display. Awake stacks a base slide, a transparent slide, a caption box,
 * static, four solid masks, the frame, a pulsing overlay and glow, and a fade mask, then adds
 * shake and scale motions. UI children draw in sibling order, so each later child covers the
 * earlier ones. NewTV creates the object, sets the caption and parents it. LoadTVScenes attaches
 * the sprite sets to the slide.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITV : MonoBehaviour {
	public Image tv_frame;
	public Image tv_slide_base;
	public Image tv_slide;
	public UITextBox tv_text;
	public Image tv_overlay;
	public Image tv_glow;
	public Image mask_left;
	public Image mask_right;
	public Image mask_up;
	public Image mask_down;
	public Image fade_mask;
	public TVStatic tv_static;

	public MotionPosShake shake;
	public MotionScaleTarget scale_target;

	void Awake() {


		tv_slide_base = Do.CreateImage(transform, Do.GetSprite("UI/TV Scenes", 7), 1280, 930);
		tv_slide_base.transform.SetPosition(0, 25);

		tv_slide = Do.CreateImage(transform, Do.GetSprite("UI/TV Scenes", 0), 1280, 930);
		tv_slide.transform.SetPosition(0, 25);
		// The slide starts fully transparent, so only the base slide shows until its alpha is
		// raised.
		tv_slide.color = new Color(1, 1, 1, 0);

		tv_text = UITextBox.New(transform, string.Empty, 800, 400, 70, "Av-HeavyO", FontStyle.Italic, TextAnchor.MiddleRight, Do.GetColor("144047FF"), Do.GetColor("F9BC26FD"));
		tv_text.transform.SetPosition(-270, -360);
		tv_text.text.transform.SetPosition(-30, 0, true);
		tv_text.GetComponent<Image>().sprite = LoadSprites.Load(LoadSprites.UIALL, "skewed box");

		tv_static = TVStatic.New(transform, 1542, 960, 20, 0.13f);
		tv_static.transform.SetPosition(0, -50);
		tv_static.transform.Rotate(Vector3.forward, -5);

		mask_down = Do.CreateImage(transform, Do.GetColor("160044FF"), 2592, 1200);
		// A bottom-edge pivot makes this mask span from y -1750 up to y -550.
		mask_down.GetComponent<RectTransform>().pivot = new Vector2(.5f, 0);
		mask_down.transform.localPosition = new Vector3(0, -1750);

		mask_left = Do.CreateImage(transform, Do.GetColor("160044FF"), 875, 1140);
		mask_left.transform.localPosition = new Vector3(-1110, -20);

		mask_right = Do.CreateImage(transform, Do.GetColor("160044FF"), 875, 1140);
		mask_right.transform.localPosition = new Vector3(1110, -20);

		mask_up = Do.CreateImage(transform, Do.GetColor("160044FF"), 2592, 1000);
		mask_up.transform.localPosition = new Vector3(0, 1000);

		tv_frame = Do.CreateImage(transform, LoadSprites.Load(LoadSprites.UIMODE, "TV"), 1400, 1100);
		tv_overlay = Do.CreateImage(transform, LoadSprites.Load(LoadSprites.UIMODE, "TV Overlay"), 1580, 1200);

		tv_overlay.transform.SetPosition(0, 20);
		MotionColorCycle.AddTo(tv_overlay.gameObject, new Color(1, 1, 1, 0.7f), new Color(1, 1, 1, 0.5f), 0.04f);

		tv_glow = Do.CreateImage(transform, LoadSprites.Load(LoadSprites.UIMODE, "TV Glow"), 1700, 900);
		tv_glow.transform.SetPosition(0, -1100);
		MotionColorCycle.AddTo(tv_glow.gameObject, new Color(1, 1, 1, 0.5f), new Color(1, 1, 1, 0.7f), 0.04f);

		fade_mask = Do.CreateImage(transform, Do.GetColor("160044FF"), 1472, 2592);
		// The fade mask starts opaque and fades toward the same colour at zero alpha, revealing
		// the TV beneath it.
		MotionColorTarget.AddTo(fade_mask.gameObject, Do.GetColor("16004400"), 0.1f, 1);
		fade_mask.transform.localPosition = new Vector3(0, -370);

		shake = MotionPosShake.AddTo(gameObject, 0, 0, 0.88f);
		scale_target = MotionScaleTarget.AddTo(gameObject, new Vector3(1, 1, 1), 0.01f, 1.2f, true);
	}

	public void LoadTVScenes() {
		SpriteData.AddTo(tv_slide.gameObject, 
		                 Do.GetSprites("UI/TV Scenes"),
		                 Do.GetSprites("UI/TV Scenes 2")
		                 );
	}

	void OnDestroy() {
		// Both slide sprite references are cleared when the TV is destroyed.
		tv_slide.sprite = null;
		tv_slide_base.sprite = null;
	}

	public static UITV NewTV(Transform canvas, string action_news) {
		UITV tv_image = new GameObject().AddComponent<UITV>();
		// Awake has already run inside AddComponent, so tv_text exists when the caption is
		// written.
		tv_image.tv_text.text.text = action_news;
		tv_image.gameObject.AddComponent<Image>();
		tv_image.transform.SetParent(canvas, false);
		// Adding the Image gives the root a RectTransform. Its size is then set to zero, so the
		// root image takes up no area.
		tv_image.GetComponent<RectTransform>().sizeDelta = new Vector2(0, 0);
		tv_image.name = "TV Image";

		return tv_image;
	}
}
