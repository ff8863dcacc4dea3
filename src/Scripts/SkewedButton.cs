/*
 * Builds a coloured, pulsing button out of stacked images and shows either a text label or an icon
 * on it. The text and sprite Init overloads both run the base Init to create the parts, then
 * enable one of the two and disable the other. SetColor derives the shade of every layer from one
 * colour.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkewedButton : MonoBehaviour {
    public Text text;
    public Image bg, highlight, inner, gradient, icon;
    public AudioClip play_clip;
    /// <summary>
    /// Chooses the shading scheme in SetColor; Init overwrites it from its argument.
    /// </summary>
    public bool light_bg = true;

    public SkewedButton Init(Transform parent, Color color, bool light_bg, string display_text)
    {
        Init(parent, color, light_bg);
        text.text = display_text;
        text.enabled = true;
        icon.enabled = false;
        return this;
    }
   
    public SkewedButton Init(Transform parent, Color color, bool light_bg, Sprite icon_sprite)
    {
        Init(parent, color, light_bg);
        icon.sprite = icon_sprite;
        text.enabled = false;
        icon.enabled = true;
        return this;
    }
   
    public SkewedButton Init(Transform parent, Color color, bool light_bg)
    {
        name = "Skewed Button";
        this.light_bg = light_bg;

        transform.SetParent(parent, false);

        // The backing image and the Button share this object, so the whole backing is clickable
        // and callers reach the Button with GetComponent.
        bg = gameObject.AddComponent<Image>();
        bg.sprite = LoadSprites.Load(LoadSprites.UIALL, "button bg");
        bg.GetComponent<RectTransform>().sizeDelta = new Vector2(650, 350);

        bg.gameObject.AddComponent<Button>();

        highlight = Do.CreateImage(bg.transform, LoadSprites.Load(LoadSprites.UIALL, "button bg"), 630, 330);
        highlight.transform.localPosition = new Vector3(6, 4);

        inner = Do.CreateImage(bg.transform, LoadSprites.Load(LoadSprites.UIALL, "button bg"), 600, 300);
        // Only the inner face pulses; text and icon are its children and pulse with it.
        MotionScaleCycle.AddTo(inner.gameObject, 0.01f, 0.02f, 1.3f, 0.3f);

        text = UITextBox.NewText(inner.transform, string.Empty, 550, 300, 70, "Av-BlackO",
            FontStyle.Normal, TextAnchor.MiddleCenter);
        text.transform.Rotate(Vector3.forward, 8);
        text.enabled = false;

        icon = Do.CreateImage(inner.transform, 200, 200);
        icon.enabled = false;

        SetColor(color);

        return this;
    }

    /// <summary>
    /// Needs Init first, since it colours the parts Init creates. Light buttons get a white
    /// highlight and a base passed through Do.SetBrightness with 0.7; dark ones use -0.5 for the
    /// base and 0.3 for the highlight.
    /// </summary>
    public void SetColor(Color color)
    {
        if (light_bg)
        {
            inner.color = color;
            bg.color = Do.SetBrightness(color, 0.7f);
            highlight.color = Color.white;
        }
        else
        {
            inner.color = color;
            bg.color = Do.SetBrightness(color, -0.5f);

            highlight.color = Do.SetBrightness(color, 0.3f);
        }
    }
}
