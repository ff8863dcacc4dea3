/*
 * Plays background music through two AudioSources that take turns. Starting a song moves to the
 * other source, and Update then fades the previous source out and the new one in. Song bundles a
 * main clip and an optional intro loaded from Resources; when an intro ends, the song is handed to
 * the other source to play its main loop. Songs must be registered with AddSong or AddSongs before
 * StartSong names them, and Update must run every frame, because fades, intro hand-offs, delays
 * and duck release all happen there.
 */
using UnityEngine;
using UnityEngine.Audio;
using System.Collections.Generic;

public class Song {
	public string id;
	public AudioClip intro;
    public bool intro_loop;
	public AudioClip song;
    public float min_fade_time;

	public Song(string id, bool intro = false, bool intro_loop = false, float min_fade_time = 0f)
        
	{
		this.id = id;
        // Resources.Load returns null for a missing path, so a missing intro clip leaves intro
        // null and the song plays without an intro.
        this.song = Resources.Load("Sound/Music/" + id) as AudioClip;
        if (intro)
        {
            this.intro = Resources.Load("Sound/Music/" + id + " Intro") as AudioClip;
        }
		this.intro_loop = intro_loop;
        this.min_fade_time = min_fade_time;
	}
}

public class Music {
	
	static int num_sources = 2;
    public bool mute;

    AudioMixerSnapshot default_snap;
    AudioMixerSnapshot low_snap;

	Dictionary<string, Song> world_songs = new Dictionary<string, Song>();

    Dictionary<string, AudioClip> other_songs = new Dictionary<string, AudioClip>();

    // two AudioSources, so one is preparing the next song while the
    // other is finishing the previous
    AudioSource[] sources = new AudioSource[num_sources];
	Song[] songs = new Song[num_sources];

	/// <summary>
	/// Per-frame volume step for outgoing sources; at .03 a source at .5 needs about 17 frames to
	/// reach 0. The incoming step below is replaced by each StartSong.
	/// </summary>
	float last_fade_increment = .03f;
	float current_fade_increment = .5f;

	public float max_volume = .5f;
    
    int current;

    bool in_intro;

    public float duck_time;
    public bool ducking;
    int delay;

    public Music(AudioMixerGroup music_mixer, AudioMixerSnapshot default_snap, 
        AudioMixerSnapshot low_snap)
	{ 
        this.default_snap = default_snap;
        this.low_snap = low_snap;

        for(int i = 0; i < num_sources; i++) {
			sources [i] = NewSource(music_mixer);
			// DontDestroyOnLoad on a component keeps its GameObject, so the music sources survive
			// scene loads.
			Object.DontDestroyOnLoad (sources [i]);
		}
	}

    public void ResetSongs()
    {
        world_songs.Clear();
    }

    public void AddSongs(List<Song> songs)
    {
        foreach(Song song in songs)
        {
            // Dictionary.Add throws on a repeated id, while AddSong below skips repeats.
            world_songs.Add(song.id, song);
        }
    }

    public void AddSong(Song song)
    {
        if (!world_songs.ContainsKey(song.id))
        {
            world_songs.Add(song.id, song);
        }
    }

    public void SlowDown()
    {
        // Each call lowers only the current source's pitch by .008, stopping at 0; StartSong
        // resets pitch to 1.
        if (sources[current].pitch > 0f)
            sources[current].pitch -= .008f;
        else
            sources[current].pitch = 0;
    }

    public void StartSong(string id, float fade_amt = .5f, int delay = 0)
    {
        // Asking for the song that is already current does nothing, so that song keeps playing
        // without restarting.
        if (songs[current] != null && songs[current].id == id)
            return;
        
        current = Do.Next(current, num_sources);
        sources[current].time = 0;
        sources[current].pitch = 1;
        // The new source starts silent, and Update raises it by fade_amt per frame, so .5 reaches
        // the default max_volume of .5 in one frame.
        sources[current].volume = 0f;

        this.current_fade_increment = fade_amt;
        this.delay = delay;

        // other_songs is checked first and plays looping with no Song entry, so no intro and no
        // min_fade_time apply.
        if (other_songs.ContainsKey(id))
        {
            sources[current].clip = other_songs[id];
            sources[current].loop = true;
            songs[current] = null;
        }
        else
        {
            // An id found in neither dictionary throws KeyNotFoundException here.
            songs[current] = this.world_songs[id];
            in_intro = (songs[current].intro != null);
            if (in_intro)
            {
                sources[current].clip = songs[current].intro;
                sources[current].loop = songs[current].intro_loop;
            }
            else
            {
                sources[current].clip = songs[current].song;
                sources[current].loop = true;
            }
        }
        sources[current].Play();
    }

    public void FadeOut()
    {
        // Only changes which index counts as current and starts nothing, so Update fades the
        // former current source down.
        current = Do.Next(current, num_sources);
    }

    public void Stop()
    {
        foreach (AudioSource source in sources)
        {
            source.Stop();
        }
        // Clearing the current entry lets StartSong with the same id play again.
        songs[current] = null;
    }

    public void EndIntro()
    {
        if (in_intro)
        {
            // The song is copied to the other slot so Update can still read its min_fade_time
            // there, and the intro source, no longer current, is faded out.
            songs[Do.Next(current, num_sources)] = songs[current];
            current = Do.Next(current, num_sources);
            sources[current].clip = songs[current].song;
            sources[current].time = 0f;
            sources[current].Play();
            sources[current].loop = true;
            in_intro = false;
        }
    }

    public void Duck(float time)
    {
        // Moves to the low snapshot over .1 s, and Update returns to the default over .5 s once
        // duck_time passes; a second call moves that end time later.
        low_snap.TransitionTo(.1f);
        duck_time = Time.time + time;
        ducking = true;
    }

    /// <summary>
    /// Sets volumes at once, skipping the fade.
    /// </summary>
    public void SetVolume()
    {
        for(int i = 0; i < num_sources; i++)
        {
            if (i == current)
                sources[i].volume = max_volume;
            else
                sources[i].volume = 0f;
        }
    }

    public void PlayFile(string file, float volume = 1f)
    {
        
        for (int i = 0; i<num_sources; i++)
        {
            sources[i].Stop();
        }
        // The one-shot plays on source 0, which becomes current, so Update fades that source
        // toward max_volume.
        sources[0].PlayOneShot(Resources.Load<AudioClip>("Sound/Music/" + file));
        current = 0;
    }

    public void Update()
    {
        if (mute)
        {
            foreach(AudioSource source in sources)
            {
                source.volume = 0;
            }
            return;
        }

        // A non-looping intro hands off half a second before its clip ends.
        if (in_intro && !songs[current].intro_loop &&
            sources[current].time >= sources[current].clip.length - .5f)
            EndIntro();

        bool all_ready = delay <= 0;
        
        for(int i = 0; i<num_sources; i++)
        {
            if(i != current)
            {
                // An outgoing source that has played less than its song's min_fade_time seconds
                // keeps its volume and holds the new source back.
                if(sources[i].isPlaying && sources[i].time < songs[i].min_fade_time)
                {
                    all_ready = false;
                }
                else
                FadeVolume(sources[i], last_fade_increment, 0f);
            }
        }
        if (all_ready)
        {
            FadeVolume(sources[current], current_fade_increment, max_volume);
        }
        else
        {
            // While held back, the new source is rewound each frame, so it starts from the
            // beginning once its fade begins.
            sources[current].time = 0;
        }

        // delay counts frames and is set by StartSong.
        if (delay > 0)
            delay--;

        if(ducking && Time.time >= duck_time)
        {
            default_snap.TransitionTo(.5f);
            ducking = false;
        }
    }
	
	public static AudioSource NewSource(AudioMixerGroup music_mixer) {
		AudioSource new_source = new GameObject ().AddComponent<AudioSource> ();
		new_source.outputAudioMixerGroup = music_mixer;
		new_source.name = "Music Source";
		new_source.volume = 0;
		new_source.loop = true;
		// The source starts playing with no clip at volume 0.
		new_source.Play();
		return new_source;
	}
	
	/// <summary>
	/// Steps the volume by `by` toward max: above max it steps down without clamping, and below max
	/// it steps up and clamps. Volume .1 with by .03 and max .5 goes .13, .16 and on.
	/// </summary>
	static void FadeVolume(AudioSource source, float by, float max = 1f) {
		if (source.volume < 0)
			source.volume = 0;
		if (source.volume > max)
			source.volume -= by;
			else {
				source.volume += by;
				if (source.volume > max)
					source.volume = max;
			}
	}
	
}
