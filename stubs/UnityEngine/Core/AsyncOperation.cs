// Stand-in for the Unity engine's AsyncOperation: a background operation (a level load) that a coroutine can wait for.
using System;

namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		bool _done;

		internal AsyncOperation()
		{
		}

		public bool isDone
		{
			get { return _done; }
		}

		public float progress
		{
			get { return _done ? 1f : 0f; }
		}

		internal void Complete()
		{
			_done = true;
		}
	}
}
