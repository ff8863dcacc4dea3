/*
 * Builds one world's button on the map: award and perfect badges that show only when earned, plus
 * a world picture that scales in and then pulses. Worlds beyond the next playable one, capped at
 * 6, keep a hidden picture and get no click handler. Every other world opens its submenu when
 * clicked.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class WorldButton : MonoBehaviour
{
  Image icon;
  Image award1;
  Image award2;
  Image perfect1;
  Image perfect2;

  Color black_color = Do.GetColor("010023FF");

  public void Setup(Transform parent, int world_num, Main main)
  {
    transform.SetParent(parent, false);

    award1 = Do.CreateImage(transform, LoadSprites.Load(LoadSprites.UIMODE, "award"), 70, 70);
    award1.transform.localPosition = new Vector3(243, -100);
    award2 = Do.CreateImage(transform, LoadSprites.Load(LoadSprites.UIMODE, "award"), 70, 70);
    award2.transform.localPosition = new Vector3(243, -20);

    perfect1 = Do.CreateImage(transform, LoadSprites.Load(LoadSprites.UIALL, "perfect"), 50, 50);
    perfect1.transform.localPosition = new Vector3(250, 54);
    perfect2 = Do.CreateImage(transform, LoadSprites.Load(LoadSprites.UIALL, "perfect"), 50, 50);
    perfect2.transform.localPosition = new Vector3(241, 85);

    // The badges must exist before SetAwards hides them.
    SetAwards(world_num);

    icon = gameObject.AddComponent<Image>();
    icon.sprite = LoadSprites.Load(LoadSprites.UIMODE, $"world {world_num}");
    icon.GetComponent<RectTransform>().sizeDelta = new Vector2(600, 550);
    MotionScaleTarget.AddTo(icon.gameObject, Vector3.one, 0.3f, 1f).count = 6;
    icon.transform.localScale = new Vector3(0.01f, 0.01f);
    MotionScaleCycle.AddTo(icon.gameObject, 0.02f, 0.02f, 2f);

    // With story_progress 2, worlds 1 to 3 are clickable; at progress 5 or more the cap allows
    // worlds up to 6.
    if (world_num > Math.Min(Data.story_progress+1, 6))
      icon.enabled = false;
    else
      gameObject.AddComponent<Button>().onClick.AddListener(() => main.OpenSubMenu(world_num, true));
  }

  void Update()
  {
  }

  void SetAwards(int world_num)
  {
    // An award shows once the score reaches the threshold ScoreData returns at index 4. award1 and
    // perfect1 track story results, award2 tracks the challenge score and perfect2 the follow-up
    // perfect. world_num is 1-based.
    if (Data.GetScore(Game.Type.Story, false, world_num) < ScoreData.GetScoreIndex(Game.Type.Story, world_num, 4))
      award1.gameObject.SetActive(false);
    if (!Data.story_perfects[world_num-1])
      perfect1.gameObject.SetActive(false);

    if (Data.GetScore(Game.Type.Challenge, false, world_num) < ScoreData.GetScoreIndex(Game.Type.Challenge, world_num, 4))
      award2.gameObject.SetActive(false);
    if (!Data.follow_up_perfects[world_num-1])
      perfect2.gameObject.SetActive(false);
  }
}
