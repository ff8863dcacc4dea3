using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Built once with New and replayed with Explode.
/// </summary>
class Explosion : MonoBehaviour
{
    public static Explosion New()
    {
        SpriteRenderer exp = Do.CreateSpriteRenderer();
        exp.gameObject.AddComponent<Explosion>();
        SpriteData.AddTo(exp.gameObject, LoadSprites.Load(LoadSprites.ALLWORLDS, "explosion_", 4));
        exp.gameObject.AddComponent<SpriteAnimation>();
        MotionScaleTarget.AddTo(exp.gameObject, new Vector3(3, 3, 1), 0.05f, 1, true);
        MotionColorTarget.AddTo(exp.gameObject, new Color(1, 1, 1, 0), 0.1f, 1);
        exp.sortingOrder = World.fg_order+10;
        return exp.GetComponent<Explosion>();
    }

    public void Explode()
    {
        GetComponent<SpriteRenderer>().color = Color.white;
        // Holds the explosion opaque until Update switches the target to transparent at frame 2.
        GetComponent<MotionColorTarget>().SetTarget(Color.white, -1);
        transform.localScale = new Vector3(2, 2, 1);
        // Non-looping and replaces any queued animation. At 12 fps each entry lasts about 0.083 s,
        // and the final -1 hides the renderer.
        GetComponent<SpriteAnimation>().SetAnimation(new List<int>() { 0, 1, 2, 3, -1 }, 12f, false, false);
    }

    // Update is called once per frame
    void Update()
    {
        if (GetComponent<SpriteAnimation>().animations.Count > 0)
        {
            // This runs on every Update while on frame 2, setting the same target repeatedly.
            if (GetComponent<SpriteAnimation>().animations[0].current_sprite == 2)
            {
                GetComponent<MotionColorTarget>().SetTarget(new Color(1, 1, 1, 0), -1);
            }
        }
    }
}

public class Fog : MonoBehaviour // Fog effect with drifting wisps, puffs and faces
{


    RollingArray<SpriteRenderer>[] wafts; // Fog wisps that appear in the background
    // Sets of two sprite renderers the wisps cycle between, where each set is seperated by 100 pixels on the y axis
    // This way a wisp can be cycling between sprite renderer n and (n+1) % 2, then set n's position to its own right and it'll
    // loop around to its left at that height
   RollingArray<SpriteRenderer> puffs; // Fog puffs that appear sometimes
    public int intensity = 5; // Affects fog movement speed and how often puffs appear
    float cloud_rotate_range = 1f; // Cloud puff max rotation range
    RollingArray<SpriteRenderer> faces;
    int puff_timer; // Timer of the puffs' spawning

    // Use this for initialization
    void Start()
    {
        // Instantiate the wisps
        wafts = new RollingArray<SpriteRenderer>[3];
        for (int i = 0; i < wafts.Length; i++)
        {
            wafts[i] = new RollingArray<SpriteRenderer>(2);
            for (int j = 0; j < wafts[i].Count; j++)
            {
                SpriteRenderer sp = Do.CreateSpriteRenderer(LoadSprites.Load(LoadSprites.ALLWORLDS, "fog waft"));
                sp.name = "waft " + i + "-" + j;
                sp.transform.SetParent(transform, false);
                // Lower rows are larger: row 0 scales by (1.8, 1.5) and row 2 by (2.8, 3.5). Each
                // row sits 100 units below the previous one.
                sp.transform.localScale = Do.ScaleProportion(new Vector3(1.8f + i / 2f, 1.5f + i, 1));
                sp.color = new Color(1, 1, 1, 0.5f);
                // The second copy overlaps the first by 100 units so no gap shows between them.
                sp.transform.localPosition = new Vector3(j * (sp.bounds.size.x - 100), -i * 100);
                sp.sortingOrder = World.fg_order + 10;
                MotionPosCycle.AddTo(sp.gameObject, 100f, Mathf.PI / 2, 5 + i*2, 0f);
                wafts[i].list[j] = sp;
            }
        }
        // Instantiate the puffs
        puffs = new RollingArray<SpriteRenderer>(4);
        for (int i = 0; i < puffs.Count; i++)
        {
            SpriteRenderer sp = Do.CreateSpriteRenderer(LoadSprites.Load(LoadSprites.ALLWORLDS, "fog puff " + Random.Range(1, 3)));
            sp.name = "puff " + i;
            sp.transform.SetParent(transform, false);
            sp.transform.localScale = new Vector3(3, 3, 1);
            sp.color = new Color(1, 1, 1, 0f);
            sp.sortingOrder = World.fg_order + 200;
            MotionRotateOverTime.AddTo(sp.gameObject, Random.Range(-cloud_rotate_range, cloud_rotate_range), 1f, -1, 0f);
            MotionColorTarget.AddTo(sp.gameObject, sp.color, 0.05f, 1);
            puffs.list[i] = sp;
        }

        faces = new RollingArray<SpriteRenderer>(6);
        for (int i = 0; i < faces.Count; i++)
        {
            SpriteRenderer f = Do.CreateSpriteRenderer(LoadSprites.Load(LoadSprites.ALLWORLDS, "fog-face_" + Random.Range(0, 5)));
            f.name = "Fog Face";
            f.transform.SetParent(transform, false);
            f.sortingOrder = World.fg_order + 190;
            MotionPosTarget.AddTo(f.gameObject, new Vector3(-936, Random.Range(-50, 50)), Random.Range(20, 40), false, false, false);
            MotionScaleCycle.AddTo(f.gameObject, 1, 1f, Random.Range(0.7f, 1.2f), 0f, false);
            MotionRotateOverTime.AddTo(f.gameObject, Random.Range(-0.5f, 0.5f), 1f, -1, 0f);
            f.transform.SetPosition(-1472, 0, false, false);
            f.transform.localScale = new Vector3(3, 3);
            f.color = new Color(Random.Range(0f, 1f), 1, 1, Random.Range(0.4f, 0.8f));
            faces.list[i] = f;
        }
    }

    // Update is called once per frame
    void Update()
    {
        for (int i = 0; i < wafts.Length; i++)
        {
            // Integer division, in units per frame. With intensity 5: row 0 moves 20+1=21, row 1
            // moves 10+1=11, and row 2 moves 6+1=7.
            float speed = 20 / (i + 1) + intensity / 3;
            // First move everything, then check if any of the sets are off screen to the left
            foreach (SpriteRenderer w in wafts[i].list)
            {
                w.transform.SetPosition(-speed, 0, true, false);
            }
            // Once the current copy is fully off to the left, it is placed after the other copy,
            // again overlapping by 100. This relies on exactly two copies per row.
            if (wafts[i].Current.transform.localPosition.x <= -wafts[i].Current.GetComponent<SpriteRenderer>().bounds.size.x)
            {
                wafts[i].Current.transform.localPosition = wafts[i].Offset(1).transform.localPosition + new Vector3(wafts[i].Offset(1).GetComponent<SpriteRenderer>().bounds.size.x - 100, 0, 0);
                wafts[i].Next();
            }
        }
        // Move the visible puffs upward
        foreach(SpriteRenderer p in puffs.list)
        {
            // Only puffs that are still visible drift upward.
            if(p.color.a > 0.01f)
                p.transform.SetPosition(0, 4, true, false);
        }
        // Counted in frames. With intensity 5, 500/6 gives a puff every 83 frames. An intensity of
        // -1 would divide by zero.
        if (puff_timer >= 500 / (intensity + 1))
        {
            // The current puff fades out while the next fades in at a random x below the view.
            puffs.Current.GetComponent<MotionColorTarget>().SetTarget(new Color(1, 1, 1, 0), -1);
            puffs.Next();
            puffs.Current.GetComponent<MotionColorTarget>().SetTarget(new Color(Random.Range(0.5f, 1f), 1, Random.Range(0.5f, 1f), 0.5f),-1);
            puffs.Current.transform.SetPosition(Random.Range(-736f, 736f), -200, false, false);
            puff_timer = 0;
        }

        // Once it's off screen to the left move the face right offscreen
        if(Time.frameCount % 40 == 0)
        {
            if (faces.Current.transform.GetPosition().x < -736f)
            {
                faces.Current.transform.SetPosition(936f, Random.Range(-50, 50), false, false);
                // Clears the rotation accumulated by MotionRotateOverTime before the face crosses
                // again.
                faces.Current.transform.rotation = Quaternion.identity;
                faces.Next();
            }
        }

        puff_timer++;
    }
}
