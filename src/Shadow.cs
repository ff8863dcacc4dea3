using System;
using UnityEngine;

public class Shadow : MonoBehaviour
{
    public SpriteRenderer shadow;
    public Func<int, bool> show_index;
    public bool shown;

    static float follow_speed = 0.4f;

    void LateUpdate()
    {
        SpriteAnimation anim = GetComponent<SpriteAnimation>();
        SpriteRenderer sr = GetComponent<SpriteRenderer>();
        shadow.enabled = shown && sr.enabled && show_index(anim != null ? anim.sprite_index : 0);
        if (!shadow.enabled)
        {
            shadow.transform.localPosition = transform.localPosition;
            return;
        }
        shadow.sprite = sr.sprite;
        shadow.transform.localScale = transform.localScale;
        shadow.transform.rotation = transform.rotation;
        shadow.transform.localPosition += (transform.localPosition - shadow.transform.localPosition) * follow_speed;
    }

    void OnDestroy()
    {
        if (shadow != null)
            Destroy(shadow.gameObject);
    }

    public void Show()
    {
        shown = true;
        shadow.transform.localPosition = transform.localPosition;
    }

    public void Hide()
    {
        shown = false;
        shadow.enabled = false;
    }

    public static Shadow AddTo(GameObject g_o, int sorting_order, float alpha, Color color, Func<int, bool> show_index)
    {
        Shadow s = g_o.AddComponent<Shadow>();
        s.shadow = new GameObject().AddComponent<SpriteRenderer>();
        s.shadow.name = g_o.name + " Shadow";
        s.shadow.transform.SetParent(g_o.transform.parent, false);
        s.shadow.transform.localPosition = g_o.transform.localPosition;
        s.shadow.sortingOrder = sorting_order;
        s.shadow.color = new Color(color.r, color.g, color.b, alpha);
        s.shadow.enabled = false;
        s.show_index = show_index;
        return s;
    }
}
