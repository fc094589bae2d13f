/*
 * Lazily created singleton that opens the native "more games" screen only when the platform bridge
 * reports the plugin as enabled. DisplayGMG first notifies the static OnGetMoreGamesClicked
 * listener, then fetches the Java singleton each time and returns what the native side reports;
 * when disabled it returns false and notifies nobody.
 */
using UnityEngine;
using System;

namespace Valbezo
{
	public class GetMoreGames {
		
		private static GetMoreGames _instance = null;
        public static GetMoreGames instance {
            get {
                if(_instance == null)
                    _instance = new GetMoreGames();
                return _instance;
            }
        }
		
		// handle callback
		public static Action OnGetMoreGamesClicked;
		
		public bool IsEnabled()
		{
			return PlatformBridge.Instance.IsPluginEnabled("com.valbezo.getmoregames");
		}
		
		public bool DisplayGMG()
		{
			bool bDisplayed = false;
			
			if(IsEnabled())
			{
				if( OnGetMoreGamesClicked != null )
					OnGetMoreGamesClicked();	//let's set some flags so we'll stop doing some things in the meantime
				
				AndroidJavaObject jGMG;
				using (var aClass = new AndroidJavaClass("com.valbezo.getmoregames.GetMoreGamesPlugin"))
				{
					jGMG = aClass.CallStatic<AndroidJavaObject>("instance");
				}
				ValbezoDebug.Log("[GMG] JNI call displayGMG");
				// The result is the native displayGMG answer.
				bDisplayed = jGMG.Call<bool>("displayGMG");
				jGMG.Dispose();

			}
			
			return bDisplayed;
		}
	}
}
