/*
 * Runs one missile launch: after Shoot, the sprite appears at shoot_from on the frame when
 * time_since_shot reaches wait_time and flies on MotionPosDir horizontal and vertical motions.
 * Target then halts those motions and lets a MotionPosTarget steer it to dw, where it hides and
 * fires an Explosion. Update also turns the sprite to face its motion, blinks a cross-hair at dw
 * and recycles a pool of smoke puffs. New must set shoot_from and dw before Start runs, since
 * Start places the cross-hair and explosion at dw.
 */
using System.Collections.Generic;
using UnityEngine;

class NeoRiotMissile: MonoBehaviour
{
    public float h_speed = 15;
    public float v_accel = 1.08f;
    public float v_speed = 2;

    public Vector3 shoot_from;
    public Vector3 dw;

    MotionPosDir h;
    MotionPosDir v;
    MotionPosTarget target;
    
    bool targeting;

    Vector3 last_pos;

    static int wait_time = 6;
    /// <summary>
    /// Starts one frame past wait_time, so the launch block in Update stays off until Shoot resets
    /// the counter to 0.
    /// </summary>
    int time_since_shot = wait_time + 1;

    SpriteRenderer cross_hairs;
    int cross_hairs_timer;
    bool cross_hairs_targeting;

    GameObject smoke_container;
    List<SpriteRenderer> smoke = new List<SpriteRenderer>();
    int smoke_idx;
    int smoke_time;

    Explosion explosion;


    void Start()
    {
        this.name = "Missile";
        GetComponent<SpriteRenderer>().sortingOrder = World.fg_order + 220;
        GetComponent<SpriteRenderer>().enabled = false;

        this.h = MotionPosDir.AddTo(this.gameObject, -Mathf.PI, h_speed);
        this.v = MotionPosDir.AddTo(this.gameObject, Mathf.PI / 2, v_speed);
        this.target = MotionPosTarget.AddTo(this.gameObject, this.dw);
        
        this.cross_hairs = Do.CreateSpriteRenderer();
        SpriteData.AddTo(this.cross_hairs.gameObject, LoadSprites.Load(LoadSprites.WORLD, "missile-targeting_", 2));
        Do.SetPosition(this.cross_hairs, this.dw);
        this.cross_hairs.enabled = false;
        this.cross_hairs.sortingOrder = World.fg_order + 201;
        this.cross_hairs.color = new Color(1,1,1,0.7f);


        // Smoke
        this.smoke_container = new GameObject();
        this.smoke_container.name = "Smoke";
        // The five smoke sprites are a ring buffer that smoke_idx walks in Update. Each puff
        // starts transparent and fades out again through its MotionColorTarget.
        for(int i = 0; i < 5; ++i)
        {
            this.smoke.Add(Do.CreateSpriteRenderer(LoadSprites.Load(LoadSprites.WORLD, "missile smoke")));
            smoke[i].color = new Color(1,1,1,0);
            this.smoke[i].name = "Smoke " + i;
            this.smoke[i].transform.SetParent(smoke_container.transform, false);
            this.smoke[i].sortingOrder = World.fg_order + 202 + i;
            MotionScaleTarget.AddTo(this.smoke[i].gameObject, Vector3.one, 0.1f);
            MotionColorTarget.AddTo(this.smoke[i].gameObject, new Color(1,1,1,0), 0.1f);
        }
    
        this.explosion = Explosion.New();
        this.explosion.GetComponent<SpriteRenderer>().sortingOrder = World.fg_order + 225;
        Do.SetPosition(this.explosion, this.dw);        
    }


    void Update()
    {
        // Launch frame, six frames after Shoot. If Target has already been called, the missile was
        // placed then, so only visibility and the cross-hair are set here.
        if(this.time_since_shot == wait_time)
        {
            if(!this.targeting)
            {
                Do.SetPosition(this, this.shoot_from);
                // The count of 300 lets both direction motions run, and Target zeroes it to stop
                // them. The target speed of 0 keeps the homing motion idle until Target.
                this.h.count = 300;
                this.v.SetSpeed(this.v_speed);
                this.v.count = 300;
                this.target.speed = 0;
                Do.SetSpriteIndex(this.cross_hairs, 0, true);
            }

            this.GetComponent<SpriteRenderer>().enabled = true;
            this.cross_hairs.enabled = true;
            this.cross_hairs_timer = 0;
            this.cross_hairs_targeting = true;
        }

        if(this.targeting || time_since_shot < 300)
        {
            Vector3 pos = Do.GetPosition(this);
            float dx = pos.x - last_pos.x;
            if(dx == 0) dx = 0.0001f;    // avoid divide by 0
            // The angle comes from the movement since the last frame. Atan gives only -90 to 90
            // degrees, so leftward and rightward motion along the same line give the same
            // rotation. The tiny dx keeps a purely vertical step from dividing by zero.
            float angle = Mathf.Atan((pos.y - last_pos.y) / dx) * 180 / Mathf.PI;

            this.transform.rotation = Quaternion.identity;
            this.transform.Rotate(Vector3.forward, angle);
            this.last_pos = pos;
        }

        if(this.cross_hairs_targeting && Do.Timer(ref this.cross_hairs_timer, 5)) 
            this.cross_hairs.enabled = ! this.cross_hairs.enabled;
        
        // Within 70 units of dw counts as a hit. The missile is parked at x = 736, hidden and
        // taken out of targeting, so this runs once per Target call.
        if(this.targeting && Vector3.Distance(Do.GetPosition(this), dw) < 70)
        {
            Do.SetPosition(this, 368 * 2, 0);
            this.target.speed = 0;
            this.GetComponent<SpriteRenderer>().enabled = false;
            this.explosion.Explode();
            this.targeting = false;
        }
    
        // A puff is only emitted while the missile is visible, every 4 to 6 frames, at its current
        // position. It grows from 0.1 toward a random scale between 1.5 and 3.
        if(GetComponent<SpriteRenderer>().enabled && Do.Timer(ref smoke_time,Random.Range(4,7))){
            smoke[smoke_idx].color = Color.white;
            smoke[smoke_idx].transform.localScale = new Vector3(0.1f, 0.1f, 1);
            float s = Random.Range(1.5f,3);
            smoke[smoke_idx].GetComponent<MotionScaleTarget>().target = new Vector3(s, s);
            Do.SetPosition(smoke[smoke_idx], Do.GetPosition(this));
            smoke_idx++;
            if(smoke_idx >= smoke.Count) smoke_idx = 0;
        }
        
        time_since_shot++;
    }


    public void Shoot(float move_time)
    {
        this.time_since_shot = 0;
        // Horizontal speed scales inversely with move_time. For example, move_time 100 gives 15 *
        // 100 / 100 = 15, and 50 gives 30.
        this.h.SetSpeed(this.h_speed * 100 / move_time);
        // Vertical acceleration grows only slowly as move_time shrinks. move_time 200 gives
        // exactly 1.08, and 100 gives 1.08 * 2^0.1, about 1.157.
        this.v.mult = this.v_accel * Mathf.Pow(200/move_time, 0.1f);
    }


    public void Target()
    {
        this.target.speed = 0.26f;
        this.h.count = 0;
        this.v.count = 0;
        Do.SetSpriteIndex(this.cross_hairs, 1, true);

        // If Target comes before the launch frame, the missile is shown and placed at shoot_from
        // now, so homing starts from the launch point.
        if(time_since_shot <= wait_time)
        {
            this.GetComponent<SpriteRenderer>().enabled = true;
            Do.SetPosition(this, this.shoot_from);
        }

        this.targeting = true;
    }


    public void HideCrossHairs()
    {
        // A null check, since this may be called before Start has created the cross-hair.
        if(this.cross_hairs != null)
        {
            this.cross_hairs.enabled = false;
            this.cross_hairs_targeting = false;
        }
    }


    /*
     * Static Functions
     */
    public static NeoRiotMissile New(Vector3 shoot_from, Vector3 dw)
    {
        NeoRiotMissile m = Do.CreateSpriteRenderer(LoadSprites.Load(LoadSprites.WORLD, "missile")).gameObject.AddComponent<NeoRiotMissile>();
        m.shoot_from = shoot_from;
        m.dw = dw;
        return m;
    }
}
