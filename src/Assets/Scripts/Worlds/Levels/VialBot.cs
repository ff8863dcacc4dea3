using UnityEngine;

class VialBot
{
    public static SpriteRenderer New()
    {
        SpriteRenderer bot = Do.CreateSpriteRenderer(LoadSprites.Load(LoadSprites.WORLD, "vial bot"));
        bot.name = "Vial Bot";
        bot.sortingOrder = World.fg_order + 100;
        bot.transform.localPosition = new Vector3(-1472, 800);
        MotionPosTarget.AddTo(bot.gameObject, Do.GetPosition(bot), 0.1f, true);
        return bot;
    }
}
