/*
 * Shakes an object by jumping it to a random offset within plus or minus x_range and y_range
 * whenever a frame counter reaches delay. After each jump both ranges are multiplied by mult, so a
 * factor below 1 makes the shake die away. The last offset is remembered so each move passes only
 * the change, and once both ranges are near zero that offset is undone and the shake idles.
 */
using UnityEngine;

public class MotionPosShake : MonoBehaviour
{
    public float x_range;
    public float y_range;
    public float mult;
    public int delay;

    int counter = 0;

    float last_x = 0f;
    float last_y = 0f;

    void Update()
    {
        if(Do.Near(x_range, 0f, .0001f) && Do.Near(y_range, 0f, .0001f))
        {
            if(last_x != 0f || last_y != 0f) {
                Do.SetPosition(transform, -last_x, -last_y);
                last_x = 0f;
                last_y = 0f;
            }
            return;
        }
        // The counter runs 0, 1, 2 before a jump, so delay 2 jumps every third frame and delay 0
        // jumps every frame.
        if(counter >= delay) {
            // Random.value lies in [0, 1], so with x_range 2 the new offset lies in [-2, 2].
            float new_x = Random.value * (x_range * 2) - x_range;
            float new_y = Random.value * (y_range * 2) - y_range;
            Do.SetPosition(transform, new_x - last_x, new_y - last_y);
            last_x = new_x;
            last_y = new_y;
            // With mult .9 the range goes 2, 1.8, 1.62 and shrinks toward the near-zero check
            // above.
            x_range *= mult;
            y_range *= mult;
            counter = 0;
        }
        else
            counter++;
    }

    /// <summary>
    /// Restarts or resizes the shake without touching mult, delay or the counter.
    /// </summary>
    public void SetRange(float range)
    {
        this.x_range = range;
        this.y_range = range;
    }

    public static MotionPosShake AddTo(GameObject g_o, float x_range, float y_range, float mult = 1f, int delay = 0)
    {
        MotionPosShake shake = g_o.AddComponent<MotionPosShake>();
        shake.x_range = x_range;
        shake.y_range = y_range;
        shake.mult = mult;
        shake.delay = delay;
        return shake;
    }
}
