/*
 * Builds a dialogue panel: a text box whose background height follows its text, a round portrait
 * with a face icon, a name plate and a pulsing tap marker, all parked far below the view until
 * used. Init fills the panel from a Dialogue, colours it by speaker id, mirrors the layout by the
 * hero flag and picks the box sprite, then moves the panel 600 units above Game.dia_y at 0.3
 * height. The attached position and scale motions then ease it down onto dia_y at full size. Each
 * frame Update resizes the backgrounds from the current text size and places the portrait and name
 * plate using the hero flag that Init stored. MakePrevious and Exit send the panel to a new target
 * and dim and shrink it through Deactivate.
 */
using UnityEngine;
using UnityEngine.UI;

public class DiaBox : MonoBehaviour
{
  /// <summary>
  /// The SpriteData on this image holds three sprites: index 0 normal, 1 shout, 2 electronic. Init
  /// picks one of them.
  /// </summary>
  Image text_bg;
  Text text;
  Image char_bg;
  Image char_icon;
  Image name_bg;
  Text name_text;
  Image tap_bg;
  Image tap;

  void Awake()
  {
    name = "Dia Box";

    text_bg = Do.CreateImage(transform, LoadSprites.Load(LoadSprites.UIMODE, "diabox"), 1100f, 300f);
    SpriteData.AddTo(text_bg.gameObject,
      LoadSprites.Load(LoadSprites.UIMODE, "diabox"),
      LoadSprites.Load(LoadSprites.UIMODE, "diabox_shout"),
      LoadSprites.Load(LoadSprites.UIMODE, "diabox_electronic")
    );
    // The bottom pivot keeps the box's base fixed, so when Update makes it taller it grows upward.
    text_bg.GetComponent<RectTransform>().pivot = new Vector2(.5f, 0f);
    text = UITextBox.NewText(text_bg.transform, string.Empty, 950f, 200f, 80, "Lakefont", FontStyle.Normal, TextAnchor.MiddleCenter, Color.black, null, ContentSizeFitter.FitMode.PreferredSize);

    // The portrait circle sits under this object, not under text_bg, so it is not flipped when
    // text_bg is mirrored.
    char_bg = Do.CreateImage(transform, LoadSprites.Load(LoadSprites.UIALL, "circle"), 250f, 250f);
    char_icon = Do.CreateImage(char_bg.transform, 300f, 300f);
    MotionScaleCycle.AddTo(char_icon.gameObject, .05f, .05f, 1f, 0f, false);

    name_bg = Do.CreateImage(transform, LoadSprites.Load(LoadSprites.UIMODE, "diabox_name"), 800f, 100f);
    name_text = UITextBox.NewText(name_bg.transform, string.Empty, 800f, 100f, 46, "Av-Heavy", FontStyle.Normal, TextAnchor.MiddleCenter, Color.white, ContentSizeFitter.FitMode.PreferredSize, null);

    tap_bg = Do.CreateImage(transform, LoadSprites.Load(LoadSprites.UIALL, "circle"), 100f, 100f);
    MotionScaleCycle.AddTo(tap_bg.gameObject, .1f, .1f, 1f, 0f, false);
    tap = Do.CreateImage(tap_bg.transform, LoadSprites.Load(LoadSprites.UIALL, "tap"), 90f, 90f);

    // The position target is set to the same off-screen spot, so the panel stays parked until Init
    // moves the target.
    Do.SetPosition(this, 0f, -2592f, false, false);
    MotionPosTarget.AddTo(gameObject, new Vector3(0f, -2592f), .26f, true, false, false);
    MotionScaleTarget.AddTo(gameObject, Vector3.one, .3f, 1f, true);
  }

  void Update()
  {
    // Example: a text 200 high gives a box 300 high, and a name 400 wide gives a plate 500 wide.
    text_bg.GetComponent<RectTransform>().sizeDelta = new Vector2(1100f, text.GetComponent<RectTransform>().sizeDelta.y + 100f);
    name_bg.GetComponent<RectTransform>().sizeDelta = new Vector3(name_text.GetComponent<RectTransform>().sizeDelta.x + 100f, 100f);

    if (hero)
    {
      // The portrait is centred on the box's height at its left edge for the hero and at its right
      // edge otherwise. The name plate sits 10 units above the box top, on the side away from the
      // portrait.
      char_bg.transform.localPosition = new Vector3(-575f, text_bg.GetComponent<RectTransform>().sizeDelta.y / 2f);
      name_bg.transform.localPosition = new Vector3(150f, text_bg.GetComponent<RectTransform>().sizeDelta.y + 10f);
    }
    else
    {
      char_bg.transform.localPosition = new Vector3(575f, text_bg.GetComponent<RectTransform>().sizeDelta.y / 2f);
      name_bg.transform.localPosition = new Vector3(-150f, text_bg.GetComponent<RectTransform>().sizeDelta.y + 10f);
    }
  }

  public void Setup(Transform parent)
  {
    transform.SetParent(parent, false);
  }

  /// <summary>
  /// Written by Init and read every frame by Update. It is false until Init runs.
  /// </summary>
  bool hero;

  public void Init(Dialogue dialogue, bool hero, bool shout, bool radio, int char_icon_idx, int font_size)
  {
    text_bg.color = Color.white;
    text.text = dialogue.text;
    text.fontSize = font_size;
    // A missing face sprite is hidden by zero alpha rather than being left to draw as a plain
    // white rectangle.
    char_icon.sprite = Data.face_sprites[dialogue.speaker.id][char_icon_idx];

    if (char_icon.sprite == null)
    {
      char_icon.color = new Color(1f, 1f, 1f, 0f);
    }
    else
    {
      char_icon.color = Color.white;
    }

    char_icon.GetComponent<MotionScaleCycle>().Reset(.05f, .05f);

    char_bg.color = Data.GetColor(dialogue.speaker.id, true);
    name_text.text = dialogue.speaker.name.ToUpper();
    name_bg.color = Data.GetColor(dialogue.speaker.id, false);
    tap.color = Data.GetColor(dialogue.speaker.id, false);
    tap_bg.gameObject.SetActive(true);
    tap_bg.GetComponent<MotionScaleCycle>().Reset(.1f, .1f);

    // The panel starts 600 above dia_y and squashed to 0.3 height. The motion targets then slide
    // it down and stretch it back to full size.
    Do.SetPosition(this, 0f, Game.dia_y + 600f);

    GetComponent<MotionPosTarget>().target = new Vector3(0f, Game.dia_y);
    transform.localScale = new Vector3(1f, .3f);
    GetComponent<MotionScaleTarget>().target = new Vector3(1f, 1f);

    this.hero = hero;

    // For non-hero lines the box is mirrored by a negative x scale. Its child text is mirrored
    // again so the two flips cancel and the text reads forward.
    if (hero)
    {
      text_bg.transform.localPosition = new Vector3(120f, 0f);
      text_bg.transform.localScale = Vector3.one;
      text.transform.localScale = Vector3.one;
      tap_bg.transform.localPosition = new Vector3(635f, 22f);
      char_icon.transform.localScale = Vector3.one;

      // In hero layout the face is flipped unless the id is DW, RDW or listed in
      // AnimationData.supports. In the other layout only those ids are flipped, so the two groups
      // face opposite ways.
      if (dialogue.speaker.id != "DW" &&
          dialogue.speaker.id != "RDW" &&
          !AnimationData.supports.Contains(dialogue.speaker.id))
        char_icon.transform.localScale = new Vector3(-1f, 1f, 1f);
    }
    else
    {
      text_bg.transform.localPosition = new Vector3(-120f, 0f);
      text_bg.transform.localScale = new Vector3(-1f, 1f, 1f);
      text.transform.localScale = new Vector3(-1f, 1f, 1f);
      tap_bg.transform.localPosition = new Vector3(350f, 22f);
      char_icon.transform.localScale = Vector3.one;

      if (dialogue.speaker.id == "DW" ||
          dialogue.speaker.id == "RDW" ||
          AnimationData.supports.Contains(dialogue.speaker.id) ||
          dialogue.speaker.id == "RDW")
        char_icon.transform.localScale = new Vector3(-1f, 1f, 1f);
    }

    // Shout takes priority when both shout and radio are set.
    if (shout)
      text_bg.sprite = text_bg.GetComponent<SpriteData>().sprites[1];
    else if (radio)
      text_bg.sprite = text_bg.GetComponent<SpriteData>().sprites[2];
    else
      text_bg.sprite = text_bg.GetComponent<SpriteData>().sprites[0];
  }

  public void MakePrevious()
  {
    // The panel moves to dia_y lowered by its own box height plus 100, so the next panel does not
    // overlap it. For example, a 300-high box goes to dia_y - 400.
    GetComponent<MotionPosTarget>().target = new Vector3(0f, Game.dia_y - text_bg.GetComponent<RectTransform>().sizeDelta.y - 100f);
    Deactivate();
  }

  public void Exit()
  {
    // The exit target also depends on the box height. For example, a 300-high box goes to -1796.
    GetComponent<MotionPosTarget>().target = new Vector3(0f, -1296 - text_bg.GetComponent<RectTransform>().sizeDelta.y - 200f);
    Deactivate();
  }

  /// <summary>
  /// Shared by MakePrevious and Exit. It tints the box, hides the tap marker, stops the portrait
  /// pulse by resetting it to zero amplitude, and sets the scale target to 0.7.
  /// </summary>
  void Deactivate()
  {
    text_bg.color = Do.GetColor("A7BAFF");
    tap_bg.transform.localScale = Vector3.one;
    tap_bg.gameObject.SetActive(false);
    char_icon.GetComponent<MotionScaleCycle>().Reset(0f, 0f);

    GetComponent<MotionScaleTarget>().target = new Vector3(.7f, .7f);
  }
}
