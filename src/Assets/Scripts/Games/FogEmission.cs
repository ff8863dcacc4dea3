using System.Collections.Generic;
using UnityEngine;

public class FogEmission : MonoBehaviour
{
    static int max_puffs = 6;
    static int every = 10;

    List<SpriteRenderer> puffs = new List<SpriteRenderer>();
    int sorting_order;
    Vector3 offset;
    bool emitting;
    int time;
    int next;

    void Update()
    {
        if (emitting && Do.Timer(ref time, every))
            Puff();
    }

    void Puff()
    {
        if (puffs.Count < max_puffs)
        {
            SpriteRenderer p = Do.CreateSpriteRenderer(transform, LoadSprites.Load(LoadSprites.ALLWORLDS, "fog puff " + (puffs.Count % 2 + 1)));
            p.name = "Fog Puff " + puffs.Count;
            MotionPosDir.AddTo(p.gameObject, Mathf.PI / 2, 3f);
            MotionScaleOverTime.AddTo(p.gameObject, new Vector3(0.02f, 0.02f));
            p.gameObject.AddComponent<MotionColorFade>();
            puffs.Add(p);
        }
        SpriteRenderer puff = puffs[next];
        next = (next + 1) % max_puffs;
        puff.sortingOrder = sorting_order;
        puff.transform.localPosition = offset;
        puff.transform.localScale = new Vector3(0.5f, 0.5f, 1);
        puff.color = new Color(Random.Range(0.5f, 1f), 1, Random.Range(0.5f, 1f), 0.6f);
        puff.GetComponent<MotionColorFade>().fade_amt = -0.01f;
    }

    public void Startup(int sorting_order, Vector3 offset)
    {
        this.sorting_order = sorting_order;
        this.offset = offset;
        emitting = true;
        time = 0;
    }

    public void Stop()
    {
        emitting = false;
    }
}
