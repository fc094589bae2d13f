// Stand-in for the Unity engine's AudioSource and AudioClip: a source keeps its clip, volume and loop flag and tracks its play state and position as frame time passes (a non-looping clip stops at its end); no sound is played.
using System;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		private int m_Samples;
		private int m_Frequency;

		public AudioClip()
		{
			name = string.Empty;
		}

		// Length in seconds: samples over frequency.
		public float length
		{
			get { return m_Frequency > 0 ? (float)m_Samples / m_Frequency : 0f; }
		}

		// A clip of `lengthSamples` samples per channel at `frequency` Hz (its data stays silent here).
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
		{
			if (lengthSamples < 0 || channels <= 0 || frequency <= 0)
			{
				throw new ArgumentException("AudioClip.Create " + name + ": " + lengthSamples + " samples, " + channels + " channels, " + frequency + " Hz");
			}
			AudioClip clip = new AudioClip();
			clip.name = name;
			clip.m_Samples = lengthSamples;
			clip.m_Frequency = frequency;
			return clip;
		}
	}

	public class AudioSource : Behaviour
	{
		private enum State
		{
			Stopped,
			Playing,
			Paused
		}

		private AudioClip m_Clip;
		private float m_Volume = 1f;
		private State m_State = State.Stopped;
		private float m_Position;
		private float m_LastTime;

		public AudioClip clip
		{
			get { return m_Clip; }
			set
			{
				if (value == m_Clip)
				{
					return;
				}
				// Changing the clip stops what was playing.
				m_Clip = value;
				m_State = State.Stopped;
				m_Position = 0f;
			}
		}

		public float volume
		{
			get { return m_Volume; }
			set { m_Volume = value < 0f ? 0f : (value > 1f ? 1f : value); }
		}

		public bool loop { get; set; }

		public bool isPlaying
		{
			get
			{
				Advance();
				return m_State == State.Playing;
			}
		}

		// Plays the clip from its start, or from where it was paused.
		public void Play()
		{
			Advance();
			if (m_Clip == null)
			{
				return;
			}
			if (m_State != State.Paused)
			{
				m_Position = 0f;
			}
			m_State = State.Playing;
			m_LastTime = Time.time;
		}

		public void Pause()
		{
			Advance();
			if (m_State == State.Playing)
			{
				m_State = State.Paused;
			}
		}

		public void Stop()
		{
			m_State = State.Stopped;
			m_Position = 0f;
		}

		// Moves the play position on by the frame time that has passed since the last look.
		private void Advance()
		{
			float now = Time.time;
			float elapsed = Math.Max(0f, now - m_LastTime);
			m_LastTime = now;
			if (m_State != State.Playing)
			{
				return;
			}
			// A source on an inactive object or disabled is stopped, as the engine stops it.
			if (!enabled || !gameObject.activeInHierarchy || m_Clip == null)
			{
				Stop();
				return;
			}
			if (elapsed <= 0f)
			{
				return;
			}
			m_Position += elapsed;
			float length = m_Clip.length;
			if (m_Position >= length)
			{
				if (loop)
				{
					m_Position = length > 0f ? m_Position % length : 0f;
				}
				else
				{
					Stop();
				}
			}
		}
	}
}
