/*
 * Plays the intro logo animation. It loads its frames, starts hidden while the intro sound plays,
 * then shows the next frame on every third rendered frame.
 */
using UnityEngine;
using UnityEngine.UI;
using Debug=UnityEngine.Debug;

public class RenneNixLogo : MonoBehaviour
{
  int sprite_index = 0;
  Sprite[] sprites;
  public int count = 0;

  /// <summary>
  /// Counts Update calls, not shown sprites, so done becomes true on the 70th Update whatever
  /// sprite_index has reached.
  /// </summary>
  public bool done { get {
    return count >= 70;
  } }

  public void Awake()
  {
    sprites = Resources.LoadAll<Sprite>("Images/UI/RenneNixLogo");
    gameObject.AddComponent<Image>();
    GetComponent<Image>().color = new Color(1, 1, 1, 0);
    transform.localPosition = new Vector3(0, 100);
    GameObject.Find("Sounds").GetComponent<Sounds>().PlayFile("SFX/RenneNix Intro", 1.0f);
  }

  public void Update()
  {
    if (sprite_index < sprites.Length && Time.frameCount%3 == 0)
    {
      GetComponent<Image>().sprite = sprites[sprite_index];
      GetComponent<Image>().color = Color.white;
      // Sizes the image at 130 UI units per world unit of the sprite.
      GetComponent<RectTransform>().sizeDelta = sprites[sprite_index].bounds.size*130;
      sprite_index++;
    }
    count++;
  }

  public void OnDestroy()
  {
    sprites = new Sprite[0];
  }
}
