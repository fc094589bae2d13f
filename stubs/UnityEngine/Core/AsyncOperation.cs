// Stand-in for the Unity engine's AsyncOperation: a background operation (a level load) that a coroutine can wait for.
using System;

namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		bool m_Done;

		internal AsyncOperation()
		{
		}

		public bool isDone
		{
			get { return m_Done; }
		}

		public float progress
		{
			get { return m_Done ? 1f : 0f; }
		}

		internal void Complete()
		{
			m_Done = true;
		}
	}
}
