using UnityEngine;

public class Hit : MonoBehaviour
{
    static int frames = 10;

    SpriteRenderer flash;
    int time;

    void Awake()
    {
        name = "Hit";
        flash = Do.CreateSpriteRenderer(transform, LoadSprites.Load(LoadSprites.UIALL, "circle"));
        flash.sortingOrder = World.fg_order + 150;
        MotionScaleTarget.AddTo(flash.gameObject, new Vector3(3, 3, 1), 0.3f);
        MotionColorTarget.AddTo(flash.gameObject, new Color(1, 1, 1, 0), 0.25f);
    }

    public void Start()
    {
        time = 0;
        flash.transform.localScale = new Vector3(0.5f, 0.5f, 1);
        flash.color = Color.white;
    }

    void Update()
    {
        time++;
        if (time >= frames)
            gameObject.SetActive(false);
    }
}
