/*
 * Sends analytics events to the Flurry Java plugin, flattening the parameter dictionary into one
 * delimited string so that the whole event travels as two string arguments over JNI.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Valbezo {
public class AnalyticsDriverFlurryAndroid : AnalyticsDriver {
    
    private AndroidJavaObject _flurryPlugin;
    
    public AnalyticsDriverFlurryAndroid ()
    {
        using (AndroidJavaClass pluginClass = new AndroidJavaClass("com.valbezo.flurry.FlurryPlugin"))
        {
            _flurryPlugin = pluginClass.CallStatic<AndroidJavaObject>("instance");
        }
    }
    
    public void Initialize(bool bRestricted)
    {
        if (_flurryPlugin != null)
        {
            // The plugin receives the inverse of bRestricted, so Initialize(true) results in
            // initialize(false).
            _flurryPlugin.Call("initialize", !bRestricted);
        }
    }
    
    /**
     * Log an event
     * @param sEventName String name of the event (cannot be null)
     * @param oDict Dictionary of parameters for the event, or null if no parameters
     */
    public void LogEvent(string sEventName, Dictionary<string,string> oDict)
    {
        if (_flurryPlugin != null)
        {
            // Stays empty when oDict is null, so the plugin always receives a string and never
            // null.
            string strData = string.Empty;
            
            if (oDict != null)
            {
                foreach (var cur in oDict)
                {
                    // Each pair becomes key;value| and the result keeps a trailing pipe. For
                    // example {"level":"3","mode":"hard"} gives "level;3|mode;hard|", in the order
                    // the dictionary enumerates.
                    strData += cur.Key;
                    strData += ";";
                    strData += cur.Value;
                    strData += "|";
                }
            }
            
            // A null or empty name is logged as an error and nothing is sent.
            if (sEventName != null && sEventName.Length > 0)
            {
                ValbezoDebug.Log("[Flurry] JNI call LogEvent");
                _flurryPlugin.Call("logEvent", sEventName, strData);
            }
            else
            {
                ValbezoDebug.LogError("[AnalyticsFlurry] LogEvent: Calling with no eventName!");
            }
        }
    }
}

}
