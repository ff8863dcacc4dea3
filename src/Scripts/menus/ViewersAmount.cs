/*
 * Shows a viewer count with a viewers icon, an optional plus, minus or award icon, and text, all
 * built in code on Awake. Set writes the number, either absolute or relative, with an optional
 * smaller description. SetTrickle makes Update count the shown number up toward a target over
 * several frames. New creates one under a parent and colors all three parts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ViewersAmount : MonoBehaviour
{
  public enum Type {plus, minus, award}

  public static Dictionary<Type, float> sizes = new Dictionary<Type, float>()
  {
    [Type.plus] = 0.7f,
    [Type.minus] = 0.7f,
    [Type.award] = 1f,
  };

  public Text text;
  public Image viewers_icon;
  public Image type_icon;

  public int trickle_last;
  public int trickle_next;

  int amt;

  void Awake()
  {
    viewers_icon = gameObject.AddComponent<Image>();
    viewers_icon.sprite = LoadSprites.Load(LoadSprites.UIALL, "viewers");

    type_icon = Do.CreateImage(transform, 90, 90);
    type_icon.transform.localPosition = new Vector3(-90, 0);

    text = UITextBox.NewText(transform, string.Empty, 400, 200, 80, "Av", FontStyle.Normal, TextAnchor.MiddleLeft, Color.white, ContentSizeFitter.FitMode.PreferredSize);
    text.GetComponent<RectTransform>().pivot = new Vector2(0, 0.5f);
    text.transform.localPosition = new Vector3(50, -10);
  }

  void Update()
  {
    // If the target is not above the last shown value, trickle_last snaps to it with no redraw.
    if (trickle_next > trickle_last)
    {
      // Rounds up to the next multiple of 10 while below the target's tens, then steps by 1: from
      // 3 toward 25 it shows 10, 20, 21 and so on to 25.
      if (trickle_last < (trickle_next/10)*10)
        trickle_last += 10-(trickle_last%10);
      else
        trickle_last++;
      // A single int argument resolves to the int overload, which keeps the type icon and the
      // current colors.
      Set(trickle_last);
    }
    else
      trickle_last = trickle_next;
  }

  public void Set(Type? type, int amt, string desc = "", Color? color = null, bool show_icon = true)
  {
    this.amt = amt;
    if (type.HasValue)
    {
      type_icon.gameObject.SetActive(true);
      type_icon.sprite = LoadSprites.Load(LoadSprites.UIALL, $"viewers-{type.ToString()}");
      type_icon.transform.localScale = new Vector3(sizes[type.Value], sizes[type.Value]);
    }
    else
      type_icon.gameObject.SetActive(false);
    Set(this.amt, desc, color, show_icon);
  }

  public void Set(int amt, string desc = "", Color? color = null, bool show_icon = true, bool relative = false)
  {
    if (relative)
      this.amt += amt;
    else
      this.amt = amt;
    // n0 adds group separators and drops decimals, so 12345 shows as 12,345 under an English
    // culture.
    text.text = $"{this.amt:n0}";
    if (!string.IsNullOrEmpty(desc))
      text.text += $"<size=60> {desc}</size>";
    if (color != null)
    {
      text.color = color.Value;
      viewers_icon.color = color.Value;
      type_icon.color = color.Value;
    }
    if (show_icon)
      viewers_icon.gameObject.SetActive(true);
    else
      viewers_icon.gameObject.SetActive(false);
  }

  public void SetTrickle(int amt, int? prev = null)
  {
    this.amt = amt;
    // Without prev, counting resumes from the previous target; prev overrides the starting point.
    trickle_last = trickle_next;
    if (prev.HasValue)
      trickle_last = prev.Value;
    Set(trickle_last);
    trickle_next = amt;
  }

  public static ViewersAmount New(Transform parent, Color color, Type? type = null)
  {
    var v = new GameObject().AddComponent<ViewersAmount>();
    v.transform.SetParent(parent, false);
    v.text.color = color;
    v.viewers_icon.color = color;
    v.type_icon.color = color;
    if (type.HasValue)
    {
      v.type_icon.gameObject.SetActive(true);
      v.type_icon.sprite = LoadSprites.Load(LoadSprites.UIALL, $"viewers-{type.ToString()}");
      v.type_icon.transform.localScale = new Vector3(sizes[type.Value], sizes[type.Value]);
    }
    else
      v.type_icon.gameObject.SetActive(false);
    return v;
  }
}
