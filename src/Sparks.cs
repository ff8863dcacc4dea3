using System.Collections.Generic;
using UnityEngine;

public class Sparks : MonoBehaviour
{
    public List<Color> colors = new List<Color> { Color.white };
    public float x_range;
    public int delay;
    public int count;
    public int dir = 1;

    static int num = 8;
    static int life = 30;

    List<SpriteRenderer> sparks = new List<SpriteRenderer>();
    List<Vector3> speeds = new List<Vector3>();

    void Update()
    {
        if (count == delay)
            Burst();
        else if (count > delay && count <= delay + life)
        {
            for (int i = 0; i < sparks.Count; i++)
            {
                sparks[i].transform.localPosition += speeds[i];
                speeds[i] += new Vector3(0, -3f);
                Color c = sparks[i].color;
                c.a = Mathf.Max(0f, c.a - 1f / life);
                sparks[i].color = c;
            }
        }
        count++;
    }

    void Burst()
    {
        int order = transform.parent.GetComponent<SpriteRenderer>().sortingOrder + 1;
        for (int i = 0; i < num; i++)
        {
            if (i >= sparks.Count)
            {
                sparks.Add(Do.CreateSpriteRenderer(transform, LoadSprites.Load(LoadSprites.UIALL, "circle")));
                speeds.Add(Vector3.zero);
            }
            sparks[i].sortingOrder = order;
            sparks[i].transform.localScale = new Vector3(0.15f, 0.15f, 1);
            sparks[i].transform.localPosition = new Vector3(Random.Range(-x_range, x_range), 0);
            sparks[i].color = colors[Random.Range(0, colors.Count)];
            speeds[i] = new Vector3(dir * Random.Range(5f, 25f), Random.Range(0f, 30f));
        }
    }
}
