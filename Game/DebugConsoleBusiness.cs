/*
 * Routes debug console commands to ad, offer, analytics, rating and notification services. Each
 * public method takes its command arguments as a params object array and reads the first one as a
 * subcommand string. It then calls the matching service and logs the call or the result that the
 * service's callback reports. Most services are reached through shared Instance or instance
 * singletons. The four Android plugin wrappers are instead built on first use and cached in static
 * fields, so every component of this class shares them for the rest of the run. Interstitial tests
 * install the ads back-button handler on the navigation manager before showing and clear it inside
 * the completion callback.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Valbezo;
using Prime31;

/// <summary>
///  DebugConsoleBusiness is a script to test a LOT of Valbezo broadcast receivers and APIs
/// </summary>
public class DebugConsoleBusiness : MonoBehaviour {
#region Parameters onlu for test	
	//brandBoostAndroid
	static BrandBoostAndroid _bb;
	/// <summary>
	/// Holds the last item string that the BrandBoost offer callback delivered; it starts as the
	/// empty string, so reading it before the first callback never gives null.
	/// </summary>
	static string _bbItem = string.Empty;
	//mopubandroid
	static MoPubAndroid _mopub;
	/// <summary>
	/// Static like the other wrappers, so the single instance created on first use is shared by
	/// every component of this class rather than rebuilt per object.
	/// </summary>
	static MillenialMediaAndroid _milleniaMedia;
	//flurryadscirclesandroidplugin
	static FlurryAppCircleAndroid _flurryAds;
#endregion	
///////////////////////////////////////////////////////////////////////////////////////////////////	
#region Delegate
	private Action<int, string> completionActionTest;
#endregion
	
	
	/////////////////////////////////////////////////////////////////////////////////////////////////	
	//payment
	public void DoPayment(params object[] args)
	{
	}
	
	/// <summary>
	/// Chartboost
	/// </summary>
	public void Chartboost(params object[] args)
	{
		// Every command treats args[0] as the subcommand and compares it exactly and
		// case-sensitively; an unmatched subcommand falls through and does nothing, and an empty
		// args array throws IndexOutOfRangeException here.
		string subcommand = args[ 0 ].ToString();
		if (subcommand == "Init") {
			ValbezoDebug.Log("[DebugConsole] Chartboost.Initialize");
			Valbezo.Chartboost.Instance.Initialize();
		}
		else if (subcommand == "Cache") {
			// The empty string is passed as the location argument, and the callback only logs
			// whether caching reported success.
			Valbezo.Chartboost.Instance.CacheInterstitial(string.Empty, delegate(bool b) { ValbezoDebug.Log("[DebugConsole] Chartboost.CacheInterstitial returned: " + b); });
		}
		else if (subcommand == "Show") {
			ValbezoDebug.Log("[DebugConsole] Chartboost.ShowInterstitial");
			// set Back button handler
			NavigationManager.Instance.BackNavigationAndroidHandler = Valbezo.Ads.Instance.BackNavigationAndroidHandler;
			// The back handler installed just above stays on the navigation manager from this call
			// until the completion callback runs, which sets it back to null, so the back button
			// is routed to the ads handler only for that span.
			Valbezo.Chartboost.Instance.ShowInterstitial(string.Empty, delegate(bool b) { ValbezoDebug.Log("[DebugConsole] Chartboost.ShowInterstitial returned: " + b);
				//set Back Button handler to null here
				NavigationManager.Instance.BackNavigationAndroidHandler = null;});
		}
	}

	/// <summary>
	/// ChillingoOfferSDK
	/// </summary>
	public void Chillingo(params object[] args)
	{
		string subcommand = args[ 0 ].ToString();
		if (subcommand == "Init") {
			ValbezoDebug.Log("[DebugConsole] Chillingo.Initialize");
			Valbezo.ChillingoOfferSDK.Instance.Initialize();
		}
		else if (subcommand == "Hide") {
			ValbezoDebug.Log("[DebugConsole] Chillingo.HideBubbles");
			Valbezo.ChillingoOfferSDK.Instance.HideBubbles();
		}
		else if (subcommand == "Show") {
			ValbezoDebug.Log("[DebugConsole] Chillingo.ShowBubbles");
			Valbezo.ChillingoOfferSDK.Instance.ShowBubbles();
		}
	}

	/// <summary>
	/// GetMoreGames
	/// </summary>
	public void GetMoreGames(params object[] args) 
	{
		// The args are ignored; DisplayGMG's bool return value is only logged.
		bool result = Valbezo.GetMoreGames.instance.DisplayGMG();
		ValbezoDebug.Log("GetMoreGames.displayGMG returned: " + result);
	}

	/// <summary>
	/// Flurry
	/// </summary>
	public void Flurry(params object[] args) 
	{
		string subcommand = args[ 0 ].ToString();
		// The dictionary is created before the branch, so every other subcommand logs
		// fakeEventEmpty with an empty parameter map rather than a null one.
		Dictionary<string, string> fakeParams = new Dictionary<string, string> ();
		
		// Any subcommand other than this exact string, including unknown ones, takes the else
		// branch and still logs an event.
		if (subcommand == "LogFakeEventParams") {
			fakeParams.Add ("fakeparam1", "42");
			fakeParams.Add ("fakeparam2", "hello");
			Analytics.instance.LogEvent ("fakeEvent", fakeParams);
		} else {
			Analytics.instance.LogEvent ("fakeEventEmpty", fakeParams);
		}
	}
	/////////////////////////////////////////////////////////////////////////////////////////////////
	/// <summary>
	/// BrandBoostAndroid
	/// </summary>
	public void BrandBoost(params object[] args) 
	{	
		// breaks the test if not enabled in platform settings
		if(!PlatformBridge.Instance.IsPluginEnabled("com.valbezo.brandboost")){
			// Returning before the lazy construction below means no wrapper is created while the
			// plugin is disabled, and the command silently does nothing.
			return;
		} 
		
		// Built on the first enabled call and then reused through the static field on every later
		// call.
		if(_bb == null){
			_bb = new BrandBoostAndroid();
		}
			
		string subcommand = args[ 0 ].ToString();
		//for testing
		if (subcommand == "ShowAndCheckOffer") {
			// The callback stores the delivered item in _bbItem as well as logging it, so the
			// value is kept after this call returns.
			_bb.ShowAndCheckOffer(delegate(string item) {
				ValbezoDebug.Log("BrandBoost.CheckCoins: item is '" + item + "'");
				_bbItem = item;
			});
		}
		else if (subcommand == "IsOfferAvailable") {
			ValbezoDebug.Log("BrandBoost.IsOfferAvailable: " + _bb.IsOfferAvailable());
		}
	}

	/// <summary>
	/// MoPubAndroidPlugin
	/// </summary>
	public void MoPubAds(params object[] args)
	{
		// breaks the test if not enabled in platform settings
		if(!PlatformBridge.Instance.IsPluginEnabled("com.valbezo.mopub")){
			return;
		} 
			
		if(_mopub == null){
			_mopub = new MoPubAndroid();
		}
			
		// Only reached once the plugin check has passed and _mopub exists, so every branch below
		// can use the wrapper without a null check.
		string subcommand = args[ 0 ].ToString();
		if(subcommand == "ShowInterstitial") {
			_mopub.ShowInterstitial(string.Empty, delegate(bool b) { ValbezoDebug.Log("[DebugConsole] Valbezo.MoPubAndroid.Instance.ShowInterstitial returned: " + b); });
		}
		else if (subcommand == "CacheInterstitial") {
			_mopub.CacheInterstitial(string.Empty, delegate(bool b)  { ValbezoDebug.Log("[DebugConsole] Valbezo.MoPubAndroid.Instance.CacheInterstitial returned: " + b); });
		}
		else if (subcommand == "ShowBanner") {
			ValbezoDebug.Log("[DebugConsole] MoPubAds.ShowBanner");
			// Shows the banner with the same empty location string that the interstitial calls
			// pass.
			_mopub.ShowBanner(string.Empty);
		}
		else if (subcommand == "HideBanner") {
			ValbezoDebug.Log("[DebugConsole] MoPubAds.HideBanner");
			_mopub.HideBanner();
		}
		else if (subcommand == "GetBannerAdsHeightInPixels") {
			// The two height queries return synchronously; one gives an int pixel count and the
			// other a float ratio, and each is only logged.
			int returnInt = _mopub.GetBannerAdsHeightInPixels();
			ValbezoDebug.Log("[DebugConsole] MoPubAds.GetBannerAdsHeightInPixels: " + returnInt);
		}
		else if (subcommand == "GetBannerAdsHeightInRatio") {
			float returnFloat = _mopub.GetBannerAdsHeightInRatio();
			ValbezoDebug.Log("[DebugConsole] MoPubAds.GetBannerAdsHeightInRatio: " + returnFloat);
		}
	}

	public void MillenialMediaAds(params object[] args)
	{	
		// Unlike BrandBoost and MoPub, this wrapper has no plugin-enabled check, so it is
		// constructed whenever this command first runs.
		if(_milleniaMedia == null){
			_milleniaMedia = new MillenialMediaAndroid();
		}
			
		string subcommand = args[ 0 ].ToString();
		if(subcommand == "ShowInterstitial") {
			_milleniaMedia.ShowInterstitial(string.Empty, delegate(bool b) { ValbezoDebug.Log("[DebugConsole] _milleniaMedia.ShowInterstitial returned: " + b); });
		}
		else if (subcommand == "CacheInterstitial") {
			_milleniaMedia.CacheInterstitial(string.Empty, delegate(bool b)  { ValbezoDebug.Log("[DebugConsole] _milleniaMedia.CacheInterstitial returned: " + b); });
		}
		else if (subcommand == "IsInterstitialCached") {
			// Queried with the same empty location string that CacheInterstitial uses above.
			bool returnBool = _milleniaMedia.IsInterstitialCached(string.Empty);
			ValbezoDebug.Log("[DebugConsole] MillenialMediaAds.IsInterstitialCached returned: " + returnBool);
		}
	}

	public void FlurryAds(params object[] args) 
	{
		if(_flurryAds == null){
			_flurryAds = new FlurryAppCircleAndroid();
		}
			
		string subcommand = args[ 0 ].ToString();
		// Two separate if statements rather than an else chain; because a subcommand can equal
		// only one string, at most one of them runs.
		if(subcommand == "ShowOffer") {
			ValbezoDebug.Log("[DebugConsole] FlurryAds.ShowOffer");
			_flurryAds.ShowOffer(null);
		}
		if(subcommand == "CheckOfferwallCoins") {
			ValbezoDebug.Log("[DebugConsole] FlurryAds.CheckOfferwallCoins");
			_flurryAds.CheckOfferwallCoins(null);
		}
	}
	private void OnCoinsGetByOfferWall(int n,string str)
	{
		ValbezoDebug.Log("[DebugConsole] [FlurryAds] OnCoinsGetByOfferWall" + n + " " + str);
	}

	//pocket change
	public void PocketChange(params object[] args) 
	{
		string subcommand = args[ 0 ].ToString();
		// PocketChange is reached through its own instance singleton, so no local state is kept;
		// each subcommand maps to one call with no arguments.
		if(subcommand == "Init") {
			ValbezoDebug.Log("[DebugConsole] PocketChange.Initialize");
			Valbezo.PocketChange.instance.Initialize();
		}
		else if(subcommand == "OpenShop") {
			ValbezoDebug.Log("[DebugConsole] PocketChange.OpenShop");
			Valbezo.PocketChange.instance.OpenShop();
		}
		else if(subcommand == "HasReward") {
			// HasReward returns synchronously and its bool is logged; it does not display or grant
			// anything by itself.
			bool result = Valbezo.PocketChange.instance.HasReward();
			ValbezoDebug.Log("[DebugConsole] PocketChange.HasReward: " + result);
		}
		else if(subcommand == "DisplayReward") {
			ValbezoDebug.Log("[DebugConsole] PocketChange.DisplayReward");
			Valbezo.PocketChange.instance.DisplayReward();
		}
		else if(subcommand == "RewardTokens") {
			ValbezoDebug.Log("[DebugConsole] PocketChange.RewardTokens");
			Valbezo.PocketChange.instance.RewardTokens();
		}
	}

	/// <summary>
	/// Advertisement
	/// </summary>
		
	// Valbezo.Ads.Instance.ShowBanner() should be called with a location dependent on the implementation of banners.
	public void AdsBanners(params object[] args) 
	{
		string subcommand = args[ 0 ].ToString();
		if(subcommand == "Show") {
			ValbezoDebug.Log("[DebugConsole] Valbezo.Ads.ShowBanner.");
			// The banner is always requested for the fixed location name Menu.
			Valbezo.Ads.Instance.ShowBanner("Menu");
		}
		else if(subcommand == "Hide") {
			ValbezoDebug.Log("[DebugConsole] Valbezo.Ads.HideBanner.");
			Valbezo.Ads.Instance.HideBanner();
		}
	}
	// Valbezo.Ads.Instance.ShowInterstitial() should be called with a location dependent on the implementation of interstitials.
	public void AdsInterstitials(params object[] args) 
	{
		string subcommand = args[ 0 ].ToString();
		if(subcommand == "Cache") {
			// Caching takes the empty location string and reports success only through the
			// callback.
			Valbezo.Ads.Instance.CacheInterstitial(string.Empty, delegate(bool b) { ValbezoDebug.Log("[DebugConsole] Valbezo.Ads.CacheInterstitia returned: " + b); });
		}
		else if(subcommand == "Show") {
			// set Back button handler
			NavigationManager.Instance.BackNavigationAndroidHandler = Valbezo.Ads.Instance.BackNavigationAndroidHandler;
			Valbezo.Ads.Instance.ShowInterstitial(string.Empty, delegate(bool b) { ValbezoDebug.Log("[DebugConsole] Valbezo.Ads.CacheInterstitia returned: " + b);
				//set Back Button handler to null here
				NavigationManager.Instance.BackNavigationAndroidHandler = null;});
		}
		else if (subcommand == "ShowSplash") {
			// set Back button handler
			NavigationManager.Instance.BackNavigationAndroidHandler = Valbezo.Ads.Instance.BackNavigationAndroidHandler;
			// The splash variant takes no location but follows the same order: install the back
			// handler, show, and clear the handler in the callback.
			Valbezo.Ads.Instance.ShowSplashInterstitial(delegate(bool b) { ValbezoDebug.Log("[DebugConsole] Valbezo.Ads.ShowSplashInterstitial returned: " + b);
				//set Back Button handler to null here
				NavigationManager.Instance.BackNavigationAndroidHandler = null;});
		}
	}
	// Example callback, to show the usage of the OfferData retrieved from Valbezo.Ads.Instance.CheckRewardedCoinsOnAds()
	void offerwallCompletionHandler(List<OfferData> list)
	{
		ValbezoDebug.Log("[DebugConsole] offerwallCompletionHandler");
		// list must not be null, and each offer's ErrorString must be non-null because its Length
		// is read. An entry can carry both a positive amount and an error, and each is logged
		// separately; an entry with amount 0 and an empty error logs nothing.
		foreach (OfferData offer in list)
		{
			if (offer.Amount > 0)
			{
				ValbezoDebug.Log("[DebugConsole] AdsOfferwall received " + offer.Amount + " from provider " + offer.Provider);
			}
			if (offer.ErrorString.Length > 0)
			{
				ValbezoDebug.Log("[DebugConsole] AdsOfferwall error= " + offer.ErrorString + " from provider " + offer.Provider);
			}
		}
	}

	void CallbackToCheckCoins(bool result) 
	{
		// A true result asks for rewarded coins across any ad type and routes the returned list to
		// offerwallCompletionHandler; a false result only logs a warning.
		if (result == true) 
		{
			ValbezoDebug.LogWarning("[DebugConsole][CallbackToCheckCoins] Returned from offer, will check my coins");
			Valbezo.Ads.Instance.CheckRewardedCoinsOnAds(ERewardedAdsType.E_REWARDED_ADS_TYPE_ANY, offerwallCompletionHandler);
		}
		else 
		{
			ValbezoDebug.LogWarning("[DebugConsole][CallbackToCheckCoins] Problem to check coins");
		}
	}	
		
	public void AdsOffer(params object[] args) 
	{
		string subcommand = args[ 0 ].ToString();
		if(subcommand == "Show") {
			// Both show commands pass false as the second argument. The video command logs its
			// callback result, while the wall command passes null and so receives no callback.
			Valbezo.Ads.Instance.ShowRewardedAds(ERewardedAdsType.E_REWARDED_ADS_TYPE_OFFER_VIDEO, false, delegate(bool res) { ValbezoDebug.Log("[DebugConsole] Valbezo.Ads.ShowRewardedAds returned: " + res); });
		}
		else if(subcommand == "ShowOfferwall") {
			ValbezoDebug.Log("[DebugConsole] Valbezo.Ads.ShowRewardedAds");
			//trigger an offerwall to get coins
			Valbezo.Ads.Instance.ShowRewardedAds(ERewardedAdsType.E_REWARDED_ADS_TYPE_WALL, false, null);
		}
		else if(subcommand == "CheckCoins") {
			// The ANY type is used, so the amounts reported by every provider reach
			// offerwallCompletionHandler in one list.
			ValbezoDebug.Log("[DebugConsole] Valbezo.Ads.CheckRewardedCoinsOnAds");
			//to display the offer and check coins
			//search for provider
			Valbezo.Ads.Instance.CheckRewardedCoinsOnAds(ERewardedAdsType.E_REWARDED_ADS_TYPE_ANY, offerwallCompletionHandler);
		}
		else if(subcommand == "IsVideoAvailable") {
			// Availability is returned synchronously per reward type and logged directly.
			ValbezoDebug.Log("[DebugConsole] Valbezo.Ads.IsRewardedAdsAvailable returned: VIDEO=" + Valbezo.Ads.Instance.IsRewardedAdsAvailable(ERewardedAdsType.E_REWARDED_ADS_TYPE_OFFER_VIDEO));
		}
		else if(subcommand == "IsWallAvailable") {
			ValbezoDebug.Log("[DebugConsole] Valbezo.Ads.IsRewardedAdsAvailable returned: WALL=" + Valbezo.Ads.Instance.IsRewardedAdsAvailable(ERewardedAdsType.E_REWARDED_ADS_TYPE_WALL));
		}
		else if(subcommand == "CacheOffer") {
			// Pre-caches the video offer type only, and logs the bool that its callback reports.
			Valbezo.Ads.Instance.CacheOffer(ERewardedAdsType.E_REWARDED_ADS_TYPE_OFFER_VIDEO, delegate(bool res) { ValbezoDebug.Log("[DebugConsole] Valbezo.Ads.CacheOffer(VIDEO) returned: " + res); });
		}
	}

	public void AdsRater(params object[] args)
	{
		// Ignores args and launches the rate-this-app prompt straight away.
		RateThisApp.Instance.LaunchRateThisApp();
	}
	
	/// <summary>
	///  Valbezo.LocalNotification methods
	/// </summary>
	// Set up commands for Valbezo.LocalNotification.Instance.CreateNotification and Valbezo.LocalNotification.Instance.DeleteAllNotifications.
	//alert local notifications (useful fr things like lives on candy crush
	public void CreateLocalNotifications(params object[] args)
	{		
		// args[0] is the delay in seconds as text. Int32.Parse throws FormatException on
		// non-numeric text, and a negative value gives a fire date in the past.
		string sDelay = args[0].ToString();
		int iDelay =  Int32.Parse(sDelay);
		// Uses local time, for example at 12:00:00 with a delay of 90 the fire date becomes
		// 12:01:30.
		DateTime firedate = DateTime.Now;
		firedate = firedate.AddSeconds(iDelay);
		ValbezoDebug.Log("[DebugConsole] [CreateLocalNotifications] Expected firedate: " + firedate + ". Current: " + DateTime.Now.ToString() + ". Delay: " + iDelay);
		Valbezo.LocalNotification.Instance.CreateNotification("DebugConsoleTitle","It's a brief test to ensure that everything's working", firedate);
	}
	
	public void DeleteAllLocalNotifications(params object[] args)
	{
		// Ignores args and forwards straight to the notification service.
		Valbezo.LocalNotification.Instance.DeleteAllNotifications();
	}
}
