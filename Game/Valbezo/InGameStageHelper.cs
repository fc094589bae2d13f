/*
 * Static pause flag with events. Pause fires PauseEvent before setting the flag, and Resume clears
 * the flag before firing ResumeEvent, so listeners of either event see Paused as false. The setter
 * changes the flag without firing any event.
 */
using UnityEngine;

namespace Valbezo
{
	public class InGameStageHelper
    {
		public delegate void func();
		public static event func StartExitEvent;
		public static event func PauseEvent;
		public static event func ResumeEvent;

		private static bool _paused = false;

		public static void Pause()
		{
			if(PauseEvent != null) PauseEvent();
			_paused = true;
		}
		
		public static void Resume()
		{
			_paused = false;
			if(ResumeEvent != null) ResumeEvent();
		}
		
		public static void StartExit()
		{
			if(StartExitEvent != null) StartExitEvent();
		}

		public static bool Paused
		{
			get{ return _paused; }
			set{ _paused = value; }
		}
	}
}
