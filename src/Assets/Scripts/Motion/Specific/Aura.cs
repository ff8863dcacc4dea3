/*
 * Leaves fading coloured afterimages behind an animated sprite. AddTo creates a pool of child
 * renderers that move, grow and fade, and picks a colour rule by character id. On each frame that
 * the SpriteAnimation reports a tick, Update takes the next pooled renderer in rotation. It gives
 * that renderer the sprite seen on the previous Update and resets its motions and tint. Show and
 * Hide toggle the whole pool.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[RequireComponent(typeof(SpriteAnimation))]
public class Aura : MonoBehaviour
{
    public RollingArray<SpriteRenderer> renderers;
    SpriteAnimation anim;
    Sprite last_sprite;

    /// <summary>
    /// Maps the current sprite index to a tint, or null for no afterimage. For "DW", indexes 0–2,
    /// 20 and 21 give none, 17 and 19 give (1, 0.5, 0.5, 0.2), and 18 gets its own colour.
    /// </summary>
    static Dictionary<string, Func<int, Color?>> auras = new Dictionary<string, Func<int, Color?>>()
    {
        { "DW", delegate(int index)    {
            if (index < 3 || index == 20 || index == 21)
                return null;
            else if (index == 17 || index == 19)
                return new Color(1f, 0.5f, 0.5f, 0.2f);
            else if (index == 18)
                return Do.GetColor("ff2361dd");
            else if (index >= 15)
                return Do.GetColor("acf8ffcc");
            else if (index % 2 == 0)
                return Do.GetColor("acf8ffcc");
            else
                return Do.GetColor("acf8ffcc");
        } },
        { "ENID", delegate(int index)    {
            if(index >= 3 && index < 6)
                return Do.GetColor("ff512faa");
            else if(index >= 6)
                return Do.GetColor("ff822fcc");
            else
                return Do.GetColor("ff512f50");
        } },
        {"RAD", delegate(int index) { return Do.GetColor("36ffe555"); } },
        {"KO", delegate(int index) { return Do.GetColor("3649ff55"); } }
    };
    public Func<int, Color?> IndexColor;
    public void Awake()
    {
        anim = GetComponent<SpriteAnimation>();
    }

    public void Update()
    {
        Color? c = IndexColor(anim.sprite_index);
        // The colour is computed every frame, but a renderer is only recycled on a tick with a
        // non-null colour. The pool's oldest afterimage is overwritten.
        if (anim.Tick() && c != null)
        {
            renderers.Next();
            renderers.Current.sprite = last_sprite;
            renderers.Current.transform.localPosition = Vector3.zero;
            renderers.Current.transform.localScale = Vector3.one;
            renderers.Current.GetComponent<MotionScaleOverTime>().count = 20;
            renderers.Current.GetComponent<MotionPosDir>().count = 30;
            renderers.Current.color = c.Value;
            renderers.Current.GetComponent<MotionColorFade>().fade_amt = -0.01f;
            renderers.Current.GetComponent<MotionColorFade>().amt_mult = 1.15f;
        }
        // Read after spawning, so the next afterimage uses this frame's sprite.
        last_sprite = GetComponent<SpriteRenderer>().sprite;
    }

    public void Show()
    {
        foreach (SpriteRenderer sr in renderers.list)
        {
            sr.enabled = true;
            sr.color = new Color(1f, 1f, 1f, 0f);
        }
    }

    public void Hide()
    {
        foreach (SpriteRenderer sr in renderers.list)
            sr.enabled = false;
    }

    public static Aura AddTo(GameObject g_o, int num, int sorting_order, string char_id, float dir)
    {
        Aura aura = g_o.AddComponent<Aura>();
        aura.renderers = new RollingArray<SpriteRenderer>(num);
        for(int i = 0; i < num; i++)
        {
            SpriteRenderer sr = Do.CreateSpriteRenderer();
            sr.name = "Aura " + i;
            sr.transform.SetParent(g_o.transform, false);
            sr.sortingOrder = sorting_order;
            // This shader draws only the texture's alpha tinted by the renderer colour, so each
            // afterimage is a flat-colour silhouette.
            sr.material.shader = Shader.Find("GUI/Text Shader");
            sr.color = Color.white;
            MotionScaleOverTime.AddTo(sr.gameObject, new Vector3(0.02f, 0.02f), 1f, 0, 0f);
            MotionPosDir.AddTo(sr.gameObject, dir, 8f, 1f, 0);
            sr.gameObject.AddComponent<MotionColorFade>();
            aura.renderers.list[i] = sr;
        }

        // Unknown ids get a rule that always returns null, so no afterimages appear.
        if (auras.ContainsKey(char_id))
            aura.IndexColor = auras[char_id];
        else
            aura.IndexColor = delegate (int index) { return null; };
        return aura;
    }
}
