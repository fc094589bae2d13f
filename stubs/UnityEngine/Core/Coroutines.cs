// Stand-in for the Unity engine's coroutines and yield instructions (YieldInstruction, WaitForSeconds, WaitForEndOfFrame, Coroutine) and the scheduler that resumes them each frame.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;

		public WaitForSeconds(float seconds)
		{
			m_Seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal enum Wait
		{
			NextFrame,
			Seconds,
			EndOfFrame,
			Download,
			LoadOperation,
			OtherCoroutine,
		}

		internal readonly MonoBehaviour m_Owner;
		internal readonly IEnumerator m_Routine;
		internal bool m_Done;
		internal Wait m_Wait;
		internal int m_YieldFrame;
		internal float m_ResumeTime;
		internal WWW m_Download;
		internal AsyncOperation m_Operation;
		internal Coroutine m_Awaited;
		// Coroutines waiting for this one to end.
		internal List<Coroutine> m_Waiters;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			m_Owner = owner;
			m_Routine = routine;
		}
	}

	internal static class CoroutineScheduler
	{
		static readonly List<Coroutine> s_Running = new List<Coroutine>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine c = new Coroutine(owner, routine);
			if (owner.m_Coroutines == null)
			{
				owner.m_Coroutines = new List<Coroutine>();
			}
			owner.m_Coroutines.Add(c);
			s_Running.Add(c);
			Step(c);
			return c;
		}

		// Runs the routine to its next yield and notes what it waits for.
		static void Step(Coroutine c)
		{
			if (c.m_Done)
			{
				return;
			}
			MonoBehaviour owner = c.m_Owner;
			if (owner.m_Destroyed || owner.m_GameObject == null || !owner.m_GameObject.m_ActiveInHierarchy)
			{
				End(c, false);
				return;
			}
			bool more;
			try
			{
				more = c.m_Routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				more = false;
			}
			if (c.m_Done)
			{
				// stopped from inside the routine
				return;
			}
			if (!more)
			{
				End(c, true);
				return;
			}
			object current = c.m_Routine.Current;
			c.m_YieldFrame = Time.frameCount;
			c.m_Download = null;
			c.m_Operation = null;
			c.m_Awaited = null;
			if (current is WaitForSeconds)
			{
				c.m_Wait = Coroutine.Wait.Seconds;
				c.m_ResumeTime = Time.time + ((WaitForSeconds)current).m_Seconds;
			}
			else if (current is WaitForEndOfFrame)
			{
				c.m_Wait = Coroutine.Wait.EndOfFrame;
			}
			else if (current is WWW)
			{
				c.m_Wait = Coroutine.Wait.Download;
				c.m_Download = (WWW)current;
			}
			else if (current is AsyncOperation)
			{
				c.m_Wait = Coroutine.Wait.LoadOperation;
				c.m_Operation = (AsyncOperation)current;
			}
			else if (current is Coroutine || current is IEnumerator)
			{
				Coroutine awaited = current as Coroutine;
				if (awaited == null)
				{
					// a nested routine runs as a coroutine of the same script
					awaited = Start(owner, (IEnumerator)current);
				}
				if (awaited.m_Done)
				{
					c.m_Wait = Coroutine.Wait.NextFrame;
				}
				else
				{
					c.m_Wait = Coroutine.Wait.OtherCoroutine;
					c.m_Awaited = awaited;
					if (awaited.m_Waiters == null)
					{
						awaited.m_Waiters = new List<Coroutine>();
					}
					awaited.m_Waiters.Add(c);
				}
			}
			else
			{
				// null or anything else: the next frame
				c.m_Wait = Coroutine.Wait.NextFrame;
			}
		}

		static void End(Coroutine c, bool finished)
		{
			c.m_Done = true;
			if (c.m_Owner.m_Coroutines != null)
			{
				c.m_Owner.m_Coroutines.Remove(c);
			}
			if (finished && c.m_Waiters != null)
			{
				// A coroutine waiting for this one goes on at once.
				Coroutine[] waiters = c.m_Waiters.ToArray();
				c.m_Waiters = null;
				foreach (Coroutine w in waiters)
				{
					if (!w.m_Done && ReferenceEquals(w.m_Awaited, c))
					{
						Step(w);
					}
				}
			}
		}

		internal static void Stop(Coroutine c)
		{
			if (!c.m_Done)
			{
				End(c, false);
			}
		}

		internal static void StopAll(MonoBehaviour owner)
		{
			if (owner.m_Coroutines == null || owner.m_Coroutines.Count == 0)
			{
				return;
			}
			foreach (Coroutine c in owner.m_Coroutines.ToArray())
			{
				Stop(c);
			}
		}

		// After Update: the coroutines waiting for the next frame, for time, for a download or a level load.
		internal static void RunAfterUpdate()
		{
			int count = s_Running.Count;
			for (int i = 0; i < count && i < s_Running.Count; i++)
			{
				Coroutine c = s_Running[i];
				if (c.m_Done || c.m_YieldFrame >= Time.frameCount)
				{
					continue;
				}
				bool due;
				switch (c.m_Wait)
				{
					case Coroutine.Wait.NextFrame:
						due = true;
						break;
					case Coroutine.Wait.Seconds:
						due = Time.time >= c.m_ResumeTime;
						break;
					case Coroutine.Wait.Download:
						due = c.m_Download.isDone;
						break;
					case Coroutine.Wait.LoadOperation:
						due = c.m_Operation.isDone;
						break;
					default:
						due = false;
						break;
				}
				if (due)
				{
					Step(c);
				}
			}
			s_Running.RemoveAll(c => c.m_Done);
		}

		// At the end of the frame: the coroutines waiting for it (those that yielded before this point).
		internal static void RunEndOfFrame()
		{
			List<Coroutine> due = new List<Coroutine>();
			foreach (Coroutine c in s_Running)
			{
				if (!c.m_Done && c.m_Wait == Coroutine.Wait.EndOfFrame)
				{
					due.Add(c);
				}
			}
			foreach (Coroutine c in due)
			{
				if (!c.m_Done && c.m_Wait == Coroutine.Wait.EndOfFrame)
				{
					// a yield made from here waits for the next frame's end
					c.m_Wait = Coroutine.Wait.NextFrame;
					Step(c);
				}
			}
			s_Running.RemoveAll(c => c.m_Done);
		}

		internal static void Clear()
		{
			foreach (Coroutine c in s_Running)
			{
				c.m_Done = true;
			}
			s_Running.Clear();
		}
	}
}
