// Part of the stand-in for the Unity engine: AudioClip, AudioSource (timing follows simulated Time; playback prints "[audio] <clip>"), UnityEngine.Audio mixers.
using UnityEngine.Audio;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		// seconds; Resources sets it from the placeholder .clip file (empty: 1 second)
		public float length { get; internal set; } = 1f;
	}

	public class AudioSource : Behaviour
	{
		AudioClip m_Clip;
		bool m_Playing;
		float m_Position;   // seconds into the clip at m_Anchor
		float m_Anchor;     // Time.time when m_Position was last brought up to date
		float m_Pitch = 1f;
		bool m_Loop;

		float m_Volume = 1f;

		public float volume
		{
			get => m_Volume;
			set => m_Volume = Mathf.Clamp01(value);
		}

		public AudioMixerGroup outputAudioMixerGroup { get; set; }

		public AudioClip clip
		{
			get => m_Clip;
			set
			{
				if (m_Clip != value)
				{
					m_Playing = false;
					m_Position = 0f;
				}
				m_Clip = value;
			}
		}

		public bool loop
		{
			get => m_Loop;
			set { Advance(); m_Loop = value; }
		}

		public float pitch
		{
			get => m_Pitch;
			set { Advance(); m_Pitch = value; }
		}

		public float time
		{
			get { Advance(); return m_Position; }
			set
			{
				Advance();
				float len = m_Clip != null ? m_Clip.length : 0f;
				m_Position = value < 0f ? 0f : (value > len ? len : value);
			}
		}

		public bool isPlaying
		{
			get { Advance(); return m_Playing; }
		}

		void Advance()
		{
			float now = Time.time;
			if (m_Playing && m_Clip != null)
			{
				m_Position += (now - m_Anchor) * (m_Pitch > 0f ? m_Pitch : 0f);
				float len = m_Clip.length;
				if (m_Position >= len)
				{
					if (m_Loop && len > 0f)
						m_Position %= len;
					else
					{
						m_Playing = false;
						m_Position = 0f;
					}
				}
			}
			m_Anchor = now;
		}

		public void Play()
		{
			Advance();
			if (m_Clip == null || !isActiveAndEnabled) return;   // as Unity: a disabled source does not play
			if (m_Playing) m_Position = 0f;
			m_Playing = true;
			Player.Print("[audio] " + m_Clip.name);
		}

		public void Stop()
		{
			Advance();
			m_Playing = false;
			m_Position = 0f;
		}

		public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);

		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			if (clip == null || !isActiveAndEnabled) return;
			Player.Print("[audio] " + clip.name);
		}
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
	}

	public class AudioMixerGroup : Object
	{
	}

	public class AudioMixerSnapshot : Object
	{
		public void TransitionTo(float timeToReach)
		{
		}
	}
}
