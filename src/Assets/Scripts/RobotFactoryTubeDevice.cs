using UnityEngine;

public class RobotFactoryTubeDevice : MonoBehaviour
{
    public SpriteRenderer device;
    public SpriteRenderer switcherino;
    public SpriteRenderer tube;
    public SpriteRenderer contents;

    /// <summary>
    /// Must run before Set, which reads the MotionPosShake added here; num must be 0, 1 or 2, as it
    /// indexes the three positions and names the contents sprite.
    /// </summary>
    public RobotFactoryTubeDevice Init(Transform parent, int num)
    {
        transform.SetParent(parent, false);
        // The device renderer lives on this object, so its 0.8 scale and chosen position also move
        // and shrink the switch, tube and contents children.
        device = gameObject.AddComponent<SpriteRenderer>();
        device.sprite = LoadSprites.Load(LoadSprites.WORLD, "tube device");
        device.sortingOrder = World.bg_order + 1;
        device.transform.localScale = new Vector3(0.8f, 0.8f);
        // For example, num 1 places the device at (112, -230) within the parent.
        device.transform.localPosition = new Vector3[]
        {
            new Vector3(-87, 130),
            new Vector3(112, -230),
            new Vector3(310, 130),
        } [num];
        switcherino = Do.CreateSpriteRenderer(transform, LoadSprites.Load(LoadSprites.WORLD, "tube device switch"));
        switcherino.sortingOrder = World.bg_order + 2;
        switcherino.transform.localPosition = new Vector3(0, 172);
        tube = Do.CreateSpriteRenderer(transform, LoadSprites.Load(LoadSprites.WORLD, "tube device tube"));
        // Draw order from back to front: tube, device, switch, contents.
        tube.sortingOrder = World.bg_order;
        tube.transform.localPosition = new Vector3(0, 194);
        contents = Do.CreateSpriteRenderer(transform, LoadSprites.Load(LoadSprites.WORLD, "tube contents " + num));
        contents.sortingOrder = World.bg_order + 3;
        contents.transform.localPosition = new Vector3(0, 410);
        MotionPosShake.AddTo(gameObject, 0, 0, 0.9f, 0);
        return this;
    }

    public void Set(bool clean)
    {
        if (clean)
        {
            // A -1 x scale mirrors the switch and tube horizontally; the else branch restores
            // normal facing.
            switcherino.transform.localScale = new Vector3(-1, 1, 1);
            tube.transform.localScale = new Vector3(-1, 1, 1);
            GetComponent<MotionPosShake>().SetRange(10);
        }
        else
        {
            switcherino.transform.localScale = new Vector3(1, 1, 1);
            tube.transform.localScale = new Vector3(1, 1, 1);
        }
    }
}
