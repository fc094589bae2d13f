/*
 * Routes shop and coin notifications to the screen: static handlers subscribed to
 * SerializedPriceEntry events show either the coins popup or a localized floating text, both
 * anchored under the AnchorCenter found below the main UI camera. One scene instance, registered
 * in Awake and cleared in OnDestroy, supplies the prefab, popup and localization keys that the
 * static methods read through _instance. The event subscriptions last exactly as long as that
 * instance.
 */
using UnityEngine;
using Valbezo;

public class CoinsPopupManager : MonoBehaviour {
    [SerializeField] AbstractValbezoPopup		_coinsPopup;
    [SerializeField] SkippableFloatingText	_floatingTextPrefab;
	
	[SerializeField] string _shopSuccessKeyLoc = "Menu_InAppPopup_Success";
	[SerializeField] string _shopCancelKeyLoc = "Menu_InAppPopup_Cancel";
	[SerializeField] string _shopBusyKeyLoc = "Menu_InAppPopup_ErrorBusy";
	[SerializeField] string _shopNoShopKeyLoc = "Menu_InAppPopup_ErrorNoShop";
	[SerializeField] string _shopErrorKeyLoc = "Menu_InAppPopup_ErrorUnknown";
    [SerializeField] string _HasWatchVideoKeyLoc = "Menu_FreeCoinsPopup_Success";
	
	/// <summary>
	/// Holds the most recently awakened instance; OnDestroy of any instance sets it back to null.
	/// </summary>
	static CoinsPopupManager _instance = null;
	
	void Awake () {
		_instance = this;

        // Subscribing here and removing the same four delegates in OnDestroy keeps the static
        // events from calling into a destroyed component.
        SerializedPriceEntry.needCoinsPopup             += DisplayCoinsPopup;
        SerializedPriceEntry.needNoShopPopup            += DisplayShopNoShopPopup;
        SerializedPriceEntry.needShopBusyPopup          += DisplayShopBusyPopup;
        SerializedPriceEntry.needShopResultPopup        += DisplayShopResultPopup;
	}
	
	void OnDestroy () {
		_instance = null;

        SerializedPriceEntry.needCoinsPopup             -= DisplayCoinsPopup;
        SerializedPriceEntry.needNoShopPopup            -= DisplayShopNoShopPopup;
        SerializedPriceEntry.needShopBusyPopup          -= DisplayShopBusyPopup;
        SerializedPriceEntry.needShopResultPopup        -= DisplayShopResultPopup;
	}
	
	static void DisplayFloatingText(string keyLoc) {
		if (_instance != null) {
			if (_instance._floatingTextPrefab != null) {
		        // The localized string is passed as the only element of the argument array, and
		        // the anchor transform is looked up again on every call.
		        NotificationsManager.AskForFloatingText(_instance._floatingTextPrefab, UICamera.mainCamera.GetComponentInChildren<AnchorCenter>().transform, new object[] { ValbezoLocManager.GetLocalisation(keyLoc) });
			} else {
				Debug.LogError("[CoinsPopupManager] Cannot display null floating text.");
			}
		} else {
			Debug.LogError("[CoinsPopupManager] Cannot display floating text since the manager is not yet instantiated.");
		}
	}
	
	static void DisplayPopup(AbstractValbezoPopup popup) {
		if (popup != null) {
            NotificationsManager.AskForPopup(popup, UICamera.mainCamera.GetComponentInChildren<AnchorCenter>().transform);
		} else {
			Debug.LogError("[CoinsPopupManager] Cannot display null popup.");
		}
	}
	
	/// <summary>
	/// Parameterless form matching the needCoinsPopup event; it forwards zeros, and the two-int
	/// overload ignores both arguments, so every call shows the same configured popup.
	/// </summary>
	public static void DisplayCoinsPopup() {
        DisplayCoinsPopup(0, 0);
    }
    public static void DisplayCoinsPopup(int itemPrice, int differenceWithCurrentMoney) {
		if (_instance != null) {
			DisplayPopup(_instance._coinsPopup);
		} else {
			Debug.LogError("[CoinsPopupManager] Cannot display popup since the manager is not yet instantiated.");
		}
    }
	
	public static void DisplayShopBusyPopup() {
		DisplayFloatingText(_instance._shopBusyKeyLoc);
	}
	
	public static void DisplayShopNoShopPopup() {
		DisplayFloatingText(_instance._shopNoShopKeyLoc);
	}
	
	public static void DisplayShopResultPopup(PrivateShopInternalFacade.EPurchaseResult ePurchaseResult)  {
		// FAILED and ALREADY_BOUGHT share the generic error key; any other enum value falls
		// through the switch and shows nothing.
		switch (ePurchaseResult) {
		case PrivateShopInternalFacade.EPurchaseResult.SUCCESS:
			DisplayFloatingText(_instance._shopSuccessKeyLoc);
			break;
		case PrivateShopInternalFacade.EPurchaseResult.CANCEL:
			DisplayFloatingText(_instance._shopCancelKeyLoc);
			break;
		case PrivateShopInternalFacade.EPurchaseResult.FAILED:
		case PrivateShopInternalFacade.EPurchaseResult.ALREADY_BOUGHT:
			DisplayFloatingText(_instance._shopErrorKeyLoc);
			break;
		}
	}

    /*!
     * @brief  Display a floating text for the user has winned amount by having watch a Free video.
     */
    public static void DisplayHasWatchVideo(int amount) {
        if (_instance != null) {
            if (_instance._floatingTextPrefab != null) {
                // An empty key is logged and the method returns before any localization lookup or
                // floating text request.
                if (_instance._HasWatchVideoKeyLoc == string.Empty) {
                    Debug.LogError("[CoinsPopupManager] _HasWatchVideoKeyLoc undefined ! ");
                    return;
                }

                
                string text = ValbezoLocManager.GetLocalisation(_instance._HasWatchVideoKeyLoc);

                // The @Number@ placeholder in the localized template is replaced by the amount, so
                // with amount 50 a template "@Number@ coins" becomes "50 coins".
                text = text.Replace("@Number@", amount.ToString());

                NotificationsManager.AskForFloatingText(_instance._floatingTextPrefab, UICamera.mainCamera.GetComponentInChildren<AnchorCenter>().transform, new object[] { text });
            }
            else {
                Debug.LogError("[CoinsPopupManager] Cannot display null floating text.");
            }
        }
        else {
            Debug.LogError("[CoinsPopupManager] Cannot display floating text since the manager is not yet instantiated.");
        }
    }
}
