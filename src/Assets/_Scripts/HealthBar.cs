/*
 * Drives a health bar from a prefab. The prefab assigns the name text, the back, and the face and
 * pain fills, and Awake adds a pool of 13 dividers and 15 node icons. Reset writes the joined
 * upper-case names and fills both bars. It spaces dividers across the bar by segment count and
 * shows one node fewer than the health value. SetFill eases the face and pain fills toward a
 * fraction through MotionFillTarget, with pain set to trail. HitNode swaps one node to its pain
 * sprite. Unused dividers are parked at x -1472.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

internal class HealthBar : MonoBehaviour
{
  public Text name_text;
  public Image back;
  public Image pain;
  public Image face;

  /// <summary>
  /// Pool sizes are fixed in Awake. The segment count is stored by Reset and used by SetFill for
  /// fractions and divider indices.
  /// </summary>
  List<Image> dividers = new List<Image>();
  List<Image> nodes = new List<Image>();
  int segments;

  static Color back_color = Do.GetColor("46005FFF");

  void Awake()
  {
    GameObject dividers_holder = new GameObject();
    dividers_holder.transform.SetParent(transform, false);
    dividers_holder.transform.localPosition = new Vector3(0, -20);
    dividers_holder.name = "Dividers";

    for (int i = 0; i < 13; i++)
    {
      dividers.Add(Do.CreateImage(dividers_holder.transform, LoadSprites.Load(LoadSprites.UIMODE, "health bar divider"), 50f, 160f));
      dividers[i].name = "Divider " + i;
      // A pivot near the top keeps each divider's top end anchored when Reset scales it.
      dividers[i].GetComponent<RectTransform>().pivot = new Vector2(.5f, .85f);
    }

    GameObject nodes_holder = new GameObject();
    nodes_holder.transform.SetParent(transform, false);
    nodes_holder.name = "Nodes";

    for (int i = 0; i < 15; i++)
    {
      nodes.Add(Do.CreateImage(nodes_holder.transform, 105, 70));
      SpriteData.AddTo(nodes[i].gameObject, new Sprite[] { LoadSprites.Load(LoadSprites.UIMODE, "health bar node"), LoadSprites.Load(LoadSprites.UIMODE, "health bar node pain") });
      nodes[i].name = "Node " + i;
      // Each node steps 100 right and 19 down. For example, node 3 sits at (380, -267).
      nodes[i].transform.localPosition = new Vector3(80 + i * 100, -210 - i * 19);
      nodes[i].gameObject.SetActive(false);
    }
  }

  public static HealthBar New(Transform parent)
  {
    // The public fields come from the prefab. Awake runs during Instantiate and builds the pools
    // before the bar is reparented.
    HealthBar healthbar = Instantiate(Resources.Load("Prefabs/HealthBar") as GameObject).GetComponent<HealthBar>();
    healthbar.transform.SetParent(parent, false);
    return healthbar;
  }

  public void Reset(SpriteChar[] chars, int health, int segments, bool instant, int level_idx)
  {
    name_text.text = string.Empty;

    for (int i = 0; i < chars.Length; i++)
    {
      name_text.text += chars[i].character.name.ToUpper();
      // These breaks stop the name list early, before any joining word is added: after the first
      // name in world 4 level 6, and after the second name in world 2 follow-up.
      if (Data.world_idx == 4 && level_idx == 6) break;
      if (Data.world_idx == 2 && Data.follow_up && i == 1) break;

      if (i < chars.Length - 1)
      {
        name_text.text += " " + Data.Instance.Text.misc["and"] + " ";
      }
    }

    face.GetComponent<MotionFillTarget>().Target(1f);
    pain.GetComponent<MotionFillTarget>().Target(1f);

    // Without instant, the fills animate toward full through their motion targets.
    if (instant)
    {
      face.fillAmount = 1f;
      pain.fillAmount = 1f;
    }

    // At 15 or more segments, every divider is parked and the stored segment count is left
    // unchanged.
    if (segments - 1 > dividers.Count)
    {
      for (int i = 0; i < dividers.Count; i++)
      {
        Do.SetPosition(dividers[i], -1472f, 0f);
      }
    }
    else
    {
      this.segments = segments;

      for (int i = 0; i < segments - 1 && i < dividers.Count && segments > 1; i++)
      {
        // Integer division sets the spacing. With 4 segments the dividers sit at x 270, 520 and
        // 770, scaled about 0.44, 0.62 and 0.80, so dividers further along are larger.
        dividers[i].transform.localPosition = new Vector3((i + 1) * 1000 / segments + 20, 0f);
        dividers[i].transform.localScale = new Vector3(
          dividers[i].transform.localPosition.x / 1400f + .25f,
          dividers[i].transform.localPosition.x / 1400f + .25f
        );
      }

      for (int i = segments - 1; i < dividers.Count; i++)
      {
        Do.SetPosition(dividers[i], -1472f, 0f);
      }
    }

    // Health is clamped to at least 1. Health h shows nodes 0 to h-2: with health 4, nodes 0 to 2
    // appear with the normal sprite and the rest are hidden.
    if (health < 1) health = 1;

    for (int i = 0; i < health - 1 && i < nodes.Count; i++)
    {
      nodes[i].gameObject.SetActive(true);
      Do.SetSpriteIndex(nodes[i], 0, true);
    }

    if (health - 1 >= 0 && health - 1 < nodes.Count && nodes[health - 1].gameObject.activeInHierarchy)
    {
      nodes[health - 1].gameObject.SetActive(false);
    }

    for (int i = health; i < nodes.Count; i++)
    {
      nodes[i].gameObject.SetActive(false);
    }
  }

  /// <summary>
  /// Marks node health-2 with the pain sprite. With health 4 that is node 2, the last node Reset
  /// showed for that value.
  /// </summary>
  public void HitNode(int health)
  {
    if (health - 2 >= 0 && health - 2 < nodes.Count)
    {
      Do.SetSpriteIndex(nodes[health - 2], 1, true);
    }
  }

  public void SetFill(bool hero, int fill, bool proportion = false, bool hit = false)
  {
    // In this mode fill is the target itself. The pain fill gets the extra argument 30, and the
    // back's second cycle colour is restored to back_color.
    if (proportion)
    {
      face.GetComponent<MotionFillTarget>().Target(fill);
      pain.GetComponent<MotionFillTarget>().Target(fill, 30);
      back.GetComponent<MotionColorCycle>().color2 = back_color;
    }
    else if (fill >= 0)
    {
      // Here fill counts lost segments. With 4 segments and fill 1 the fraction is 0.75. The face
      // snaps there at once while the pain fill eases toward it.
      face.GetComponent<MotionFillTarget>().Target((float) (segments - fill) / segments);
      face.fillAmount = (float) (segments - fill) / segments;
      pain.GetComponent<MotionFillTarget>().Target((float) (segments - fill) / segments, 15);

      // This parks the divider at the new edge and all beyond it, so fill 1 of 4 parks index 2
      // onward. If the start index is negative, the loop does not run.
      for (int i = segments - fill - 1; i < dividers.Count && i >= 0; i++)
      {
        Do.SetPosition(dividers[i], -1472f, 0f);
      }
    }

    if (hit)
    {
      // A hit shakes the whole bar with range 25.
      GetComponent<MotionPosShake>().SetRange(25f);
    }
  }
}
