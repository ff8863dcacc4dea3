/*
 * Frame-by-frame sprite animation. An Animation steps through a list of sprite indexes at a fixed
 * rate measured against Time.time. SpriteAnimation keeps a queue of these and advances only the
 * first one each frame. When a non-looping head ends, it is dropped, and the next one is started
 * and shown at its first index. The latest result is kept so other components can ask through Tick
 * whether the frame changed, and the current index is mirrored in sprite_index.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnimationResult
{
    public bool tick = false;
    public bool end = false;
}
public class Animation
{
    public List<int> sprite_indexes = new List<int>();
    public bool loop = true;

    /// <summary>
    /// A sprite index with this value hides the SpriteRenderer instead of setting a sprite.
    /// </summary>
    public static int DO_NOTHING = -1;
    public static int ENDED = -2;

    public int current_sprite = 0;
    public float fps = 0;
    public float next_frame_time = 0;
    public bool started = false;

    public void Start()
    {
        // Schedules the first frame change one period ahead; at 6 fps that is about 0.167 s after
        // now.
        next_frame_time = Time.time + (1f) / fps;
    }

    // Will return true every frame on which it changes the sprite
    public AnimationResult Update(GameObject game_object)
    {
        AnimationResult ar = new AnimationResult();
        // The first Update always reports a tick, even before any frame change.
        if (!started)
        {
            ar.tick = true;
            started = true;
        }

        if (Time.time >= next_frame_time)
        {
            ar.tick = true;
            current_sprite++;
            if (current_sprite >= sprite_indexes.Count)
            {
                if (loop)
                    current_sprite = 0;
                else
                {
                    // current_sprite is left equal to Count and no sprite is set, so readers of
                    // current_sprite must bound-check it.
                    ar.end = true;
                    return ar;
                }
            }
            next_frame_time = Time.time + (1f) / fps;
            if (sprite_indexes[current_sprite] == DO_NOTHING)
            {
                if (game_object.GetComponent<SpriteRenderer>() != null)
                    game_object.GetComponent<SpriteRenderer>().enabled = false;
            }
            else
            {
                if (game_object.GetComponent<SpriteRenderer>() != null)
                    game_object.GetComponent<SpriteRenderer>().enabled = true;
                Do.SetSpriteIndex(game_object, sprite_indexes[current_sprite]);
            }
        }
        return ar;
    }
}

class SpriteAnimation : MonoBehaviour
{
    public int sprite_index = 0;

    public List<Animation> animations = new List<Animation>();
    AnimationResult result = new AnimationResult();

    void Update()
    {
        if (animations.Count > 0)
        {
            result = animations[0].Update(gameObject);
            if(animations[0].current_sprite < animations[0].sprite_indexes.Count)
                sprite_index = animations[0].sprite_indexes[animations[0].current_sprite];
            if (result.end)
            {
                // Drops the finished head and shows the next one's first index at once rather than
                // after a frame period.
                animations = animations.GetRange(1, animations.Count - 1);
                if(animations.Count>0)
                {
                    animations[0].Start();
                    Do.SetSpriteIndex(gameObject, animations[0].sprite_indexes[0], false);
                }
            }
        }
        else
            result.tick = false;
    }

    public void SetAnimation(List<int> indexes, float fps = 6f, bool loop = true, bool append = false)
    {
        // A sole looping animation with identical indexes is left running, so calling this every
        // frame does not restart it; return is reached only if every index matches.
        if (animations.Count == 1 && loop && animations[0].loop &&
            indexes.Count == animations[0].sprite_indexes.Count)
        {
            for(int i = 0; i < indexes.Count; i++)
            {
                if (indexes[i] != animations[0].sprite_indexes[i]) break;
                if (i == indexes.Count - 1)
                    return;
            }
        }
        Animation animation = new Animation() {  sprite_indexes = indexes, fps = fps, loop = loop };
        if (append)
        {
            // The old tail stops looping so it ends and hands over. started is set because that
            // handover starts and shows the new animation itself.
            if (animations.Count > 0)
                animations[animations.Count - 1].loop = false;
            animation.started = true;
            animations.Add(animation);
        }
        else
        {
            EndAnimation();
            animations.Add(animation);
            animation.Start();
            Do.SetSpriteIndex(gameObject, indexes[0], false);
        }
    }

    public void EndAnimation()
    {
        animations.Clear();
    }

    // Returns true if the animation is changing frames on the current update
    public bool Tick()
    {
        return result.tick;
    }
}
