using System.Collections.Generic;
using UnityEngine;

public class Dust : MonoBehaviour // Appliance these visual effects are attached to
{
    public List<SpriteRenderer> dust; // Stuff to be the dust particles made to display
    public Sprite[] dust_sprites; // Different sprites that can be shown as dust

    // Use this for initialization
    void Start()
    {
        
    }

    /// <summary>
    /// Reuses up to five particles and only creates the missing ones, so motion components are
    /// attached once per particle.
    /// </summary>
    public void Init(Vector3 pos)
    {
        transform.position = pos;
        NewRandom rand = new NewRandom();
        for(int i = 0; i < 5; i ++)
        {
            // Creating a new sprite renderer for dust sprite and attaching motion scripts
            if(i >= dust.Count)
            {
                SpriteRenderer d = new GameObject().AddComponent<SpriteRenderer>();
                dust.Add(d);
                MotionPosDir.AddTo(dust[i].gameObject, Random.Range(0f, Mathf.PI), 20f, 1f, -1);
                MotionColorTarget.AddTo(dust[i].gameObject, new Color(1f,1f,1f,0f), 0.3f, 1f);
            }
            dust[i].sprite = dust_sprites[rand.NextUnique(dust_sprites.Length)];
            dust[i].transform.SetParent(transform, false);
            dust[i].transform.SetPosition(Vector3.zero, false, false);
            // Resetting the count, the colour target and the colour replays the drift and fade
            // each time Init is called.
            dust[i].GetComponent<MotionPosDir>().count = 30;
            dust[i].GetComponent<MotionColorTarget>().Reset();
            dust[i].gameObject.SetColor(Color.white);
        }
    }

    // Update is called once per frame
    void Update()
    {
    }
}
