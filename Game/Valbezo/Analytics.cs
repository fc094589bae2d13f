/*
 * Lazily creates a single analytics facade that picks the Flurry driver only when the platform
 * bridge reports that plugin enabled, then forwards events to it. With no driver, every event is
 * silently dropped.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Valbezo {
public class Analytics
{
    // Singleton
    private static Analytics _instance = null;
    public static Analytics instance
    {
        get {
            if (_instance == null)
            {
                _instance = new Analytics();
            }
            return _instance;
        }
    }
    
    private AnalyticsDriver _driver;

    private Analytics()
    {
        if (PlatformBridge.Instance.IsPluginEnabled("com.valbezo.flurry"))
        {
            _driver = new AnalyticsDriverFlurryAndroid();
        }
        
        if (_driver != null)
        {
            // Passed unchanged as the driver's restricted flag, which the Flurry driver negates
            // again. An unmet age criterion gives enabled true, so the plugin receives
            // initialize(false).
            bool enabled = !TermsCOPPA.Instance.IsAgeCriteriaMet();
            _driver.Initialize(enabled);
        }
    }
    
    // Generic
    
    /**
     * Log an event
     * @param sEventName String name of the event (cannot be null)
     * @param oDict Dictionary of parameters for the event, or null if no parameters
     */
    public void LogEvent(string sEventName, Dictionary<string,string> oDict)
    {
        if (_driver != null)
        {
            _driver.LogEvent(sEventName, oDict);
        }
    }   
}

}
