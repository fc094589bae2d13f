// Host helper for the plug-in stand-ins (stands in for the native side's asynchronous replies): runs a reply on a later frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	internal static class NextFrameReplies
	{
		private class Pending
		{
			public Action reply;
			public int postedInFrame;
		}

		private static readonly List<Pending> _pending = new List<Pending>();

		// A reply posted during a frame, or between frames, runs in the next frame, after its update.
		public static void Post(Action reply)
		{
			Pending p = new Pending();
			p.reply = reply;
			p.postedInFrame = Time.frameCount;
			_pending.Add(p);
			// Hooked once, however many replies wait.
			EngineLoop.AfterUpdate -= OnAfterUpdate;
			EngineLoop.AfterUpdate += OnAfterUpdate;
		}

		private static void OnAfterUpdate()
		{
			List<Pending> ready = new List<Pending>();
			foreach (Pending p in _pending)
			{
				if (Time.frameCount > p.postedInFrame)
				{
					ready.Add(p);
				}
			}
			foreach (Pending p in ready)
			{
				_pending.Remove(p);
			}
			if (_pending.Count == 0)
			{
				EngineLoop.AfterUpdate -= OnAfterUpdate;
			}
			foreach (Pending p in ready)
			{
				p.reply();
			}
		}
	}
}
