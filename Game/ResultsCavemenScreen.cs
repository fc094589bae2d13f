/*
 * Drives the end-of-mission results panel, which shows score, kills, time and coins one after
 * another with TextCounter animations. Each counter's EndTextCounting handler unsubscribes itself
 * and starts the next step: score, difficulty unlock checks, kills with rank, time, coins,
 * optionally doubled coins, then a rate prompt or an interstitial before the buttons are
 * re-enabled. Popups pause the chain by hooking NotificationsManager.AllPopupAreFinished, and the
 * _hasSubscribed flags record each hook so it can be removed. _countingTime is shared by every
 * counter; Skip shortens it and OnDisable restores it.
 */
using UnityEngine;
using System.Collections.Generic;
using Valbezo;
using Valbezo.Game;

public class ResultsCavemenScreen : MonoBehaviour {


	[SerializeField] private UIPanel _shop;
	[SerializeField] private UIPanel _loadingPanel;
	[SerializeField] private UIPanel _modeMenu;
	[SerializeField] private AbstractValbezoPopup	_rateThisApp;
	[SerializeField] private AbstractValbezoPopup	_buyCoinsDoubler;
	[SerializeField] private AbstractValbezoPopup _boostsPackPopup;
	[SerializeField] private UIPanel _mainMenu;
	/// <summary>
	/// Normal counter duration in seconds, which OnDisable copies into _countingTime;
	/// _timeCountFaster is the shorter duration Skip switches to.
	/// </summary>
	[SerializeField] private float _timeCount = 2.0f;
	[SerializeField] private float _timeCountFaster = 0.5f;
	/// <summary>
	/// Duration passed to every StartCounting call; it starts at 2 whatever _timeCount holds and
	/// takes the inspector value only after the first OnDisable.
	/// </summary>
	private float _countingTime = 2.0f;
	/// <summary>
	/// Inclusive upper bounds for ranks 1 to 5, expected in ascending order; InitRank reads five
	/// entries and gives rank 6 above the last.
	/// </summary>
	[SerializeField] private int[] _StepForRank = new int[5];
	
	public UIButton ShopButton;
	[SerializeField]
	private UIButton _moreCoinsButton;
	
	[SerializeField]
	private Color _moreCoinsButtonColorPremium = Color.white;

	[SerializeField]
	private AbstractValbezoPopup _levelUnlockPopup;


	/// <summary>
	/// True while StartCountingScore is hooked to AllPopupAreFinished after the card popup.
	/// </summary>
	private bool _hasSubsribed2 = false;
	/// <summary>
	/// True while BuyCoinsDoubler listens to the doubler item's OwnedCountHasChanged, so OnDisable
	/// knows to detach it.
	/// </summary>
	private bool _hasSubscribed = false;
	/// <summary>
	/// True while StartCountingDeath waits on AllPopupAreFinished after a difficulty unlock popup.
	/// </summary>
	private bool _hasSubscribedUnlock = false;

	/// <summary>
	/// Parents of the doubler labels, bound in Init; _doublerOn shows the bonus and _doublerOff the
	/// purchase offer.
	/// </summary>
	private GameObject _doublerOn;
	private GameObject _doublerOff; 

	private UILabel _scoreLabel;
	private UILabel _moneyDoubler;
	private UILabel _buyDoubler;
	private UILabel _highScoreLabel;
	private UILabel _deathLabel;
	private UILabel _goldLabel;
	private UILabel _timeLabel;
	private UILabel _rankLabel;
	private UILabel _goldTotalLabel;

	[SerializeField] private UIButton	_skipButton;

	[SerializeField]
	private SimpleFx _soundScoreIncrement;

	/// <summary>
	/// Counter currently animating; Skip speeds it up and ShowInterstitial uses it to tell which
	/// counter just ended, null between steps.
	/// </summary>
	private TextCounter _currentTextCounter;

	/// <summary>
	/// Set by BackToMenu or OnShop and handed to the menu flow in onSwitchFinishExit.
	/// </summary>
	private System.Action _callback;
	public static event System.Action GoToShopDuringTuto;
	public static event System.Action OnCardPopup;
	public static event System.Action ScreenAvailableForPlayer;
	public event System.Action OnShopButtonClicked;
	public event System.Action OnShopEnterFromResult;

	private void OnDestroy()
	{
		// Clears the shared slot so Instance returns null once this screen is destroyed.
		CavemenSingleton.ResultsCavemenScreenInstance = null;
	}
	
	private void Awake()
	{
		CavemenSingleton.ResultsCavemenScreenInstance = this;
		// In premium builds ContinueAfterInterstitial disables the more-coins button, so its
		// disabled tint is replaced here with the premium color.
		if(BuildConfigVariables.Instance != null && BuildConfigVariables.Instance.GetVariable("valbezo.application.type") == "premium" && _moreCoinsButton != null)
			_moreCoinsButton.disabledColor = _moreCoinsButtonColorPremium;
	}

	public static ResultsCavemenScreen Instance
	{
		get { return CavemenSingleton.ResultsCavemenScreenInstance; }
	}

	/// <summary>
	/// Rebinds the labels and hides the doubler widgets and all buttons while the results are
	/// counting.
	/// </summary>
	private void onSwitchMiddle()
	{
		Init();
		DisableCoinsDoubler(false);
		EnableAllButtons(false);
	}

	private void onSwitchFinished()
	{
		DisplayPackBoosterPopup ();
	}

	void OnDisable() {
		// Detach only while a purchase subscription is pending; BuyCoinsDoubler clears the flag
		// when it runs.
		if(_hasSubscribed)
			Shop.Instance.GetGameItem("CoinMultiplierItem1").OwnedCountHasChanged -= BuyCoinsDoubler;

		_scoreLabel.text = string.Empty;
		_highScoreLabel.text = string.Empty;
		_deathLabel.text = string.Empty;
		_goldLabel.text = string.Empty;
		_moneyDoubler.text = string.Empty;
		_timeLabel.text = string.Empty;
		_goldTotalLabel.text = string.Empty;
		_rankLabel.GetComponent<UILabelValbezo>().KeyLoc = string.Empty;

		// Restores normal speed after a skip, so the next results display counts at the normal
		// pace again.
		_countingTime = _timeCount;
	}

	public void GetMoreCoins() {
		CoinsPopupManager.DisplayCoinsPopup();
	}

	/// <summary>
	/// One-shot reaction to the doubler being bought during results: it detaches itself, grants
	/// LevelStoneCoins a second time and refreshes the labels. Example: with 120 level coins the
	/// doubler label reads "+120".
	/// </summary>
	void BuyCoinsDoubler(GameItem item, int count, int nb) {
		_hasSubscribed = false;
		Shop.Instance.GetGameItem("CoinMultiplierItem1").OwnedCountHasChanged -= BuyCoinsDoubler;
		Shop.Instance.GetGameItem(Shop.Instance.MoneyName).Give(CavemenSingleton.StoneCoinsTokenManager.LevelStoneCoins);
		_moneyDoubler.text = "+" + CavemenSingleton.StoneCoinsTokenManager.LevelStoneCoins.ToString();
		_goldTotalLabel.text = Shop.Instance.CurrentMoney.ToString();
		HandleDisplayCoinsDoubler();
	}

	/// <summary>
	/// Shows exactly one of the two doubler widgets, chosen by ownership of CoinMultiplierItem1.
	/// </summary>
	void HandleDisplayCoinsDoubler() {
		if(_doublerOff != null) {
			NGUITools.SetActive(_doublerOff, !Shop.Instance.GetGameItem("CoinMultiplierItem1").IsOwned);
		}
		if(_doublerOn != null) {
			NGUITools.SetActive(_doublerOn, Shop.Instance.GetGameItem("CoinMultiplierItem1").IsOwned);
		}
	}

	/// <summary>
	/// Sets both widgets to the same state; with false both stay hidden until
	/// HandleDisplayCoinsDoubler runs after the gold count.
	/// </summary>
	void DisableCoinsDoubler(bool state) {
		if(_doublerOff != null) {
			NGUITools.SetActive(_doublerOff, state);
		}
		if(_doublerOn != null) {
			NGUITools.SetActive(_doublerOn, state);
		}
	}

	void OnBuyCoinsDoubler() {
		_hasSubscribed = true;
		// Removing before adding keeps a single subscription even when the offer is opened several
		// times.
		Shop.Instance.GetGameItem("CoinMultiplierItem1").OwnedCountHasChanged -= BuyCoinsDoubler;
		Shop.Instance.GetGameItem("CoinMultiplierItem1").OwnedCountHasChanged += BuyCoinsDoubler;
		NotificationsManager.AskForPopup(_buyCoinsDoubler, new string[]{"CoinDoubler", "Cavemen_Shop_Icon_CoinsDoubler"}, true);
	}
	
	private void Init() {
		_hasSubscribed = false;
		// Labels are matched by exact GameObject name, so renaming one in the scene breaks its
		// binding.
		UILabel[] labels = GetComponentsInChildren<UILabel>();
		foreach(UILabel lb in labels) {
			if(lb.name.Equals("Label_ScoreCount")) {
				_scoreLabel = lb;
				_scoreLabel.text += " ";
			} else if(lb.name.Equals("Label_Rank")) {
				_rankLabel = lb;
				_rankLabel.text = string.Empty;
			} else if(lb.name.Equals("Label_TimeSpent")) {
				_timeLabel = lb;
				_timeLabel.text += " ";
			} else if(lb.name.Equals("Label_Money")) {
				_goldLabel = lb;
				_goldLabel.text = string.Empty;
			} else if(lb.name.Equals("Label_MoneyTotal")) {
				_goldTotalLabel = lb;
				_goldTotalLabel.text = string.Empty;
			} else if(lb.name.Equals("Label_MoneyDoubler")) {
				_moneyDoubler = lb;
				_moneyDoubler.text = string.Empty;
				// The doubler widgets are the labels' parents, so toggling them shows or hides the
				// whole group.
				_doublerOn = _moneyDoubler.transform.parent.gameObject;
			} else if(lb.name.Equals("Label_BuyDoubler")) {
				_buyDoubler = lb;
				_buyDoubler.text += " ";
				_doublerOff = _buyDoubler.transform.parent.gameObject;
			} else if(lb.name.Equals("Label_Death")) {
				_deathLabel = lb;
				_deathLabel.text = string.Empty;
			} else if(lb.name.Equals("Label_Record")) {
				_highScoreLabel = lb;
				// The record label is visible only when this mission set a high score.
				if(CavemenSingleton.ScoreManagerInstance.IsHighScore) {
					_highScoreLabel.enabled = true;
				} else {
					_highScoreLabel.enabled = false;
				}
			}
		}
	}

	/// <summary>
	/// Slides dest in from the right edge to its origin while this panel slides out to the left,
	/// both over 0.5 s with ease-out. Screen width in UI units is activeHeight times the camera
	/// aspect: with activeHeight 640 and aspect 1.5, dest starts at x 960 and this panel ends at x
	/// -960.
	/// </summary>
	private void MovePanelFromRight(UIPanel dest)
	{
		UIRoot root = (UIRoot)FindObjectOfType(typeof(UIRoot));
		int screenHeight = root.activeHeight;

		var res_src = new Vector3(0.0f, 0.0f, 0.0f);
		var res_dest = new Vector3(0.0f, 0.0f, 0.0f);

		var src = new Vector3(0.0f, 0.0f, 0.0f);
		var dest_ = new Vector3(0.0f, 0.0f, 0.0f);
		
		float aspect = Camera.allCameras[0].aspect;
		
		src.Set(screenHeight * aspect, 0.0f, 0.0f);
		dest_.Set(-screenHeight * aspect, 0.0f, 0.0f);
		
		float duration = 0.5f;
		UITweener.Method method = UITweener.Method.EaseOut;
		
		dest.transform.localPosition.Set(0.0f, -screenHeight, 0.0f);
		
		UITweener anim = dest.gameObject.AddComponent<TweenPosition>();
		anim.duration = duration;
		((TweenPosition)anim).from = src;
		((TweenPosition)anim).to = res_dest;
		// When dest's tween ends, NGUI sends FinishTransition to this object, which raises
		// OnShopEnterFromResult.
		anim.eventReceiver = gameObject;
		anim.callWhenFinished = "FinishTransition";
		anim.Play(true);
		anim.method = method;
		UITweener anim2 = this.GetComponent<UIPanel>().gameObject.AddComponent<TweenPosition>();
		anim2.duration = duration;
		((TweenPosition)anim2).from = res_src;
		((TweenPosition)anim2).to = dest_;
		anim2.Play(true);
		anim2.method = method;
	}

	private void DisplayPackBoosterPopup()
	{
		List<LootItem> usedCard = CavemenSingleton.DeckManager.CardUsed;
		// Strips single-use cards played this mission before deciding whether a loot popup is
		// needed.
		CavemenSingleton.PlayerCardManager.RemoveUniqueUseCardsInList(usedCard);
		//If we have cards
		if(CavemenSingleton.DeckManager.LootedItemsCount > 0)
		{
			if(OnCardPopup != null)
				OnCardPopup();

			NotificationsManager.AskForPopup(_boostsPackPopup, transform.parent, new object[] { "Menu_Gained_Card_Title_InGame", "LoottablePopup" });
			_hasSubsribed2 = true;
			
			// Score counting waits for every popup to close; the flag lets StartCountingScore
			// unsubscribe.
			NotificationsManager.AllPopupAreFinished += StartCountingScore;
		}
		else
		{
			StartCountingScore();
		}
	}

	private void Skip()
	{
		// Later steps also read _countingTime, so the rest of the sequence runs fast too, not only
		// the current counter.
		_countingTime = _timeCountFaster;

		if(_currentTextCounter != null)
		{
			_currentTextCounter.ChangeTime(_countingTime);
		}
	}

	private void StartCountingScore()
	{
		if(_hasSubsribed2)
		{
			_hasSubsribed2 = false;
			NotificationsManager.AllPopupAreFinished -= StartCountingScore;
		}

		// Skip is clickable only while counting; ContinueAfterInterstitial disables it again.
		_skipButton.collider.enabled = true;

		var tc = _scoreLabel.GetComponent<TextCounter>();
		// Each step's end handler starts the next one; UnlockMap removes this subscription.
		tc.EndTextCounting += UnlockMap;

		int iCycle = int.MaxValue;

		_currentTextCounter = tc;
		tc.StartCounting(0, CavemenSingleton.ScoreManagerInstance.NbPoints, _countingTime, iCycle);

		if(_soundScoreIncrement != null)
			_soundScoreIncrement.StartFx();
	}

	/// <summary>
	/// Picks a rank localization key from the score using inclusive bounds: with steps {100, 200,
	/// 400, 800, 1600}, a score of 200 gives Rank_2, 201 gives Rank_3 and anything above 1600 gives
	/// Rank_6.
	/// </summary>
	private void InitRank()
	{
		int score = CavemenSingleton.ScoreManagerInstance.NbPoints;
		
		if(score <= _StepForRank[0])
			_rankLabel.GetComponent<UILabelValbezo>().KeyLoc = "ScoreMenu_Rank_1";
		else if(score > _StepForRank[0] && score <= _StepForRank[1])
			_rankLabel.GetComponent<UILabelValbezo>().KeyLoc = "ScoreMenu_Rank_2";
		else if(score > _StepForRank[1] && score <= _StepForRank[2])
			_rankLabel.GetComponent<UILabelValbezo>().KeyLoc = "ScoreMenu_Rank_3";
		else if(score > _StepForRank[2] && score <= _StepForRank[3])
			_rankLabel.GetComponent<UILabelValbezo>().KeyLoc = "ScoreMenu_Rank_4";
		else if(score > _StepForRank[3] && score <= _StepForRank[4])
			_rankLabel.GetComponent<UILabelValbezo>().KeyLoc = "ScoreMenu_Rank_5";
		else if(score > _StepForRank[4])
			_rankLabel.GetComponent<UILabelValbezo>().KeyLoc = "ScoreMenu_Rank_6";
	}

	/// <summary>
	/// After the score count, it unlocks the next difficulty when the score reaches its threshold
	/// on the level below, storing both the unlocked flag and the level to preselect.
	/// </summary>
	private void UnlockMap()
	{
		_currentTextCounter = null;

		var tc = _scoreLabel.GetComponent<TextCounter>();
		tc.EndTextCounting -= UnlockMap;

		int score = CavemenSingleton.ScoreManagerInstance.NbPoints;
		int stepMedium = CavemenSingleton.LevelManager.ScoreToUnlockMedium;
		int stepHard = CavemenSingleton.LevelManager.ScoreToUnlockHard;
		bool alreadyUnlock = false;

		// The key is the enum name followed by "Unlock"; because CurrentDifficulty holds one
		// value, at most one of the two unlock blocks runs.
		UserSettings.Instance.GetStoredValue(EEnvDict.Player, WaveManager.EDifficulty.E_DIFFICULTY_NORMAL + "Unlock", out alreadyUnlock);
		if(!alreadyUnlock && CavemenSingleton.WaveManagerInstance.CurrentDifficulty == WaveManager.EDifficulty.E_DIFFICULTY_EASY && score >= stepMedium)
		{
			_hasSubscribedUnlock = true;
			UserSettings.Instance.SetStoredValue(EEnvDict.Player, "LevelToSelect", "Medium");
			UserSettings.Instance.SetStoredValue(EEnvDict.Player, WaveManager.EDifficulty.E_DIFFICULTY_NORMAL + "Unlock", true);
			NotificationsManager.AskForPopup(_levelUnlockPopup, transform, new string[]{"Medium"});
		}

		alreadyUnlock = false;
		UserSettings.Instance.GetStoredValue(EEnvDict.Player, WaveManager.EDifficulty.E_DIFFICULTY_HARD + "Unlock" , out alreadyUnlock);
		if(!alreadyUnlock && CavemenSingleton.WaveManagerInstance.CurrentDifficulty == WaveManager.EDifficulty.E_DIFFICULTY_NORMAL && score >= stepHard)
		{
			_hasSubscribedUnlock = true;
			UserSettings.Instance.SetStoredValue(EEnvDict.Player, "LevelToSelect", "Hard");
			UserSettings.Instance.SetStoredValue(EEnvDict.Player, WaveManager.EDifficulty.E_DIFFICULTY_HARD + "Unlock" , true);
			NotificationsManager.AskForPopup(_levelUnlockPopup, transform, new string[]{"Hard"});
		}

		// If an unlock popup was queued, the kill count waits for it to close.
		if(_hasSubscribedUnlock)
			NotificationsManager.AllPopupAreFinished += StartCountingDeath;
		else
			StartCountingDeath();
	}

	private void StartCountingDeath()
	{
		_currentTextCounter = null;

		if(_hasSubscribedUnlock)
		{
			_hasSubscribedUnlock = false;
			NotificationsManager.AllPopupAreFinished -= StartCountingDeath;
		}

		// The rank is set as the kill count begins.
		InitRank();

		var tc = _deathLabel.GetComponent<TextCounter>();
		tc.EndTextCounting += StartCountingTimeSpent;

		int iCycle = int.MaxValue;

		_currentTextCounter = tc;
		tc.StartCounting(0, CavemenSingleton.ScoreManagerInstance.NbKilledThisMission, _countingTime, iCycle);

		// Stops the sound started with the score count.
		if(_soundScoreIncrement != null && _soundScoreIncrement.Playing)
			_soundScoreIncrement.StopFx();
	}

	private void StartCountingTimeSpent()
	{
		_currentTextCounter = null;

		var tc = _deathLabel.GetComponent<TextCounter>();
		tc.EndTextCounting -= StartCountingTimeSpent;

		var tc2 = _timeLabel.GetComponent<TextCounter>();
		tc2.EndTextCounting += StartCountingGold;

		int iCycle = int.MaxValue;

		_currentTextCounter = tc2;
		// MissionTime is truncated to whole seconds and shown through the time formatter.
		tc2.StartCounting(0, (int)CavemenSingleton.ScoreManagerInstance.MissionTime, _countingTime, iCycle, new TextCounter.TimeFormatter());
	}

	private void StartCountingGold()
	{
		_currentTextCounter = null;

		var tc2 = _timeLabel.GetComponent<TextCounter>();
		tc2.EndTextCounting -= StartCountingGold;
		
		// Ownership decides whether the doubled-coins step runs before the interstitial.
		bool isDoubler = Shop.Instance.GetGameItem("CoinMultiplierItem1").IsOwned;
		var tc3 = _goldLabel.GetComponent<TextCounter>();
		var tcTotal = _goldTotalLabel.GetComponent<TextCounter>();

		if(isDoubler)
		{
			tc3.EndTextCounting += StartCountingDoublerGold;
		}
		else
		{
			tc3.EndTextCounting += ShowInterstitial;
		}

		int iCycle = int.MaxValue;

		_currentTextCounter = tc3;
		tc3.StartCounting(0, CavemenSingleton.StoneCoinsTokenManager.LevelStoneCoins, _countingTime, iCycle);
		// The total counts from the money before this mission's coins up to the current money: 500
		// current and 120 earned runs 380 to 500. Only tc3 is tracked, so Skip leaves this
		// counter's duration alone.
		tcTotal.StartCounting(Shop.Instance.CurrentMoney - CavemenSingleton.StoneCoinsTokenManager.LevelStoneCoins, Shop.Instance.CurrentMoney, _countingTime, iCycle);
	}

	private void StartCountingDoublerGold()
	{
		HandleDisplayCoinsDoubler();
		
		_currentTextCounter = null;
		
		var tc3 = _goldLabel.GetComponent<TextCounter>();
		tc3.EndTextCounting -= StartCountingDoublerGold;
		
		var tc4 = _moneyDoubler.GetComponent<TextCounter>();
		var tcTotal = _goldTotalLabel.GetComponent<TextCounter>();
		tc4.EndTextCounting += ShowInterstitial;
		
		int iCycle = int.MaxValue;
		
		_currentTextCounter = tc4;
		var formatter = new TextCounter.PrefixSuffixFormatter("+ ", string.Empty);
		tc4.StartCounting(0, CavemenSingleton.StoneCoinsTokenManager.LevelStoneCoins, _countingTime, iCycle, formatter);
		// Runs the total over the same range again, alongside the "+ " doubler count.
		tcTotal.StartCounting(Shop.Instance.CurrentMoney - CavemenSingleton.StoneCoinsTokenManager.LevelStoneCoins, Shop.Instance.CurrentMoney, _countingTime, iCycle);
	}

	private void ShowInterstitial()
	{
		HandleDisplayCoinsDoubler();

		// _currentTextCounter still holds the counter that just ended, which tells which
		// subscription to drop.
		if(_currentTextCounter == _moneyDoubler.GetComponent<TextCounter>())
			_moneyDoubler.GetComponent<TextCounter>().EndTextCounting -= ShowInterstitial;
		else
			_goldLabel.GetComponent<TextCounter>().EndTextCounting -= ShowInterstitial;

		_currentTextCounter = null;

		// A rate prompt takes the place of the interstitial for this mission; otherwise the
		// buttons return only in the interstitial's callback.
		if(!TryToShowRateThisApp())
		{
			InterstitialManager.Instance.ShowInterstitial((res) => {
				ContinueAfterInterstitial();
			});
		}
		else
		{
			ContinueAfterInterstitial();
		}
	}

	/// <summary>
	/// Resumes the in-game scene, turns off Skip, re-enables the buttons and raises
	/// ScreenAvailableForPlayer.
	/// </summary>
	private void ContinueAfterInterstitial()
	{
		InGameScene.Resume();
		_skipButton.collider.enabled = false;
		EnableAllButtons(true);
		if(BuildConfigVariables.Instance != null && BuildConfigVariables.Instance.GetVariable("valbezo.application.type") == "premium" && _moreCoinsButton != null)
			_moreCoinsButton.isEnabled = false;
		
		if(ScreenAvailableForPlayer != null)
			ScreenAvailableForPlayer();
	}

	private bool TryToShowRateThisApp()
	{
		bool tutorial;

		UserSettings.Instance.GetStoredValue(EEnvDict.Player, "TutorialEnded", out tutorial);

		// Short-circuit evaluation shows and marks only the first eligible prompt, so thresholds
		// 1, 800 and 1500 allow up to three prompts across missions.
		return HasShownOneRateThisApp("FirstRateThisApp", 1) ||
				HasShownOneRateThisApp("SecondRateThisApp", 800) ||
				HasShownOneRateThisApp("ThirdRateThisApp", 1500);
	}

	private bool HasShownOneRateThisApp(string name, int nb)
	{
		bool hasBeenShown = false;
		bool hasBeenAccepted = false;
		
		bool tutorial;
		UserSettings.Instance.GetStoredValue(EEnvDict.Player, "TutorialEnded", out tutorial);
		
		// Shows the prompt only when rating is enabled, both GetStoredValue calls return false,
		// the tutorial has ended and the score is strictly above nb; a score of 800 fails the 800
		// check.
		if(RateThisApp.Instance.IsEnable()
		   && !UserSettings.Instance.GetStoredValue(EEnvDict.E_ENVIRONMENT_SETTINGS, name, out hasBeenShown) 
		   && !UserSettings.Instance.GetStoredValue(EEnvDict.E_ENVIRONMENT_SETTINGS, "AcceptedRateThisApp", out hasBeenAccepted)
		   && tutorial 
		   && CavemenSingleton.ScoreManagerInstance.NbPoints > nb)
		{
			// Stored before showing so this prompt is not offered again.
			UserSettings.Instance.SetStoredValue(EEnvDict.E_ENVIRONMENT_SETTINGS, name, true);
			NotificationsManager.AskForPopup(_rateThisApp);
			return true;
		}
		return false;
	}

	public void EnableAllButtons(bool enable)
	{
		EnableAllButtonsExceptParam(enable, string.Empty);
	}

	/// <summary>
	/// Toggles the colliders and tints every child sprite of each button except buttonOn and Skip;
	/// Button_BackHidden gets the opposite state, so it is clickable only while the others are
	/// disabled.
	/// </summary>
	public void EnableAllButtonsExceptParam(bool enable, string buttonOn)
	{
		var buttons = GetComponentsInChildren<UIButton>();
		foreach(var b in buttons)
		{
			if(b.name != buttonOn && b.name != "Skip")
			{
				b.collider.enabled = enable;

				var uiWidget = b.GetComponentsInChildren<UISprite>();
				foreach(var w in uiWidget)
				{
					if(!enable)
						w.color = b.disabledColor;
					else
						w.color = b.defaultColor;
				}
			}

			// This check comes after the main branch, so it overrides the collider state set
			// there.
			if(b.name == "Button_BackHidden")
				b.collider.enabled = !enable;
		}
	}

	private string WriteTimeInSecond(float time)
	{
		// Formats seconds as minutes'seconds: 125.7 gives "2'05".
		return string.Format("{0:0}'{1:00}", Mathf.Floor(time / 60), Mathf.Floor(time) % 60);
	}
	
	/*
	 * BUTTONS
	 */
	/// <summary>
	/// Play Again
	/// </summary>
	public void PlayAgain()
	{
		// Hides the results panel and shows loading before restarting the mission.
		NavigationManager.SetActiveState(GetComponent<UIPanel>().transform, false);
		DisplayLoading(true);
		CavemenSingleton.InGameFlow.RestartInGame ();
	}

	private void onSwitchFinishExit()
	{
		DisplayLoading(true);
		// Passes on the callback stored last by BackToMenu or OnShop.
		CavemenSingleton.MenuFlow.GoBackToMenu(_callback);
	}

	private void DisplayLoading(bool state)
	{
		NavigationManager.SetActiveState(_loadingPanel.transform, state);
	}
	
	public void BackToMenu()
	{
		NavigationManager.LaunchSwitchStatic(GetComponent<UIPanel>(), null, ETransitionType.None);
		// Stored for onSwitchFinishExit, which passes it to GoBackToMenu.
		_callback = () => { BackToMenuTransition(); };
	}
	
	public void BackToMenuTransition()
	{
		DisplayLoading(false);
		NavigationManager.LaunchSwitchStatic( null, _mainMenu, ETransitionType.None);
	}
	
	public void OnShop()
	{	
		if(OnShopButtonClicked != null)
			OnShopButtonClicked();

		NavigationManager.LaunchSwitchStatic(GetComponent<UIPanel>(), null, ETransitionType.None);
		_callback = () => { OnShopTransition(); };
	}

	/// <summary>
	/// Hides loading, then slides the shop in from the right and activates it; FinishTransition
	/// fires when the slide ends.
	/// </summary>
	public void OnShopTransition()
	{
		DisplayLoading(false);		
		

		
		MovePanelFromRight(_shop);
		NavigationManager.SetActiveState(_shop.transform , true);
	}	

	public void FinishTransition()
	{
		if(OnShopEnterFromResult != null)
			OnShopEnterFromResult();
	}
}
