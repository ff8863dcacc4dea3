/*
 * Builds a viewer-count display. A screen-shaped image with a wiggling antenna holds the total
 * count, two mirrored bubbles show a streak bonus and a pause penalty, and a small marker sits
 * beside it. New creates the object under a canvas, and adding the component runs Awake, which
 * builds every child. AddViewer calls Set on the total with 1 and pops its scale to 1, so its
 * scale motion eases it back to 0.8. It also sets the antenna wiggle speed. SetStreak and SetPause
 * show their bubble with labelled text and replay its slide, and HideBonuses hides both.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameScore : MonoBehaviour
{
  Image tv;
  Image antennae;
  ViewersAmount total_viewers;

  Image streak_bg;
  ViewersAmount streak_viewers;

  Image pause_bg;
  ViewersAmount pause_viewers;

  public Image perfect;

  void Awake()
  {
    // The image goes on this object itself, so the screen is the root. Its bottom pivot makes the
    // children's positions measured up from its base.
    tv = gameObject.AddComponent<Image>();
    tv.sprite = LoadSprites.Load(LoadSprites.UIMODE, "viewers bg");
    tv.GetComponent<RectTransform>().sizeDelta = new Vector2(280f, 200f);
    tv.GetComponent<RectTransform>().pivot = new Vector2(.5f, 0f);

    antennae = Do.CreateImage(transform, LoadSprites.Load(LoadSprites.UIMODE, "viewers wiggle"), 180f, 80f);
    antennae.GetComponent<RectTransform>().pivot = new Vector2(.5f, 0f);
    antennae.transform.localPosition = new Vector3(0f, 190f);
    antennae.gameObject.AddComponent<MotionWiggle>();

    total_viewers = ViewersAmount.New(transform, Do.GetColor("4bc9d9"));
    // The resting scale is 0.8. AddViewer jumps it to 1 so each update visibly pops and settles.
    MotionScaleTarget.AddTo(total_viewers.gameObject, new Vector3(.8f, .8f), .3f, 1f, true);
    total_viewers.transform.localPosition = new Vector3(-60, 110);

    streak_bg = Do.CreateImage(transform, LoadSprites.Load(LoadSprites.UIMODE, "mini dialogue box"), 400f, 200f);
    streak_bg.color = Do.GetColor("5420ff");
    // The bubble is mirrored horizontally. The count inside gets a negative x scale of 0.65 to
    // undo the mirror so the digits read forward.
    streak_bg.transform.localScale = new Vector3(-1, 1);
    // Resting spot is (-100, 400). SetStreak places the bubble at (-50, 300) on each call, so it
    // slides in again every time.
    MotionPosTarget.AddTo(streak_bg.gameObject, new Vector3(-100, 400), .3f, true, false, false);

    streak_viewers = ViewersAmount.New(streak_bg.transform, Color.white, ViewersAmount.Type.plus);
    streak_viewers.transform.localScale = new Vector3(-.65f, .65f);
    streak_viewers.transform.localPosition = new Vector3(75, 15);
    streak_bg.gameObject.SetActive(false);

    pause_bg = Do.CreateImage(transform, LoadSprites.Load(LoadSprites.UIMODE, "mini dialogue box"), 400f, 200f);
    pause_bg.color = Do.GetColor("ff0000");
    pause_bg.transform.localScale = new Vector3(-1, 1);
    // Uses the same slide as the streak bubble, so the two share one spot and the one shown last
    // appears there.
    MotionPosTarget.AddTo(pause_bg.gameObject, new Vector3(-100, 400), .3f, true, false, false);

    pause_viewers = ViewersAmount.New(pause_bg.transform, Color.white, ViewersAmount.Type.minus);
    pause_viewers.transform.localScale = new Vector3(-.65f, .65f);
    pause_viewers.transform.localPosition = new Vector3(75, 15);
    pause_bg.gameObject.SetActive(false);

    // Public so other code can show, hide or recolour the marker.
    perfect = Do.CreateImage(transform, LoadSprites.Load(LoadSprites.UIALL, "perfect"), 40f, 40f);
    perfect.transform.localPosition = new Vector3(-95f, 170f);
    perfect.color = Do.GetColor("a759ff");
  }

  public void HideBonuses()
  {
    streak_bg.gameObject.SetActive(false);
    pause_bg.gameObject.SetActive(false);
  }

  public void AddViewer()
  {
    total_viewers.Set(1, string.Empty, null, true, true);
    total_viewers.transform.localScale = new Vector3(1f, 1f);

    antennae.GetComponent<MotionWiggle>().speed = 10f;
  }

  public void SetViewers(int amount)
  {
    total_viewers.Set(amount, string.Empty, null, true);
  }

  public void SetStreak(int amount)
  {
    streak_bg.gameObject.SetActive(true);
    streak_viewers.Set(amount, Data.Instance.Text.misc["streak"], null, true);
    streak_bg.transform.localPosition = new Vector3(-50f, 300f);
  }

  public void SetPause(int amount)
  {
    pause_bg.gameObject.SetActive(true);
    // The label text comes from the shared misc text table under the key "pause".
    pause_viewers.Set(amount, Data.Instance.Text.misc["pause"], null, true);
    pause_bg.transform.localPosition = new Vector3(-50f, 300f);
  }

  /// <summary>
  /// SetParent with one argument keeps the world transform, so the object keeps its world placement
  /// rather than adopting canvas-local values.
  /// </summary>
  public static GameScore New(Transform canvas)
  {
    GameScore gs = new GameObject().AddComponent<GameScore>();
    gs.transform.SetParent(canvas);
    return gs;
  }
}
