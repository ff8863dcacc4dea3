/*
 * Scrolls a tall background of buildings toward a MotionPosTarget goal on the same GameObject, and
 * keeps its y within one 2592-unit period so the scroll can go on without end. Next lowers the
 * goal, Update wraps position and goal together, FallMode hands movement over to a per-frame
 * shift, and SetRoof rearranges the two top sprites, aims at a fixed end point and stops the
 * wrapping for good.
 */
using UnityEngine;

class NeoRiotBuildings: MonoBehaviour
{
    public SpriteRenderer[] top_buildings;
    bool falling;
    bool roof;


    void Awake()
    {
        Do.SetBGScale(this, false, false, true);
        Do.SetPosition(this, -368*2, 0);
    
        this.GetComponent<MotionPosTarget>().target = new Vector3(-368*2, 0);
    }


    public void Next(float amt = 1)
    {
        // Each step moves the goal down one full period of 1296*2 = 2592 units, so amt = 0.5 gives
        // half a period.
        this.GetComponent<MotionPosTarget>().target.y -= amt * 1296*2;
    }


    public void Reset()
    {
        Do.SetPosition(this, -368*2, 0);
        this.GetComponent<MotionPosTarget>().target.y = 0;
    }


    public void FallMode(bool set)
    {
        this.falling = set;
        this.GetComponent<MotionPosTarget>().enabled = !set;


        // Leaving fall mode snaps back to the start, so the re-enabled MotionPosTarget does not
        // chase a stale goal.
        if(!set){
            this.Reset();
        }
    }


    public void SetRoof()
    {
        // The roof flag is never cleared, so the sprite swap, rotation and new goal happen only
        // once.
        if(roof) return;


        Do.SetSpriteIndex(top_buildings[1], 1, true);
        top_buildings[1].transform.Rotate(Vector3.forward, -90);


        top_buildings[0].transform.localPosition = new Vector3(0, -896);
        top_buildings[1].transform.localPosition = new Vector3(790, -896);


        this.GetComponent<MotionPosTarget>().target = new Vector3(-1104*2, -1343.5f*2);

        roof = true;
    }


    void Update()
    {
        if(falling)
        {
            Do.SetPosition(this, 0, 100, true, false);
        }
        
        if(!roof){
            // Position and goal are moved together by 2592, keeping the gap the MotionPosTarget
            // closes. For example, y = -2700 becomes -108, with its goal shifted by the same
            // amount.
            if(this.transform.position.y < -1296 * 2)
            {
                Do.SetPosition(this, 0, 1296 * 2, true);
                this.GetComponent<MotionPosTarget>().target.y += 1296 * 2;
            }

            if(this.transform.position.y > 0)
            {
                Do.SetPosition(this, 0, -1296 * 2, true);
                this.GetComponent<MotionPosTarget>().target.y -= 1296 * 2;
            }
        }
    }
}
