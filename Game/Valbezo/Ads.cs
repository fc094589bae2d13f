/*
 * Front for every ad network of the build. The constructor picks, from the plugins that the
 * platform bridge reports enabled, one interstitial network (Chartboost, else MoPub, else
 * Millennial Media, else AMA ads), one banner network (MoPub, else AMA ads) and every rewarded-offer
 * network (Tapjoy, Metaps, Burstly, Applifier, Flurry AppCircle, AMA ads). Nothing is shown before
 * InitAllAds, which the game calls only once the player meets the age criteria. DisableAds (the
 * no-advertisement purchase) stops banners and interstitials; rewarded offers, which the player
 * asks for, stay available. A request that no network can serve is answered at once with false
 * or with an empty offer list.
 */
using System;
using System.Collections.Generic;

namespace Valbezo
{
    public class Ads
    {
        private const string SplashLocation = "Splash";

        private static Ads _instance = null;
        private static bool _isEnable = true;

        private IAdsInterstialProvider _interstitialProvider = null;
        private IAdsBannerProvider _bannerProvider = null;
        private List<IAdsOfferProvider> _offerProviders = new List<IAdsOfferProvider>();
        private BrandBoostAndroid _brandBoost = null;
        private bool _isChartboostInterstitial = false;
        private bool _initialized = false;

        public static Ads Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new Ads();
                }
                return _instance;
            }
        }

        /// <summary>
        /// False once DisableAds has been called.
        /// </summary>
        public static bool IsEnable
        {
            get { return _isEnable; }
        }

        public static void DisableAds()
        {
            _isEnable = false;
            if (_instance != null)
            {
                _instance.HideBanner();
            }
        }

        private Ads()
        {
            PlatformBridge platform = PlatformBridge.Instance;

            MoPubAndroid moPub = null;
            if (platform.IsPluginEnabled("com.valbezo.mopub"))
            {
                moPub = new MoPubAndroid();
            }
            AmaAdsAndroid amaAds = null;
            if (platform.IsPluginEnabled("com.valbezo.ads"))
            {
                amaAds = new AmaAdsAndroid();
            }

            // Interstitials
            if (platform.IsPluginEnabled("com.valbezo.chartboost"))
            {
                _interstitialProvider = Chartboost.Instance;
                _isChartboostInterstitial = true;
            }
            else if (moPub != null)
            {
                _interstitialProvider = moPub;
            }
            else if (platform.IsPluginEnabled("com.valbezo.millenialmedia"))
            {
                _interstitialProvider = new MillenialMediaAndroid();
            }
            else if (amaAds != null)
            {
                _interstitialProvider = amaAds;
            }

            // Banners
            if (moPub != null)
            {
                _bannerProvider = moPub;
            }
            else if (amaAds != null)
            {
                _bannerProvider = amaAds;
            }

            // Rewarded offers
            if (platform.IsPluginEnabled("com.valbezo.tapjoy"))
            {
                _offerProviders.Add(new TapjoyAndroid());
            }
            if (platform.IsPluginEnabled("com.valbezo.metaps"))
            {
                _offerProviders.Add(new MetapsAndroid());
            }
            if (platform.IsPluginEnabled("com.valbezo.burstly"))
            {
                _offerProviders.Add(new BurstlyAndroid());
            }
            if (platform.IsPluginEnabled("com.valbezo.applifier"))
            {
                _offerProviders.Add(new ApplifierAndroid());
            }
            if (platform.IsPluginEnabled("com.valbezo.flurry"))
            {
                _offerProviders.Add(new FlurryAppCircleAndroid());
            }
            if (amaAds != null)
            {
                _offerProviders.Add(amaAds);
            }

            if (platform.IsPluginEnabled("com.valbezo.brandboost"))
            {
                _brandBoost = new BrandBoostAndroid();
            }

            ValbezoDebug.Log("[Ads] interstitial: " + (_interstitialProvider != null) + ", banner: " + (_bannerProvider != null) + ", offer networks: " + _offerProviders.Count);
        }

        /// <summary>
        /// Initializes every network once.
        /// </summary>
        public void InitAllAds()
        {
            if (_initialized)
            {
                return;
            }
            _initialized = true;

            // AMA ads may stand in several roles; it is initialized once.
            HashSet<object> initialized = new HashSet<object>();
            if (_interstitialProvider != null && initialized.Add(_interstitialProvider))
            {
                _interstitialProvider.Initialize();
            }
            if (_bannerProvider != null && initialized.Add(_bannerProvider))
            {
                _bannerProvider.Initialize();
            }
            foreach (IAdsOfferProvider provider in _offerProviders)
            {
                if (initialized.Add(provider))
                {
                    provider.Initialize();
                }
            }
            if (_brandBoost != null)
            {
                _brandBoost.Initialize();
            }
            PocketChange.instance.Initialize();
        }

        /// <summary>
        /// What the back key does while an ad is displayed: Chartboost is told of it.
        /// </summary>
        public Action BackNavigationAndroidHandler
        {
            get { return OnBackNavigation; }
        }

        private void OnBackNavigation()
        {
            if (_isChartboostInterstitial)
            {
                Chartboost.Instance.OnBackPressed();
            }
        }

        #region Banners
        public void ShowBanner(string sLocation)
        {
            if (_isEnable && _initialized && _bannerProvider != null)
            {
                _bannerProvider.ShowBanner(sLocation == null ? string.Empty : sLocation);
            }
        }

        public void HideBanner()
        {
            if (_bannerProvider != null)
            {
                _bannerProvider.HideBanner();
            }
        }
        #endregion

        #region Interstitials
        public void CacheInterstitial(string sLocation, Action<bool> completionAction)
        {
            if (_isEnable && _initialized && _interstitialProvider != null)
            {
                _interstitialProvider.CacheInterstitial(sLocation == null ? string.Empty : sLocation, completionAction);
            }
            else if (completionAction != null)
            {
                completionAction(false);
            }
        }

        public void ShowInterstitial(string sLocation, Action<bool> completionAction)
        {
            if (_isEnable && _initialized && _interstitialProvider != null)
            {
                _interstitialProvider.ShowInterstitial(sLocation == null ? string.Empty : sLocation, completionAction);
            }
            else if (completionAction != null)
            {
                completionAction(false);
            }
        }

        /// <summary>
        /// The interstitial shown when the game starts.
        /// </summary>
        public void ShowSplashInterstitial(Action<bool> completionAction)
        {
            ShowInterstitial(SplashLocation, completionAction);
        }
        #endregion

        #region Rewarded offers
        public bool IsRewardedAdsAvailable(ERewardedAdsType type)
        {
            foreach (IAdsOfferProvider provider in OfferProvidersFor(type))
            {
                if (provider.IsOfferAvailable())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Shows an offer of the given kind: the offerwall of a wall network, else a single offer.
        /// With bOnlyIfAvailable, only a network that has an offer ready is asked; without it, the
        /// first network of that kind is asked anyway.
        /// </summary>
        public void ShowRewardedAds(ERewardedAdsType type, bool bOnlyIfAvailable, Action<bool> completionAction)
        {
            IAdsOfferProvider chosen = null;
            List<IAdsOfferProvider> providers = OfferProvidersFor(type);
            foreach (IAdsOfferProvider provider in providers)
            {
                if (provider.IsOfferAvailable())
                {
                    chosen = provider;
                    break;
                }
            }
            if (chosen == null && !bOnlyIfAvailable && providers.Count > 0)
            {
                chosen = providers[0];
            }

            if (chosen == null)
            {
                ValbezoDebug.Log("[Ads] No rewarded ad of type " + type + " to show.");
                if (completionAction != null)
                {
                    completionAction(false);
                }
                return;
            }

            if ((type & ERewardedAdsType.E_REWARDED_ADS_TYPE_WALL) != 0 && (chosen.GetFeatures() & ERewardedAdsType.E_REWARDED_ADS_TYPE_WALL) != 0)
            {
                chosen.ShowOfferwall(completionAction);
            }
            else
            {
                chosen.ShowOffer(completionAction);
            }
        }

        /// <summary>
        /// Asks every network of the given kind for the coins the player earned, and answers once
        /// all of them have, with one OfferData each.
        /// </summary>
        public void CheckRewardedCoinsOnAds(ERewardedAdsType type, Action<List<OfferData>> completionAction)
        {
            List<IAdsOfferProvider> providers = OfferProvidersFor(type);
            List<OfferData> offers = new List<OfferData>();
            if (providers.Count == 0)
            {
                if (completionAction != null)
                {
                    completionAction(offers);
                }
                return;
            }

            int pending = providers.Count;
            foreach (IAdsOfferProvider provider in providers)
            {
                bool answered = false;
                provider.CheckOfferwallCoins(delegate(OfferData offer)
                {
                    // A network answers once per check.
                    if (answered)
                    {
                        return;
                    }
                    answered = true;
                    offers.Add(offer);
                    --pending;
                    if (pending == 0 && completionAction != null)
                    {
                        completionAction(offers);
                    }
                });
            }
        }

        /// <summary>
        /// Tells each network that the coins it gave have been credited to the player.
        /// </summary>
        public void SpendRewardCoins(List<OfferData> offers)
        {
            if (offers == null)
            {
                return;
            }
            foreach (OfferData offer in offers)
            {
                if (offer.Amount > 0 && offer.Provider != null)
                {
                    offer.Provider.SpendCoins(offer.Context, offer.Amount);
                }
            }
        }

        /// <summary>
        /// Prepares an offer on every network of the given kind; true if one of them is ready.
        /// </summary>
        public void CacheOffer(ERewardedAdsType type, Action<bool> completionAction)
        {
            List<IAdsOfferProvider> providers = OfferProvidersFor(type);
            if (providers.Count == 0)
            {
                if (completionAction != null)
                {
                    completionAction(false);
                }
                return;
            }

            int pending = providers.Count;
            bool anyCached = false;
            foreach (IAdsOfferProvider provider in providers)
            {
                bool answered = false;
                provider.CacheOffer(delegate(bool cached)
                {
                    if (answered)
                    {
                        return;
                    }
                    answered = true;
                    anyCached |= cached;
                    --pending;
                    if (pending == 0 && completionAction != null)
                    {
                        completionAction(anyCached);
                    }
                });
            }
        }

        /// <summary>
        /// The offer networks that serve the given kind; none before InitAllAds.
        /// </summary>
        private List<IAdsOfferProvider> OfferProvidersFor(ERewardedAdsType type)
        {
            List<IAdsOfferProvider> providers = new List<IAdsOfferProvider>();
            if (!_initialized)
            {
                return providers;
            }
            foreach (IAdsOfferProvider provider in _offerProviders)
            {
                if ((provider.GetFeatures() & type) != 0)
                {
                    providers.Add(provider);
                }
            }
            return providers;
        }
        #endregion
    }
}
