/*
 * Loads audio clips from Resources into name-keyed lists and plays them through a single
 * AudioSource. Awake loads the shared combo, story and SFX clips and keeps the object across scene
 * loads. AddChars later adds per-character voice lines. Sound effects can play at once or be
 * queued with a delay, and Update plays queued clips when due and drives the music each frame.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using UnityEngine.Audio;

public class Sounds : MonoBehaviour
{
    public AudioMixerGroup music_mixer;
    public AudioMixerSnapshot default_snap;
    public AudioMixerSnapshot low_snap;

    Dictionary<string, List<AudioClip>> vo = new Dictionary<string, List<AudioClip>>();
    Dictionary<string, List<AudioClip>> sfx = new Dictionary<string, List<AudioClip>>();
    List<ClipToPlay> clips_to_play = new List<ClipToPlay>();
    private class ClipToPlay
    {
        public AudioClip clip;
        public float volume = 0f;
        public float time = 0f;
    }
    const float max_volume = 0.75f;
    AudioSource source;

    static string[] vo_types = new string[] { "All", "Win", "Fail", "Support", "Start", "End", "Fall" };
    static string[] sfx_types = new string[] { "Special", "LowHealth", "Fail Combo", "Hit Opponent", "Pop", "Neon Sign Crunch", "Target Acquired", "Rocket Launch",
        "Explosion","Wind","Viewer","Notes Enter","Notes Exit","Notes Page Flip","Soundboard Enter","Soundboard Exit","Round Begin","Map Open",
        "Crowd A", "Crowd B", "Crowd C", "Crowd D", "Crowd F", "Kick Ball", "ENID Kick", "Hit Ground", "SWR Splash", "SWR Slap", "SWR Jump", "Confusion", "Tablet Open", "Tablet Close"
    };

    public Music music;

    void Awake()
    {
        DontDestroyOnLoad(this.gameObject);

        music = new Music(music_mixer, default_snap, low_snap);
        source = GetComponent<AudioSource>();

        // Combo announcements, which last the entire game
        int i = 0;
        vo.Add("Combo", new List<AudioClip>());
        // Loads numbered files from 0 until the first missing one, so a gap in numbering hides
        // every later file.
        while (true)
        {
            AudioClip c = Resources.Load<AudioClip>("Sound/Voice/DW/DW Combos/Combo " + i);
            if (c == null) break;
            vo["Combo"].Add(c);
            i++;
        }
        i = 0;
        vo.Add("Special Combo", new List<AudioClip>());
        while (true)
        {
            AudioClip c = Resources.Load<AudioClip>("Sound/Voice/DW/DW Combos/Special Combo " + i);
            if (c == null) break;
            vo["Special Combo"].Add(c);
            i++;
        }
        i = 0;
        vo.Add("RDW Combo", new List<AudioClip>());
        while (true)
        {
            AudioClip c = Resources.Load<AudioClip>("Sound/Voice/RDW/RDW Combos/Combo " + i);
            if (c == null) break;
            vo["RDW Combo"].Add(c);
            i++;
        }

        // Story voiceovers, which last the entire game
        for(int w = 1; w <= 5; w++)
        {
            vo.Add("Intro " + w, new List<AudioClip>());
            vo.Add("Outro " + w, new List<AudioClip>());
            i = 0;
            // Intro and outro share a counter, which stops only when both are missing at the same
            // index. For example, with intros 0–2 and outros 0–4, the counter runs to 5.
            while (true)
            {
                AudioClip intro = Resources.Load<AudioClip>("Sound/Voice/DW/DW Story/DW Intro " + w + "-" + i);
                AudioClip outro = Resources.Load<AudioClip>("Sound/Voice/DW/DW Story/DW Outro " + w + "-" + i);
                if (intro == null && outro == null) break;
                if (intro != null) vo["Intro " + w].Add(intro);
                if (outro != null) vo["Outro " + w].Add(outro);
                i++;
            }
        }
        

        // SFX
        foreach (string el in sfx_types)
        {
            AudioClip cl = Resources.Load<AudioClip>("Sound/SFX/" + el);
            // If there is a sound file without variations, load it as type 0
            if (cl != null)
                sfx.Add(el, new List<AudioClip>() { cl });
            // Else search for numbered variations
            else
            {
                // A file without a number takes priority. Otherwise variants load from 1, and a
                // type with neither gets no key, so PlaySFX ignores it.
                for (int j = 1; true; j++)
                {
                    AudioClip c = Resources.Load<AudioClip>("Sound/SFX/" + el + " " + (j));
                    if (c == null) break;
                    if (!sfx.ContainsKey(el))
                        sfx.Add(el, new List<AudioClip>());
                    sfx[el].Add(c);
                }
            }
        }

        // Combos
        for (int j = 0; j < StandardCombo.combo_moves.Length; j++)
            sfx.Add("Combo " + j, new List<AudioClip>() { Resources.Load<AudioClip>("Sound/SFX/Combos/Combo " + j) });

        for (int j = 0; j < 5; j++)
            sfx.Add("Swipe " + j, new List<AudioClip>() { Resources.Load<AudioClip>("Sound/SFX/Combos/Swipe " + j) });
    }

    public void AddChars(List<string> char_ids)
    {
        foreach (string char_id in char_ids)
        {
            foreach (string vo_type in vo_types)
            {
                int i = 0;
                while(true)
                {
                    // Keys look like "DW Win", loaded from "Sound/Voice/DW/DW Win 0", then 1 and
                    // so on. Calling this again for the same id adds the clips a second time.
                    string type = char_id + " " + vo_type;
                    string path = "Sound/Voice/" + char_id + "/" + type + " " + (i);
                    AudioClip clip = Resources.Load<AudioClip>(path);
                    if (clip == null) break;
                    if (!vo.ContainsKey(type))
                        vo.Add(type, new List<AudioClip>());
                    vo[type].Add(clip);
                    i++;
                }
            }
        }
    }

    // Sound on/off toggle
    public void ToggleSound(bool active)
    {
        // PlayOneShot volumes multiply this source volume, so an SFX at volume 1 plays at 0.75 ×
        // 0.75 while sound is on.
        if (active)
            source.volume = max_volume;
        else
            source.volume = 0f;
    }

    public void ToggleMusic(bool active)
    {
        music.mute = !active;
    }

    public void PlayVO(string char_id, string type)
    {
        // "CRAD" shares the "RAD" voice clips.
        if (char_id == "CRAD") char_id = "RAD";
        string type_ = char_id + " " + type;
        if (vo.ContainsKey(type_))
            source.PlayOneShot(vo[type_][UnityEngine.Random.Range(0, vo[type_].Count)], 1f);
    }

    public void PlayComboVO(int combo_idx, bool special = false, bool robot = false)
    {
        if (combo_idx < 0) return;
        if (special)
        {
            if (vo["Special Combo"].Count > combo_idx)
                source.PlayOneShot(vo["Special Combo"][combo_idx]);
        }
        else if (robot)
        {
            if (vo["RDW Combo"].Count > combo_idx)
                source.PlayOneShot(vo["RDW Combo"][combo_idx]);
        }
        else
        {
            if (vo["Combo"].Count > combo_idx)
                source.PlayOneShot(vo["Combo"][combo_idx]);
        }
    }

    public void PlayStoryVO(bool intro, int world_idx, int vo_idx)
    {
        string type = "Intro " + world_idx;
        if (!intro) type = "Outro " + world_idx;
        // Uses the source's main clip rather than a one-shot. world_idx must be 1–5 and vo_idx
        // within the loaded count, otherwise the lookup throws.
        source.clip = vo[type][vo_idx];
        source.Play();
    }

    public void PlayVOWithAll(string char_id, string type)
    {
        if (char_id == "CRAD") char_id = "RAD";
        List<AudioClip> clips = new List<AudioClip>();
        // Type-specific and "All" lines are pooled and picked uniformly; with 3 Win and 5 All
        // clips, each has a 1 in 8 chance. The music ducks even when nothing plays.
        if (vo.ContainsKey(char_id + " " + type))
            clips.AddRange(vo[char_id + " " + type]);
        if (vo.ContainsKey(char_id + " " + "All"))
            clips.AddRange(vo[char_id + " " + "All"]);
        if(clips.Count>0)
            source.PlayOneShot(clips[UnityEngine.Random.Range(0, clips.Count)], 0.6f);

        // Until the vo files are a consistent length, use a value that works for the
        // longest one created so far to avoid volume fluctuations
        music.Duck(0.3f);
    }

    public void PlaySFX(string sfx_type, float volume = 1f, float time = 0f)
    {
        if (sfx.ContainsKey(sfx_type))
        {
            // A positive time queues the clip at the absolute time Time.time + time. The variant
            // is chosen now, and max_volume is applied when it plays.
            if (time <= 0f)
                source.PlayOneShot(sfx[sfx_type][UnityEngine.Random.Range(0, sfx[sfx_type].Count)], volume * max_volume);
            else
            {
                clips_to_play.Add(new ClipToPlay() { clip = sfx[sfx_type][UnityEngine.Random.Range(0,sfx[sfx_type].Count)], volume = volume, time = Time.time + time });
            }
        }
    }

    public void PlayFile(string file, float volume = 1f)
    {
        source.PlayOneShot(Resources.Load<AudioClip>("Sound/" + file), volume * max_volume);
    }

    void Update()
    {
        if (clips_to_play.Count > 0)
        {
            // Due clips are collected first and removed after the loop, because removing from the
            // list during foreach would throw. A clip plays only once Time.time is strictly past
            // its time.
            List<ClipToPlay> remove = new List<ClipToPlay>();
            foreach (ClipToPlay ctp in clips_to_play)
            {
                if (Time.time > ctp.time)
                {
                    source.PlayOneShot(ctp.clip, ctp.volume * max_volume);
                    remove.Add(ctp);
                }
            }
            foreach (ClipToPlay ctp in remove)
                clips_to_play.Remove(ctp);
        }
        music.Update();
    }
}
