// Stand-in for the Unity engine's AudioSource and AudioClip: a source keeps its clip, volume and loop flag and tracks its play state and position as frame time passes (a non-looping clip stops at its end); no sound is played.
using System;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		private int _samples;
		private int _frequency;

		public AudioClip()
		{
			name = string.Empty;
		}

		// Length in seconds: samples over frequency.
		public float length
		{
			get { return _frequency > 0 ? (float)_samples / _frequency : 0f; }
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
			clip._samples = lengthSamples;
			clip._frequency = frequency;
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

		private AudioClip _clip;
		private float _volume = 1f;
		private State _state = State.Stopped;
		private float _position;
		private float _lastTime;

		public AudioClip clip
		{
			get { return _clip; }
			set
			{
				if (value == _clip)
				{
					return;
				}
				// Changing the clip stops what was playing.
				_clip = value;
				_state = State.Stopped;
				_position = 0f;
			}
		}

		public float volume
		{
			get { return _volume; }
			set { _volume = value < 0f ? 0f : (value > 1f ? 1f : value); }
		}

		public bool loop { get; set; }

		public bool isPlaying
		{
			get
			{
				Advance();
				return _state == State.Playing;
			}
		}

		// Plays the clip from its start, or from where it was paused.
		public void Play()
		{
			Advance();
			if (_clip == null)
			{
				return;
			}
			if (_state != State.Paused)
			{
				_position = 0f;
			}
			_state = State.Playing;
			_lastTime = Time.time;
		}

		public void Pause()
		{
			Advance();
			if (_state == State.Playing)
			{
				_state = State.Paused;
			}
		}

		public void Stop()
		{
			_state = State.Stopped;
			_position = 0f;
		}

		// Moves the play position on by the frame time that has passed since the last look.
		private void Advance()
		{
			float now = Time.time;
			float elapsed = Math.Max(0f, now - _lastTime);
			_lastTime = now;
			if (_state != State.Playing)
			{
				return;
			}
			// A source on an inactive object or disabled is stopped, as the engine stops it.
			if (!enabled || !gameObject.activeInHierarchy || _clip == null)
			{
				Stop();
				return;
			}
			if (elapsed <= 0f)
			{
				return;
			}
			_position += elapsed;
			float length = _clip.length;
			if (_position >= length)
			{
				if (loop)
				{
					_position = length > 0f ? _position % length : 0f;
				}
				else
				{
					Stop();
				}
			}
		}
	}
}
