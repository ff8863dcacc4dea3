/*
 * Builds the per-world detail panel once in Awake and refills it in Set each time a world is
 * opened. Set picks the texts and world colors, rewires the play, follow-up and exit buttons, and
 * then lays out the screen from save data. Parts that are unavailable are moved to y 5184, outside
 * the 2592-high panel, instead of being deactivated, and locks cover modes whose unlock is not
 * met. Update narrows the title so it fits within 1372 units. Worlds are 1-based and the color and
 * offset tables hold five entries, so Set takes indexes 1 to 5.
 */
using UnityEngine;
using UnityEngine.UI;

public class WorldDetails : MonoBehaviour
{
  /// <summary>
  /// Indexed by world_idx-1; the light colors tint the score boxes and the dark ones tint the
  /// buttons and their backgrounds.
  /// </summary>
  static Color[] world_colors_light = new Color[] {
    Do.GetColor("FF5870FF"),
    Do.GetColor("83EBFFFF"),
    Do.GetColor("FF6BFBFF"),
    Do.GetColor("C8FF80FF"),
    Do.GetColor("FCDFFFFF"),
  };
  static Color[] world_colors_dark = new Color[] {
    Do.GetColor("002EB6FF"),
    Do.GetColor("00AC2CFF"),
    Do.GetColor("280062FF"),
    Do.GetColor("FF3897FF"),
    Do.GetColor("B77CFFFF"),
  };

  /// <summary>
  /// Only x is used, shifting the story and challenge backgrounds 20 units left or right depending
  /// on the world.
  /// </summary>
  static Vector2[] world_offset_mult = new Vector2[] {
    new Vector2(-1, -1),
    new Vector2(-1, 1),
    new Vector2(1, 1),
    new Vector2(-1, -1),
    new Vector2(1, -1),
  };

  Text title;
  Text title_shadow;
  Image exit;

  Image play_story_bg;
  Image play_challenge_bg;
  Image play_follow_up_bg;

  SkewedButton play_story;
  SkewedButton play_challenge;
  SkewedButton play_follow_up;

  Image score_follow_up;
  ViewersAmount score_follow_up_viewers;

  HighScores scores_story;
  HighScores scores_challenge;

  Lock challenge_lock;
  Lock extra_lock;
  Image challenge_new;

  void Awake()
  {
    name = "World Details";
    gameObject.AddComponent<Canvas>();
    gameObject.AddComponent<GraphicRaycaster>();
    MotionPosTarget.AddTo(gameObject, Vector3.zero, 0.3f);
    MotionActive.AddTo(gameObject);
    GetComponent<RectTransform>().sizeDelta = new Vector2(1472, 2592);

    // The shadow is created first so that the title draws over it.
    title_shadow = UITextBox.NewText(transform, string.Empty, 1372, 300, 180, "Av-BlackO", FontStyle.Normal, TextAnchor.LowerCenter, Do.GetColor("350D7AFF"), ContentSizeFitter.FitMode.PreferredSize);
    title_shadow.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
    title = UITextBox.NewText(transform, string.Empty, 1372, 300, 180, "Av-BlackO", FontStyle.Normal, TextAnchor.LowerCenter, Color.white, ContentSizeFitter.FitMode.PreferredSize);
    title.transform.localPosition = new Vector3(0, 950);
    title.transform.localScale = new Vector3(0.8f, 0.8f, 1f);

    play_story_bg = Do.CreateImage(transform, LoadSprites.Load(LoadSprites.UIALL, "skewed box"), 640, 950);
    play_story = new GameObject().AddComponent<SkewedButton>().Init(transform, Color.white, true, string.Empty);
    play_challenge_bg = Do.CreateImage(transform, LoadSprites.Load(LoadSprites.UIALL, "skewed box"), 640, 950);
    play_challenge = new GameObject().AddComponent<SkewedButton>().Init(transform, Color.white, true, string.Empty);
    scores_story = HighScores.New(transform);
    scores_challenge = HighScores.New(transform);

    score_follow_up = Do.CreateImage(transform, LoadSprites.Load(LoadSprites.UIALL, "skewed box"), 1240, 200);
    score_follow_up_viewers = ViewersAmount.New(score_follow_up.transform, Color.white, null);
    score_follow_up_viewers.transform.localPosition = new Vector3(290, 0);
    score_follow_up_viewers.transform.localScale = new Vector3(0.85f, 0.85f);
    play_follow_up = new GameObject().AddComponent<SkewedButton>().Init(transform, Color.white, true, string.Empty);
    exit = Do.CreateImage(transform, LoadSprites.Load(LoadSprites.UIALL, "exit"), 150, 150);
    // Its listener is attached in Set, where it closes the panel.
    exit.gameObject.AddComponent<Button>();

    exit.transform.localPosition = new Vector3(625, 1075);

    challenge_lock = Lock.New(transform, 700, 600);
    // challenge_lock covers the challenge column and extra_lock covers the follow-up row.
    extra_lock = Lock.New(transform, 1370, 250);
  }

  void Update()
  {
    // Squeezes only x: a title 1715 wide gets scale 0.8 and fits 1372. This replaces the 0.8 set
    // in Awake, and the shadow copies the scale to stay aligned.
    if (title.GetComponent<RectTransform>().sizeDelta.x > 1372)
      title.transform.localScale = new Vector3(1372/title.GetComponent<RectTransform>().sizeDelta.x, 1f, 1f);
    else
      title.transform.localScale = Vector3.one;
    title_shadow.transform.localScale = title.transform.localScale;
  }

  public void Set(int world_idx, Main main, Sounds sounds)
  {
    title.text = Data.Instance.Text.misc[$"area-{world_idx}"];
    title_shadow.text = Data.Instance.Text.misc[$"area-{world_idx}"];
    // Places the shadow 15 units off the title along a per-world diagonal with the same signs as
    // world_offset_mult.
    title_shadow.transform.localPosition = (new Vector3[] {
      new Vector3(-15, -15),
      new Vector3(-15, 15),
      new Vector3(15, 15),
      new Vector3(-15, -15),
      new Vector3(15, -15),
    })[world_idx-1]+title.transform.localPosition;

    // Shows the continue text when Data.current_world is this world.
    if (Data.current_world == world_idx)
      play_story.text.text = Data.Instance.Text.misc["continue-story"];
    else
      play_story.text.text = Data.Instance.Text.misc["play-story"];
    play_story.SetColor(world_colors_dark[world_idx-1]);
    scores_story.GetComponent<Image>().color = world_colors_light[world_idx-1];
    play_story_bg.color = world_colors_dark[world_idx-1];
    play_story_bg.transform.localPosition = new Vector3(-360 + world_offset_mult[world_idx-1].x*20, 200);

    play_challenge.text.text = Data.Instance.Text.misc["play-challenge"];
    play_challenge.SetColor(world_colors_dark[world_idx-1]);
    scores_challenge.GetComponent<Image>().color = world_colors_light[world_idx-1];
    play_challenge_bg.color = world_colors_dark[world_idx-1];
    play_challenge_bg.transform.localPosition = new Vector3(360 + world_offset_mult[world_idx-1].x*20, 200);

    scores_story.Set(Game.Type.Story, world_idx);
    scores_challenge.Set(Game.Type.Challenge, world_idx);

    play_follow_up.text.text = Data.Instance.Text.misc["play-follow-up"];
    play_follow_up.SetColor(world_colors_dark[world_idx-1]);
    score_follow_up.color = world_colors_dark[world_idx-1];

    // Clearing first keeps handlers from piling up when Set runs again for another world.
    play_story.GetComponent<Button>().onClick.RemoveAllListeners();
    play_story.GetComponent<Button>().onClick.AddListener(() => {
      Main.StartGame(Game.Type.Story, world_idx, false);
      sounds.PlaySFX("Map Open", 0.92f, 0.0f);
      sounds.PlayVOWithAll("DW", "Win");
    });
    play_challenge.GetComponent<Button>().onClick.RemoveAllListeners();
    play_challenge.GetComponent<Button>().onClick.AddListener(() => {
      Main.StartGame(Game.Type.Challenge, world_idx, false);
      sounds.PlaySFX("Map Open", 0.92f, 0.0f);
      // The voice line follows the world, and each of worlds 1 to 5 has its own voice set.
      if (world_idx == 1)
        sounds.PlayVOWithAll("DW", "Win");
      else if (world_idx == 2)
        sounds.PlayVOWithAll("KO", "Win");
      else if (world_idx == 3)
        sounds.PlayVOWithAll("RAD", "Win");
      else if (world_idx == 4)
        sounds.PlayVOWithAll("ENID", "Win");
      else if (world_idx == 5)
        sounds.PlayVOWithAll("RDW", "Win");
    });
    play_follow_up.GetComponent<Button>().onClick.RemoveAllListeners();
    play_follow_up.GetComponent<Button>().onClick.AddListener(() => {
      // The third argument selects the follow-up run: false for the story button and true here,
      // and both start as Story games.
      Main.StartGame(Game.Type.Story, world_idx, true);
      sounds.PlaySFX("Map Open", 0.92f, 0.0f);
      if (world_idx == 1)
        sounds.PlayVOWithAll("RDW", "Win");
      else
        sounds.PlayVOWithAll("DW", "Win");
    });

    // The follow-up score is the Story score read with the follow-up flag.
    score_follow_up_viewers.Set(Data.GetScore(Game.Type.Story, true, world_idx));

    challenge_lock.Set(Data.world_unlocks[Data.WorldUnlockType.Challenge][world_idx-1]);
    extra_lock.Set(Data.world_unlocks[Data.WorldUnlockType.FollowUp][world_idx-1]);

    // Parked off the panel by default; only the locked follow-up case below brings it back, at y
    // -500.
    extra_lock.transform.localPosition = new Vector3(0, 5184);

    exit.GetComponent<Button>().onClick.RemoveAllListeners();
    exit.GetComponent<Button>().onClick.AddListener(() => {
      gameObject.SetActive(false);
      main.ResetFG();
    });

    // The new badge from an earlier Set is destroyed, so at most one exists.
    if (challenge_new != null)
      Destroy(challenge_new.gameObject);

    // Check what should be in the screen
    if (Data.story_progress < world_idx)
    {
      // Story not reached yet, for example progress 2 when opening world 3: only the story option
      // remains, with the button's own background enlarged and centred, and everything else parked
      // at y 5184.
      play_story.bg.transform.localPosition = new Vector3(0, 143);
      play_story.bg.transform.localScale = new Vector3(1.6f, 1.6f);
      play_story_bg.transform.localPosition = new Vector3(-360, 5184);

      play_challenge.transform.localPosition = new Vector3(360, 5184);
      play_challenge_bg.transform.localPosition = new Vector3(-360, 5184);

      scores_story.transform.localPosition = new Vector3(-360, 5184);
      scores_challenge.transform.localPosition = new Vector3(360, 5184);

      challenge_lock.transform.localPosition = new Vector3(360, 5184);

      play_follow_up.transform.localPosition = new Vector3(0, 5184);
      score_follow_up.transform.localPosition = new Vector3(20, 5184);
    }
    else
    {
      // Story reached: the story and challenge buttons sit side by side, with their score boxes
      // above them.
      play_story.transform.localPosition = new Vector3(-360, -170);
      play_story.transform.localScale = new Vector3(1f, 1f);
      play_challenge.transform.localPosition = new Vector3(360, -170);
      scores_story.transform.localPosition = new Vector3(-360, 360);
      scores_challenge.transform.localPosition = new Vector3(360, 360);
      // Challenge locked: its button and scores are moved away so challenge_lock is what shows
      // there.
      if (!Data.world_unlocks[Data.WorldUnlockType.Challenge][world_idx-1].Unlocked())
      {
        play_challenge.transform.localPosition = new Vector3(360, 5184);
        scores_challenge.transform.localPosition = new Vector3(360, 5184);
      }
      else if (Data.GetScore(Game.Type.Challenge, false, world_idx) == 0)
      {
        // Unlocked but never scored: the button moves up and its score box and background are
        // parked.
        play_challenge.transform.localPosition = new Vector3(360, -70);
        play_challenge_bg.transform.localPosition = new Vector3(-360, 5184);
        scores_challenge.transform.localPosition = new Vector3(360, 5184);
      }
      // The score box shows only when the follow-up has been scored.
      score_follow_up.gameObject.SetActive(false);
      // The follow-up needs story_progress 5; below that it is parked with no lock shown.
      if (Data.story_progress < 5)
      {
        play_follow_up.transform.localPosition = new Vector3(0, 5184);
        score_follow_up.transform.localPosition = new Vector3(20, 5184);
      }
      else
      {
        if (Data.world_unlocks[Data.WorldUnlockType.FollowUp][world_idx-1].Unlocked())
        {
          // An unscored follow-up centres the button; once it has a score, the button shifts left
          // to make room for the score box.
          if (Data.GetScore(Game.Type.Story, true, world_idx) == 0)
          {
            play_follow_up.transform.localPosition = new Vector3(0, -550);
          }
          else
          {
            play_follow_up.transform.localPosition = new Vector3(-250, -550);
            score_follow_up.gameObject.SetActive(true);
          }
        }
        else
        {
          // Locked follow-up: extra_lock is shown in place of the button.
          extra_lock.transform.localPosition = new Vector3(0, -500);
          play_follow_up.transform.localPosition = new Vector3(-250, 5184);
        }
        score_follow_up.transform.localPosition = new Vector3(20, -520);
      }

      // Returned to view for any reached world, undoing the parking done when the story is not
      // reached.
      challenge_lock.transform.localPosition = new Vector3(360, 262);

      // The new badge marks a challenge that is unlocked but has never been scored.
      if (Data.GetScore(Game.Type.Challenge, false, world_idx) == 0 && Data.world_unlocks[Data.WorldUnlockType.Challenge][world_idx-1].Unlocked())
        challenge_new = NewIcon.New(play_challenge.transform, 250, 215, 0.8f);
    }
  }
}
