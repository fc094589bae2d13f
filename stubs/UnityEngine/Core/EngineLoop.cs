// Host API of the engine stand-in (not part of the Unity engine): runs frames in the engine's order, resets the world and quits.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class EngineLoop
	{
		static double _fixedTimeLeft;

		// At the start of each frame, before the scripts run (input and GUI stand-ins take their new state here).
		public static event Action BeforeUpdate;

		// After Update and the coroutines, before LateUpdate.
		public static event Action AfterUpdate;

		// After a level load has destroyed the old level's objects: the host builds the named level's objects here.
		public static event Action<string> LevelLoaded;

		// Advances Time by `seconds` and runs one frame: Start for new scripts, FixedUpdate and physics steps, Update, coroutines, LateUpdate, OnGUI, then the end of the frame (WaitForEndOfFrame coroutines, Destroy, level load).
		public static void Frame(float seconds)
		{
			if (seconds < 0f)
			{
				seconds = 0f;
			}
			Time.frameCount = Time.frameCount + 1;
			Time.time = Time.time + seconds;
			Time.realtimeSinceStartup = Time.realtimeSinceStartup + seconds;
			Time.deltaTime = seconds;

			Raise(BeforeUpdate);
			RunStarts();

			_fixedTimeLeft += seconds;
			float step = Time.fixedDeltaTime;
			while (_fixedTimeLeft >= step)
			{
				_fixedTimeLeft -= step;
				Time.deltaTime = step;
				RunMessage(EngineWorld._fixedUpdates, m => m.FixedUpdate);
				Physics.Step();
			}
			Time.deltaTime = seconds;

			RunMessage(EngineWorld._updates, m => m.Update);
			CoroutineScheduler.RunAfterUpdate();
			Raise(AfterUpdate);
			RunMessage(EngineWorld._lateUpdates, m => m.LateUpdate);
			RunMessage(EngineWorld._onGUIs, m => m.OnGUI);

			CoroutineScheduler.RunEndOfFrame();
			EngineWorld.ProcessPendingDestroys();
			Application.LoadPendingLevel();
			EngineWorld.Compact();
		}

		// Start runs once, before a script's first Update, for the enabled scripts on active objects.
		static void RunStarts()
		{
			if (EngineWorld._startQueue.Count > 0)
			{
				MonoBehaviour[] queue = EngineWorld._startQueue.ToArray();
				EngineWorld._startQueue.Clear();
				foreach (MonoBehaviour mb in queue)
				{
					mb._startQueued = false;
					if (mb._destroyed || mb._startCalled || !mb._live)
					{
						continue;
					}
					mb._startCalled = true;
					System.Reflection.MethodInfo start = mb.Messages.Start;
					if (start != null && typeof(System.Collections.IEnumerator).IsAssignableFrom(start.ReturnType))
					{
						System.Collections.IEnumerator routine = null;
						try
						{
							routine = (System.Collections.IEnumerator)start.Invoke(mb, System.Reflection.BindingFlags.DoNotWrapExceptions, null, null, null);
						}
						catch (Exception e)
						{
							Debug.LogException(e);
						}
						if (routine != null)
						{
							mb.StartCoroutine(routine);
						}
					}
					else
					{
						EngineWorld.Call(start, mb, null);
					}
				}
			}
		}

		// Calls one per-frame message on the scripts that have it and are started and live (scripts added meanwhile wait for the next frame).
		static void RunMessage(List<MonoBehaviour> list, Func<MessageTable, System.Reflection.MethodInfo> which)
		{
			int count = list.Count;
			for (int i = 0; i < count && i < list.Count; i++)
			{
				MonoBehaviour mb = list[i];
				if (mb._destroyed || !mb._live || !mb._startCalled)
				{
					continue;
				}
				EngineWorld.Call(which(mb.Messages), mb, null);
			}
		}

		static void Raise(Action hook)
		{
			if (hook == null)
			{
				return;
			}
			foreach (Delegate d in hook.GetInvocationList())
			{
				try
				{
					((Action)d)();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}

		internal static void RaiseLevelLoaded(string level)
		{
			Action<string> hook = LevelLoaded;
			if (hook == null)
			{
				return;
			}
			foreach (Delegate d in hook.GetInvocationList())
			{
				try
				{
					((Action<string>)d)(level);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}

		// Destroys every object at once (OnDisable/OnDestroy run), stops the coroutines and sets Time back to zero.
		public static void Reset()
		{
			EngineWorld.Clear();
			Application.Clear();
			Time.Clear();
			Physics.Clear();
			_fixedTimeLeft = 0;
		}

		// Sends OnApplicationQuit to every script on an active object, then saves PlayerPrefs.
		public static void Quit()
		{
			foreach (MonoBehaviour mb in EngineWorld._behaviours.ToArray())
			{
				if (!mb._destroyed && mb._gameObject != null && mb._gameObject._activeInHierarchy)
				{
					EngineWorld.Call(mb.Messages.OnApplicationQuit, mb, null);
				}
			}
			PlayerPrefs.Save();
		}
	}
}
