/*
 * Drives a Facebook menu that rewards the player once for liking each of three pages. It follows
 * login state through FacebookManager events, asks Facebook for the like status of the three page
 * ids, and grants GivenBonusDollar of the shop's money item for each liked page not yet rewarded.
 * Reward flags are persisted in UserSettings under the page id followed by "Given". Likes are
 * requested on login, on enable while a session is valid, and when the app resumes; results go
 * through LikesConfirmation into updateUI, which shows a mark for liked pages, hides their reward
 * amount and switches the connect button's label key.
 */
using UnityEngine;
using Valbezo;
using Valbezo.Game;

public class FacebookMenu : MonoBehaviour {
    public AbstractValbezoPopup popupConfirm	= null;
    private const string ValbezoID            = "<VALBEZO_PAGE_ID>"; // Here are the pages id to check if the player has like the official pages
    private const string AMAID              = "<AMA_PAGE_ID>";
    private const string HOGID              = "<HOG_PAGE_ID>";
	/// <summary>
	/// Coins granted per liked page; updateUI also shows this value as the reward text next to each
	/// page.
	/// </summary>
	public int GivenBonusDollar				= 500;


    /// <summary>
    /// The three liked flags start false and are written only by LikesConfirmation when the request
    /// succeeds.
    /// </summary>
    private bool _isValbezoPageLiked          = false;
    private bool _isAMAPageLiked            = false;
    private bool _isHOGPageLiked            = false;
    
	[SerializeField] private UIButton _connectButton;

    [SerializeField] private UISprite _HOGLike;
    [SerializeField] private UISprite _AMALike;
    [SerializeField] private UISprite _ValbezoLike;
	
    [SerializeField] private UILabel  _HOGLikeAmount;
    [SerializeField] private UILabel  _AMALikeAmount;
    [SerializeField] private UILabel  _ValbezoLikeAmount;
	
	[SerializeField] private UISprite _HOGLikeAmountCoins;
    [SerializeField] private UISprite _AMALikeAmountCoins;
    [SerializeField] private UISprite _ValbezoLikeAmountCoins;
	
    void Start() {
		Init();
	}

    /***********************************************************************************/
    // Initializion part
    /***********************************************************************************/

	
	public void InitializeFacebook() {        
        if(Facebook.Instance != null) {
            Facebook FB = Facebook.Instance;

            // With a session already open, the login handler runs at once so likes are requested
            // without waiting for the event. Events are only subscribed when Facebook.Instance
            // exists.
            if(FB.IsSessionValid()) {
				OnFacebookLogin();
            }
            FacebookManager.loginSucceededEvent += OnFacebookLogin;
            FacebookManager.loggedOutEvent  += OnFacebookLogout;
        }
    }

    void OnDestroy() {
        // Removing a delegate that was never added has no effect in C#, so this also holds when
        // InitializeFacebook skipped subscribing.
        FacebookManager.loginSucceededEvent -= OnFacebookLogin;
        FacebookManager.loggedOutEvent  -= OnFacebookLogout;
    }

    void OnEnable() {
        // Check likes if the user comes back
        if (Facebook.Instance.IsSessionValid()) {
            Facebook.Instance.RequestLikes(LikesConfirmation,HOGID, AMAID, ValbezoID);        
        }
    }
	
	void OnApplicationPause(bool bPause) {
        // Runs only on resume (bPause false), so a like made in the browser is picked up when the
        // player returns.
        if(!bPause) {
	        Facebook.Instance.RequestLikes(LikesConfirmation,HOGID, AMAID, ValbezoID);
		}
    }


    /***********************************************************************************/
    // Wallet transaction part
    /***********************************************************************************/

    void Init() {
		InitializeFacebook();
        updateUI();
	}
	
	// Give the player money just once per page
    void GiveBonusMoneyOnce(string page) {
        Debug.Log(page+" was liked !");
        int alreadyGiven;
		// The key is the page id plus "Given"; the returned bool says whether any value was stored
		// under it.
		bool data = UserSettings.Instance.GetStoredValue(EEnvDict.E_SAVED, page + "Given",out alreadyGiven);

        // Only a stored value of exactly 1 blocks the reward; a missing entry or any other value
        // lets it through.
        if (data && alreadyGiven == 1) // the bonus money has already been given
            return;

		// With no shop, neither the money nor the flag is written, so the reward is attempted
		// again on the next successful confirmation.
		if (Shop.Instance != null) {
            Debug.Log ("Player gains money !");		
            Shop.Instance.GetGameItem(Shop.Instance.MoneyName).Give(GivenBonusDollar);
			
			alreadyGiven = 1; // the player won't be able to pick the reward next time
			
			UserSettings.Instance.SetStoredValue(EEnvDict.E_SAVED, page + "Given", alreadyGiven);
		}
    }
    
    
    #region Button Event Handlers

    /***********************************************************************************/
    // UI Part
    /***********************************************************************************/
	
    void OnConnectClick() {
        if (Facebook.Instance != null) {
            Facebook fb = Facebook.Instance;
        
            if (fb.IsSessionValid()) {
                //Confirmation connect
                string[] confirmation = new string[] {"FacebookMenu_DisconnectConfirmTitle", "FacebookMenu_DisconnectConfirmDesc", name, "YesConfirm"};
				NotificationsManager.AskForPopup(popupConfirm, transform.parent.transform, confirmation);
			}
            else {
                // The login result comes back through loginSucceededEvent into OnFacebookLogin.
                fb.Login();
            }
        }
    }
    
	/// <summary>
	/// After logout the liked flags keep their last values; only the button label changes in
	/// updateUI.
	/// </summary>
	void YesConfirm() {
		if (Facebook.Instance != null) {		
			Facebook.Instance.Logout();
			updateUI();
		}
	}
	
	//If the player desires like official pages, we launch the url pages
	void OnHOGLikeClick() {
        // Opening the page grants nothing by itself; the reward comes from the next like check.
        Application.OpenURL("https://www.facebook.com/<HOG_PAGE_ID>");
	}
	
	void OnAMALikeClick() {
        Application.OpenURL("https://www.facebook.com/<AMA_PAGE_ID>");
	}
	
	void OnValbezoLikeClick() {
        Application.OpenURL("https://www.facebook.com/<VALBEZO_PAGE_ID>");
	}

    #endregion


    #region Facebook Event Handlers

    /***********************************************************************************/
    // Facebook event Part
    /***********************************************************************************/

    void updateUI() { // inform the player what he can get and what he get
		_HOGLikeAmount.text 	= GivenBonusDollar.ToString();
		_AMALikeAmount.text		= GivenBonusDollar.ToString();
		_ValbezoLikeAmount.text	= GivenBonusDollar.ToString();

		_HOGLike.enabled		= _isHOGPageLiked;
		_AMALike.enabled		= _isAMAPageLiked;
		_ValbezoLike.enabled		= _isValbezoPageLiked;
		
		// Reward text and coin icon are hidden for a page once it is seen as liked.
		_HOGLikeAmount.enabled  = !_isHOGPageLiked; // no field if the player has already says that he likes the page
		_HOGLikeAmountCoins.enabled = !_isHOGPageLiked;
		_AMALikeAmount.enabled  = !_isAMAPageLiked;
		_AMALikeAmountCoins.enabled = !_isAMAPageLiked;
		_ValbezoLikeAmount.enabled = !_isValbezoPageLiked;
		_ValbezoLikeAmountCoins.enabled = !_isValbezoPageLiked;
		
		if (Facebook.Instance.IsSessionValid()) {
			_connectButton.GetComponentInChildren<UILabelValbezo>().KeyLoc = "FacebookMenu_Connected";
		}
        else {
			_connectButton.GetComponentInChildren<UILabelValbezo>().KeyLoc = "FacebookMenu_Connect";
        }
    }
    
    /// <summary>
    /// On failure the flags keep their previous values, but the UI is still refreshed.
    /// </summary>
    void LikesConfirmation(bool success) {
        Facebook FB = Facebook.Instance;

        Debug.Log ("[Facebook][Menu] Likes Confirmation : "+ success.ToString());
        if (success) {
            // Get like information
			_isHOGPageLiked						= FB.IsLiked(HOGID);
			_isAMAPageLiked						= FB.IsLiked(AMAID);
            _isValbezoPageLiked                   = FB.IsLiked(ValbezoID);

            // Give wallet money
			if(_isHOGPageLiked) {
				// Each page is rewarded independently, so liking all three with the default 500
				// grants 1500 in total, once.
				GiveBonusMoneyOnce(HOGID);
			}
			
			if(_isAMAPageLiked) {
				GiveBonusMoneyOnce(AMAID);
			}
			
			if(_isValbezoPageLiked) {
				GiveBonusMoneyOnce(ValbezoID);
			}
        }

        updateUI();
    }

    /***********************************************************************************/
    // Those functions are dedicated to manage the facebook events
    /***********************************************************************************/

    void OnFacebookLogin() {
        Facebook.Instance.RequestLikes(LikesConfirmation,HOGID, AMAID, ValbezoID);
		// Refreshes right away so the button shows the connected label before the like results
		// arrive.
		updateUI();
	}
		
    void OnFacebookLogout() {
		updateUI();
        TopBannerScreenEvents.ResetFacebookName();
	}
    #endregion
}
