using UnityEngine;

public class SpriteData : MonoBehaviour
{
    public Sprite[] sprites;
    public int index;

    public static SpriteData AddTo(GameObject g_o, params Sprite[] sprites)
    {
        SpriteData data = g_o.AddComponent<SpriteData>();
        data.sprites = sprites;
        return data;
    }

    public static SpriteData AddTo(GameObject g_o, Sprite[] sprites, Sprite[] more_sprites)
    {
        Sprite[] all = new Sprite[sprites.Length + more_sprites.Length];
        sprites.CopyTo(all, 0);
        more_sprites.CopyTo(all, sprites.Length);
        return AddTo(g_o, all);
    }
}
