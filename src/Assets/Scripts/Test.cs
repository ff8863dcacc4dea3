/*
 * Fills Data with fixed story results for world 1 and makes a hidden Hit object. Every 40th frame
 * it reactivates the Hit and calls its Start again, so the effect replays.
 */
using UnityEngine;

public class Test : MonoBehaviour
{
    public Canvas canvas;
    Hit hit;
    void Start()
    {
        Data.world_idx = 1;
        Data.game_type = Game.Type.Story;
        Data.result_score = 1274;
        Data.result_streak = 34;
        Data.result_ads = 3;
        Data.story_progress = 1;

        hit = new GameObject().AddComponent<Hit>();
        hit.transform.localPosition = new Vector3(370, -730);
        hit.transform.localScale = new Vector3(1.5f, 1.5f);
        hit.gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        if (Time.frameCount % 40 == 0) {
            hit.gameObject.SetActive(true);
            hit.Start();
        }
    }
}
