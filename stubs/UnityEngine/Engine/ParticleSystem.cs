// Stand-in for the Unity engine's ParticleSystem: keeps its settings and tracks its play state as frame time passes, scaled by playbackSpeed (a non-looping system stops after its duration); no particle is simulated or drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		private bool _loop = true;
		private float _playbackSpeed = 1f;
		private bool _playing;
		private float _time;
		private float _lastTime;

		public bool loop
		{
			get { return _loop; }
			set
			{
				Advance();
				_loop = value;
			}
		}

		public bool enableEmission { get; set; } = true;

		public float playbackSpeed
		{
			get { return _playbackSpeed; }
			set
			{
				Advance();
				_playbackSpeed = value;
			}
		}

		public Color startColor { get; set; } = new Color(1f, 1f, 1f, 1f);

		public float startSize { get; set; } = 1f;

		// Seconds one cycle of the system lasts.
		private const float CycleSeconds = 5f;

		public bool isPlaying
		{
			get
			{
				Advance();
				return _playing;
			}
		}

		public void Play()
		{
			Play(true);
		}

		public void Play(bool withChildren)
		{
			foreach (ParticleSystem system in Systems(withChildren))
			{
				system.StartPlaying();
			}
		}

		public void Stop()
		{
			Stop(true);
		}

		public void Stop(bool withChildren)
		{
			foreach (ParticleSystem system in Systems(withChildren))
			{
				system.Advance();
				system._playing = false;
				system._time = 0f;
			}
		}

		// Removes the live particles; none are simulated here, so there is nothing to remove.
		public void Clear(bool withChildren)
		{
			foreach (ParticleSystem system in Systems(withChildren))
			{
				system.Advance();
			}
		}

		public bool IsAlive(bool withChildren)
		{
			foreach (ParticleSystem system in Systems(withChildren))
			{
				if (system.isPlaying)
				{
					return true;
				}
			}
			return false;
		}

		private void StartPlaying()
		{
			Advance();
			if (!_playing)
			{
				_time = 0f;
			}
			_playing = true;
		}

		private ParticleSystem[] Systems(bool withChildren)
		{
			if (!withChildren)
			{
				return new ParticleSystem[] { this };
			}
			List<ParticleSystem> systems = new List<ParticleSystem>();
			systems.Add(this);
			foreach (ParticleSystem child in GetComponentsInChildren<ParticleSystem>())
			{
				if (!ReferenceEquals(child, this))
				{
					systems.Add(child);
				}
			}
			return systems.ToArray();
		}

		// Moves the system's time on by the frame time that has passed since the last look.
		private void Advance()
		{
			float now = Time.time;
			float elapsed = Math.Max(0f, now - _lastTime);
			_lastTime = now;
			if (!_playing || elapsed <= 0f)
			{
				return;
			}
			_time += elapsed * _playbackSpeed;
			if (!_loop && _time >= CycleSeconds)
			{
				_playing = false;
				_time = 0f;
			}
		}
	}
}
