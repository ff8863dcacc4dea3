/*
 * Caches Unity sprite sheets in four slots, picked by the public constants, and finds sprites in a
 * slot by name. Three slots load when the class is first used. The world slot stays empty until
 * SetWorld runs, and UpdateUIMode swaps the UI mode slot between the Main and Game sheets.
 */
using UnityEngine;

public static class LoadSprites
{
    private static Sprite[][] sprites;

    public const int UIALL = 0;
    public const int UIMODE = 2;
    public const int ALLWORLDS = 1;
    public const int WORLD = 3;

    static LoadSprites()
    {
        sprites = new Sprite[][]{
            Do.GetSprites("UI/All"),
            Do.GetSprites("AllWorlds"),
            Do.GetSprites("UI/Main"),
            new Sprite[0]
        };
    }

    public static void UpdateUIMode(bool main)
    {
        if (main)
        {
            sprites[UIMODE] = Do.GetSprites("UI/Main");
        }
        else
        {
            sprites[UIMODE] = Do.GetSprites("UI/Game");
        }
    }

    public static void SetWorld(int world)
    {
        // World 0 loads the same sheet as world 5.
        if (world == 0)
            world = 5;

        sprites[WORLD] = Do.GetSprites("World" + world);
    }

    public static Sprite Load(int dic, string name)
    {
        foreach (Sprite sprite in sprites[dic])
        {
            if (sprite.name == name)
                return sprite;
        }
        return null;
    }

    /// <summary>
    /// Finds the sprite named prefix + start and copies it and the next count - 1 sprites in sheet
    /// order, so the frames must sit next to each other. For example, prefix "Run", start 2 and
    /// count 3 return "Run2" and the two sprites after it. If no name matches, every slot stays
    /// null.
    /// </summary>
    public static Sprite[] Load(int dic, string prefix, int count, int start = 0)
    {
        Sprite[] ret = new Sprite[count];
        for (int i = 0; i < sprites[dic].Length; i++)
            if (sprites[dic][i].name == prefix + start)
                for (int j = 0; j < count; j++)
                    ret[j] = sprites[dic][i + j];

        return ret;
    }
}
