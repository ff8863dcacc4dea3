/*
 * Builds a game-over screen with two alternative states that share one set of children.
 * ShowButtons shows the banner and a button bar with replay and return buttons. ShowDynamite hides
 * those and shows a character image, a small dialogue bubble with the ad-break text and a spinning
 * loading icon. Each method switches the same children to opposite visibility. It then drops the
 * moving pieces to y -2592 so their position motions slide them up to the targets set in Awake.
 * Awake must run first, and it reads the banner and bubble text once from Data.Instance.Text.misc.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameOver : MonoBehaviour
{
  Image bg;
  Image buttons_bg;
  public SkewedButton return_map;
  public SkewedButton play;

  UITextBox banner;
  Image dynamite;
  Image dialogue;
  Text dialogue_text;
  Image loading_ad;

  void Awake()
  {
    name = "Game Over";

    bg = Do.CreateImage(transform, LoadSprites.Load(LoadSprites.UIMODE, "GameOver"), 1482f, 2602f);
    bg.transform.localScale = Do.ScaleProportion(bg.transform.localScale);
    // The background cycles slowly between white and a second colour.
    MotionColorCycle.AddTo(bg.gameObject, Color.white, Do.GetColor("ECECECFF"), .01f, .003f);

    banner = UITextBox.New(transform, string.Empty, 1300f, 500f, 180, "av-blackO", FontStyle.Normal, TextAnchor.MiddleCenter, Color.white, Do.GetColor("160044FF"));
    banner.GetComponent<Image>().sprite = LoadSprites.Load(LoadSprites.UIALL, "skewed box");
    Do.SetPosition(banner, 0f, 405f);

    buttons_bg = Do.CreateImage(transform, Do.GetColor("46007AFF"), Do.ScaleProportion(1200f), 400f);
    buttons_bg.transform.localPosition = new Vector3(0f, -1050f);
    // The target is read after the bar is placed at y -1050. When ShowButtons resets the bar to
    // -2592, it slides back up to that spot.
    MotionPosTarget.AddTo(buttons_bg.gameObject, Do.GetPosition(buttons_bg), .3f, true, false, false);

    // Both buttons are children of the bar, so they travel with it. They are public so other code
    // can attach their actions.
    play = new GameObject().AddComponent<SkewedButton>().Init(buttons_bg.transform, Do.GetColor("00D82EFF"), false, LoadSprites.Load(LoadSprites.UIALL, "replay"));
    play.transform.localScale = new Vector3(.8f, .8f);
    play.transform.localPosition = new Vector3(300, 0);

    return_map = new GameObject().AddComponent<SkewedButton>().Init(buttons_bg.transform, Do.GetColor("FF0064FF"), false, LoadSprites.Load(LoadSprites.UIALL, "skewed box"));
    return_map.transform.localScale = new Vector3(.8f, .8f);
    return_map.transform.localPosition = new Vector3(-300, 0);

    dynamite = Do.CreateImage(transform, Do.GetSprite("Characters/DW 2", 13), 1300f, 2500f);
    // Starts hidden. After ShowDynamite drops it to -2592, it slides up to (-220, -800).
    MotionPosTarget.AddTo(dynamite.gameObject, new Vector3(-220, -800), .3f, true, false, false);
    dynamite.transform.localScale = new Vector3(.7f, .7f);
    dynamite.gameObject.SetActive(false);

    dialogue = Do.CreateImage(transform, LoadSprites.Load(LoadSprites.UIMODE, "mini dialogue box"), 1000f, 500f);
    // After ShowDynamite drops it, the bubble slides up to (200, 400).
    MotionPosTarget.AddTo(dialogue.gameObject, new Vector3(200, 400), .27f, true, false, false);
    dialogue_text = UITextBox.NewText(dialogue.transform, string.Empty, 900f, 350f, 70, "Lakefont", FontStyle.Normal, TextAnchor.MiddleCenter, Color.black);
    dialogue_text.transform.localPosition = new Vector3(0, 30f);
    dialogue.gameObject.SetActive(false);

    loading_ad = Do.CreateImage(transform, LoadSprites.Load(LoadSprites.UIALL, "loading"), 100f, 100f);
    loading_ad.transform.localPosition = new Vector3(0f, 840f);
    // Spins continuously while the ad-break state is shown.
    MotionRotateOverTime.AddTo(loading_ad.gameObject, 10f, 1f, -1, 0f);
    loading_ad.gameObject.SetActive(false);

    // The text is set once here. Later states only toggle visibility and do not change it.
    banner.text.text = Data.Instance.Text.misc["gameover"];
    dialogue_text.text = Data.Instance.Text.misc["ad-break"];
  }

  /// <summary>
  /// Switches to the ad-break state and restarts the image and bubble slide-in from below.
  /// </summary>
  public void ShowDynamite()
  {
    dynamite.gameObject.SetActive(true);
    dynamite.transform.localPosition = new Vector3(-300, -2592);
    dialogue.gameObject.SetActive(true);
    dialogue.transform.localPosition = new Vector3(0, -2592);
    loading_ad.gameObject.SetActive(true);
    banner.gameObject.SetActive(false);
    buttons_bg.gameObject.SetActive(false);
  }

  /// <summary>
  /// Switches to the button state and restarts the button bar's slide-in from below.
  /// </summary>
  public void ShowButtons()
  {
    dynamite.gameObject.SetActive(false);
    dialogue.gameObject.SetActive(false);
    loading_ad.gameObject.SetActive(false);
    banner.gameObject.SetActive(true);
    buttons_bg.gameObject.SetActive(true);
    buttons_bg.transform.localPosition = new Vector3(0f, -2592f);
  }
}
