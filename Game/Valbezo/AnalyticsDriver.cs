/*
 * Analytics backend contract: set up with a restricted flag, then log named events.
 */
using System.Collections.Generic;

using UnityEngine;

namespace Valbezo
{
	public interface AnalyticsDriver
	{	
		void Initialize(bool bRestricted);
		
		void LogEvent(string sEventName, Dictionary<string, string> oDict);
	}
}
