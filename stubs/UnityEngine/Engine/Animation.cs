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
		private readonly Animation m_Owner;
		private readonly AnimationClip m_Clip;
		private readonly string m_Name;
		private bool m_Enabled;
		private float m_Time;
		private float m_Speed = 1f;
		private float m_Weight;
		internal WrapMode m_WrapMode;

		internal AnimationState(Animation owner, AnimationClip clip, string name)
		{
			m_Owner = owner;
			m_Clip = clip;
			m_Name = name;
			m_WrapMode = owner.m_WrapMode;
		}

		// A stopped state of `owner` with the settings of `source`.
		internal AnimationState(Animation owner, AnimationState source)
		{
			m_Owner = owner;
			m_Clip = source.m_Clip;
			m_Name = source.m_Name;
			m_Speed = source.m_Speed;
			m_WrapMode = source.m_WrapMode;
		}

		public string name
		{
			get { return m_Name; }
		}

		public float length
		{
			get { return m_Clip != null ? m_Clip.length : 0f; }
		}

		public bool enabled
		{
			get
			{
				m_Owner.Advance();
				return m_Enabled;
			}
			set
			{
				m_Owner.Advance();
				m_Enabled = value;
			}
		}

		public float time
		{
			get
			{
				m_Owner.Advance();
				return m_Time;
			}
			set
			{
				m_Owner.Advance();
				m_Time = value;
			}
		}

		public float speed
		{
			get { return m_Speed; }
			set
			{
				m_Owner.Advance();
				m_Speed = value;
			}
		}

		public float weight
		{
			get { return m_Weight; }
			set { m_Weight = value; }
		}

		internal bool IsEnabledNow
		{
			get { return m_Enabled; }
		}

		internal Animation Owner
		{
			get { return m_Owner; }
		}

		internal void Start()
		{
			m_Enabled = true;
			m_Weight = 1f;
		}

		internal void Halt()
		{
			m_Enabled = false;
			m_Time = 0f;
		}

		internal void Rewind()
		{
			m_Time = 0f;
		}

		// Plays on by `elapsed` seconds; Once stops (and rewinds) at the clip's end, Loop plays on.
		internal void Step(float elapsed)
		{
			if (!m_Enabled)
			{
				return;
			}
			m_Time += elapsed * m_Speed;
			if (m_WrapMode == WrapMode.Once && elapsed > 0f && m_Speed != 0f)
			{
				if ((m_Speed > 0f && m_Time >= length) || (m_Speed < 0f && m_Time <= 0f))
				{
					Halt();
				}
			}
		}
	}

	public sealed class Animation : Behaviour, IEnumerable
	{
		private List<AnimationState> m_States = new List<AnimationState>();
		private AnimationClip m_Clip;
		internal WrapMode m_WrapMode;
		private float m_LastTime;

		// The default clip, played by Play().
		public AnimationClip clip
		{
			get { return m_Clip; }
			set { m_Clip = value; }
		}

		// Setting it sets every state's wrap mode too.
		public WrapMode wrapMode
		{
			set
			{
				Advance();
				m_WrapMode = value;
				foreach (AnimationState state in m_States)
				{
					state.m_WrapMode = value;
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
				foreach (AnimationState state in m_States)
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
			if (m_Clip == null)
			{
				return false;
			}
			if (Find(m_Clip.name) == null)
			{
				AddClip(m_Clip, m_Clip.name);
			}
			return Play(m_Clip.name);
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
			foreach (AnimationState state in m_States)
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
			foreach (AnimationState state in m_States)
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
			foreach (AnimationState state in m_States)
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
			List<AnimationState> states = new List<AnimationState>(m_States);
			states.RemoveAll(s => s.name == newName);
			states.Add(new AnimationState(this, clip, newName));
			m_States = states;
		}

		public void RemoveClip(string clipName)
		{
			Advance();
			List<AnimationState> states = new List<AnimationState>(m_States);
			states.RemoveAll(s => s.name == clipName);
			m_States = states;
		}

		public IEnumerator GetEnumerator()
		{
			Advance();
			return new List<AnimationState>(m_States).GetEnumerator();
		}

		// A copied Animation (Instantiate) starts with fresh, stopped states of the same clips.
		private void OwnStates()
		{
			bool own = true;
			foreach (AnimationState state in m_States)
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
			foreach (AnimationState state in m_States)
			{
				states.Add(new AnimationState(this, state));
			}
			m_States = states;
		}

		private AnimationState Find(string name)
		{
			OwnStates();
			foreach (AnimationState state in m_States)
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
			float elapsed = Math.Max(0f, now - m_LastTime);
			m_LastTime = now;
			if (elapsed <= 0f)
			{
				return;
			}
			foreach (AnimationState state in m_States)
			{
				state.Step(elapsed);
			}
		}
	}
}
