// Stand-in for the Unity engine's Animation, AnimationState, AnimationClip and WrapMode: an Animation keeps its clips' states and plays them on as frame time passes (a state that does not loop stops at the end of its clip); nothing is moved or sampled.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode
	{
		Once,
		Loop
	}

	// No curves are sampled here, so a clip has no length.
	public sealed class AnimationClip : Object
	{
		public float length
		{
			get { return 0f; }
		}
	}

	public sealed class AnimationState
	{
		private readonly Animation _owner;
		private readonly AnimationClip _clip;
		private readonly string _name;
		private bool _enabled;
		private float _time;
		private float _speed = 1f;
		private float _weight;
		internal WrapMode _wrapMode;

		internal AnimationState(Animation owner, AnimationClip clip, string name)
		{
			_owner = owner;
			_clip = clip;
			_name = name;
			_wrapMode = owner._wrapMode;
		}

		// A stopped state of `owner` with the settings of `source`.
		internal AnimationState(Animation owner, AnimationState source)
		{
			_owner = owner;
			_clip = source._clip;
			_name = source._name;
			_speed = source._speed;
			_wrapMode = source._wrapMode;
		}

		public string name
		{
			get { return _name; }
		}

		public float length
		{
			get { return _clip != null ? _clip.length : 0f; }
		}

		public bool enabled
		{
			get
			{
				_owner.Advance();
				return _enabled;
			}
			set
			{
				_owner.Advance();
				_enabled = value;
			}
		}

		public float time
		{
			get
			{
				_owner.Advance();
				return _time;
			}
			set
			{
				_owner.Advance();
				_time = value;
			}
		}

		public float speed
		{
			get { return _speed; }
			set
			{
				_owner.Advance();
				_speed = value;
			}
		}

		public float weight
		{
			get { return _weight; }
			set { _weight = value; }
		}

		internal bool IsEnabledNow
		{
			get { return _enabled; }
		}

		internal Animation Owner
		{
			get { return _owner; }
		}

		internal void Start()
		{
			_enabled = true;
			_weight = 1f;
		}

		internal void Halt()
		{
			_enabled = false;
			_time = 0f;
		}

		internal void Rewind()
		{
			_time = 0f;
		}

		// Plays on by `elapsed` seconds; Once stops (and rewinds) at the clip's end, Loop plays on.
		internal void Step(float elapsed)
		{
			if (!_enabled)
			{
				return;
			}
			_time += elapsed * _speed;
			if (_wrapMode == WrapMode.Once && elapsed > 0f && _speed != 0f)
			{
				if ((_speed > 0f && _time >= length) || (_speed < 0f && _time <= 0f))
				{
					Halt();
				}
			}
		}
	}

	public sealed class Animation : Behaviour, IEnumerable
	{
		private List<AnimationState> _states = new List<AnimationState>();
		private AnimationClip _clip;
		internal WrapMode _wrapMode;
		private float _lastTime;

		// The default clip, played by Play().
		public AnimationClip clip
		{
			get { return _clip; }
			set { _clip = value; }
		}

		// Setting it sets every state's wrap mode too.
		public WrapMode wrapMode
		{
			set
			{
				Advance();
				_wrapMode = value;
				foreach (AnimationState state in _states)
				{
					state._wrapMode = value;
				}
			}
		}

		public AnimationState this[string name]
		{
			get { return Find(name); }
		}

		public bool isPlaying
		{
			get
			{
				Advance();
				foreach (AnimationState state in _states)
				{
					if (state.IsEnabledNow)
					{
						return true;
					}
				}
				return false;
			}
		}

		public bool IsPlaying(string name)
		{
			Advance();
			AnimationState state = Find(name);
			return state != null && state.IsEnabledNow;
		}

		// Plays the default clip.
		public bool Play()
		{
			if (_clip == null)
			{
				return false;
			}
			if (Find(_clip.name) == null)
			{
				AddClip(_clip, _clip.name);
			}
			return Play(_clip.name);
		}

		// Plays the named state and stops the others; a state already playing goes on from where it is.
		public bool Play(string animation)
		{
			Advance();
			AnimationState played = Find(animation);
			if (played == null)
			{
				Debug.LogWarning("Play: " + name + " has no clip " + animation);
				return false;
			}
			foreach (AnimationState state in _states)
			{
				if (state != played)
				{
					state.Halt();
				}
			}
			played.Start();
			return true;
		}

		public void Stop()
		{
			Advance();
			foreach (AnimationState state in _states)
			{
				state.Halt();
			}
		}

		public void Stop(string name)
		{
			Advance();
			AnimationState state = Find(name);
			if (state != null)
			{
				state.Halt();
			}
		}

		public void Rewind()
		{
			Advance();
			foreach (AnimationState state in _states)
			{
				state.Rewind();
			}
		}

		// Would apply the states' current poses; there is nothing to pose here.
		public void Sample()
		{
			Advance();
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			if (clip == null)
			{
				throw new ArgumentNullException("clip");
			}
			Advance();
			List<AnimationState> states = new List<AnimationState>(_states);
			states.RemoveAll(s => s.name == newName);
			states.Add(new AnimationState(this, clip, newName));
			_states = states;
		}

		public void RemoveClip(string clipName)
		{
			Advance();
			List<AnimationState> states = new List<AnimationState>(_states);
			states.RemoveAll(s => s.name == clipName);
			_states = states;
		}

		public IEnumerator GetEnumerator()
		{
			Advance();
			return new List<AnimationState>(_states).GetEnumerator();
		}

		// A copied Animation (Instantiate) starts with fresh, stopped states of the same clips.
		private void OwnStates()
		{
			bool own = true;
			foreach (AnimationState state in _states)
			{
				if (state.Owner != this)
				{
					own = false;
					break;
				}
			}
			if (own)
			{
				return;
			}
			List<AnimationState> states = new List<AnimationState>();
			foreach (AnimationState state in _states)
			{
				states.Add(new AnimationState(this, state));
			}
			_states = states;
		}

		private AnimationState Find(string name)
		{
			OwnStates();
			foreach (AnimationState state in _states)
			{
				if (state.name == name)
				{
					return state;
				}
			}
			return null;
		}

		// Plays the states on by the frame time that has passed since the last look.
		internal void Advance()
		{
			OwnStates();
			float now = Time.time;
			float elapsed = Math.Max(0f, now - _lastTime);
			_lastTime = now;
			if (elapsed <= 0f)
			{
				return;
			}
			foreach (AnimationState state in _states)
			{
				state.Step(elapsed);
			}
		}
	}
}
