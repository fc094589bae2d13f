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
		internal readonly float _seconds;

		public WaitForSeconds(float seconds)
		{
			_seconds = seconds;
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

		internal readonly MonoBehaviour _owner;
		internal readonly IEnumerator _routine;
		internal bool _done;
		internal Wait _wait;
		internal int _yieldFrame;
		internal float _resumeTime;
		internal WWW _download;
		internal AsyncOperation _operation;
		internal Coroutine _awaited;
		// Coroutines waiting for this one to end.
		internal List<Coroutine> _waiters;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			_owner = owner;
			_routine = routine;
		}
	}

	internal static class CoroutineScheduler
	{
		static readonly List<Coroutine> _running = new List<Coroutine>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine c = new Coroutine(owner, routine);
			if (owner._coroutines == null)
			{
				owner._coroutines = new List<Coroutine>();
			}
			owner._coroutines.Add(c);
			_running.Add(c);
			Step(c);
			return c;
		}

		// Runs the routine to its next yield and notes what it waits for.
		static void Step(Coroutine c)
		{
			if (c._done)
			{
				return;
			}
			MonoBehaviour owner = c._owner;
			if (owner._destroyed || owner._gameObject == null || !owner._gameObject._activeInHierarchy)
			{
				End(c, false);
				return;
			}
			bool more;
			try
			{
				more = c._routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				more = false;
			}
			if (c._done)
			{
				// stopped from inside the routine
				return;
			}
			if (!more)
			{
				End(c, true);
				return;
			}
			object current = c._routine.Current;
			c._yieldFrame = Time.frameCount;
			c._download = null;
			c._operation = null;
			c._awaited = null;
			if (current is WaitForSeconds)
			{
				c._wait = Coroutine.Wait.Seconds;
				c._resumeTime = Time.time + ((WaitForSeconds)current)._seconds;
			}
			else if (current is WaitForEndOfFrame)
			{
				c._wait = Coroutine.Wait.EndOfFrame;
			}
			else if (current is WWW)
			{
				c._wait = Coroutine.Wait.Download;
				c._download = (WWW)current;
			}
			else if (current is AsyncOperation)
			{
				c._wait = Coroutine.Wait.LoadOperation;
				c._operation = (AsyncOperation)current;
			}
			else if (current is Coroutine || current is IEnumerator)
			{
				Coroutine awaited = current as Coroutine;
				if (awaited == null)
				{
					// a nested routine runs as a coroutine of the same script
					awaited = Start(owner, (IEnumerator)current);
				}
				if (awaited._done)
				{
					c._wait = Coroutine.Wait.NextFrame;
				}
				else
				{
					c._wait = Coroutine.Wait.OtherCoroutine;
					c._awaited = awaited;
					if (awaited._waiters == null)
					{
						awaited._waiters = new List<Coroutine>();
					}
					awaited._waiters.Add(c);
				}
			}
			else
			{
				// null or anything else: the next frame
				c._wait = Coroutine.Wait.NextFrame;
			}
		}

		static void End(Coroutine c, bool finished)
		{
			c._done = true;
			if (c._owner._coroutines != null)
			{
				c._owner._coroutines.Remove(c);
			}
			if (finished && c._waiters != null)
			{
				// A coroutine waiting for this one goes on at once.
				Coroutine[] waiters = c._waiters.ToArray();
				c._waiters = null;
				foreach (Coroutine w in waiters)
				{
					if (!w._done && ReferenceEquals(w._awaited, c))
					{
						Step(w);
					}
				}
			}
		}

		internal static void Stop(Coroutine c)
		{
			if (!c._done)
			{
				End(c, false);
			}
		}

		internal static void StopAll(MonoBehaviour owner)
		{
			if (owner._coroutines == null || owner._coroutines.Count == 0)
			{
				return;
			}
			foreach (Coroutine c in owner._coroutines.ToArray())
			{
				Stop(c);
			}
		}

		// After Update: the coroutines waiting for the next frame, for time, for a download or a level load.
		internal static void RunAfterUpdate()
		{
			int count = _running.Count;
			for (int i = 0; i < count && i < _running.Count; i++)
			{
				Coroutine c = _running[i];
				if (c._done || c._yieldFrame >= Time.frameCount)
				{
					continue;
				}
				bool due;
				switch (c._wait)
				{
					case Coroutine.Wait.NextFrame:
						due = true;
						break;
					case Coroutine.Wait.Seconds:
						due = Time.time >= c._resumeTime;
						break;
					case Coroutine.Wait.Download:
						due = c._download.isDone;
						break;
					case Coroutine.Wait.LoadOperation:
						due = c._operation.isDone;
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
			_running.RemoveAll(c => c._done);
		}

		// At the end of the frame: the coroutines waiting for it (those that yielded before this point).
		internal static void RunEndOfFrame()
		{
			List<Coroutine> due = new List<Coroutine>();
			foreach (Coroutine c in _running)
			{
				if (!c._done && c._wait == Coroutine.Wait.EndOfFrame)
				{
					due.Add(c);
				}
			}
			foreach (Coroutine c in due)
			{
				if (!c._done && c._wait == Coroutine.Wait.EndOfFrame)
				{
					// a yield made from here waits for the next frame's end
					c._wait = Coroutine.Wait.NextFrame;
					Step(c);
				}
			}
			_running.RemoveAll(c => c._done);
		}

		internal static void Clear()
		{
			foreach (Coroutine c in _running)
			{
				c._done = true;
			}
			_running.Clear();
		}
	}
}
