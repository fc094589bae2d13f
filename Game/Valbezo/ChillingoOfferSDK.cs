/*
 * Singleton front for offer bubbles that forwards initialize, show and hide calls to a driver. The
 * constructor sets the driver to null and nothing in this class assigns it, so every call does
 * nothing.
 */
using UnityEngine;

namespace Valbezo {
public class ChillingoOfferSDK : IAdsBubbleProvider
{
    private ChillingoOfferSDKDriver _driver;
    private static ChillingoOfferSDK _instance = null;
    public static ChillingoOfferSDK Instance {
        get {
            if (_instance == null)
            {
                _instance = new ChillingoOfferSDK();
            }
            return _instance;
        }
    }

    public ChillingoOfferSDK()
    {
        _driver = null;
    }
    
    public void Initialize()
    {
        if (_driver != null)
        {
            _driver.Initialize();
        }
    }
    
    public void ShowBubbles()
    {
        if (_driver != null)
        {
            _driver.ShowBubbles();
        }
    }
    
    public void HideBubbles()
    {
        if (_driver != null)
        {
            _driver.HideBubbles();
        }
    }
}

}
