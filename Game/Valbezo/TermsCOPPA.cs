/*
 * Singleton front for the child-privacy consent step, whose driver exists only when the build
 * config enables it. Initialize must run before Show and the getters; otherwise they log a warning
 * and fall back to "Not Supported" or, for the age check, true. Initialize hands the driver a
 * wrapped callback that first raises the static OnCriteriaMetEvent for every subscriber and then
 * calls the caller's own callback. IsEnabled also requires the local country string to contain
 * "_us".
 */
using System;
using System.Linq;
using UnityEngine;

namespace Valbezo
{
    public class TermsCOPPA
    {
        private TermsCOPPADriver _driver;
        private bool _bIsInitialized;


        // event managed by the TermsCOPPA class
        private static Action<bool> _OnCriteriaMetEvent;
        /// <summary>
        /// The custom accessors store subscribers in the static delegate, so they are shared across
        /// instances and raised from OnCriteriaMetResult.
        /// </summary>
        public  static event Action<bool> OnCriteriaMetEvent
        {
            add
            {
                _OnCriteriaMetEvent += value;
            }

            remove
            {
                _OnCriteriaMetEvent -= value;
            }
        }

        public TermsCOPPA()
        {
            if (PlatformBridge.Instance.GetBuildConfigVariable("com.valbezo.termscoppa.enabled") == "true")
            {
				Debug.Log("[TermsCOPPA] Default terms enabled");
                _driver = new TermsCOPPADefault();
            }
        }

        static private TermsCOPPA _instance = null;
        static public TermsCOPPA Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new TermsCOPPA();
                }
                return _instance;
            }
        }

        public bool IsEnabled()
        {
            // Lower-casing makes the match case-insensitive: "en_US" becomes "en_us" and matches,
            // while "US" alone does not.
            string sCountry = PlatformBridge.Instance.GetLocalCountry().ToLower();

			Debug.Log("[COPPA] checkIsEnabled " + sCountry + "  " + (_driver != null) );

            return ( _driver != null && sCountry.Contains("_us") );
        }

        public void Initialize(Action NeedToOpenFct, Action<bool> OnCriteriaMetCallback)
        {
            // The flag is set even without a driver, so the getters stop warning and just return
            // their fallbacks.
            _bIsInitialized = true;
            if (_driver != null)
            {
                _driver.InitTerms(NeedToOpenFct, (bool bMet) =>
                    {
                        // Event subscribers hear the result before the caller's own callback does.
                        OnCriteriaMetResult(bMet);
                        if (OnCriteriaMetCallback != null)
                        {
                            OnCriteriaMetCallback(bMet);
                        }
                    });
            }
        }

        bool IsInitialized()
        {
            if (!_bIsInitialized)
            {
                Debug.LogWarning("[TermsCOPPA] COPPA driver is not initialized! ");
            }
            return _bIsInitialized;
        }

        public void Show()
        {
            if (IsInitialized() && _driver != null)
                _driver.ShowTerms();
        }

        public void OnCriteriaMetResult(bool bMet)
        {
            if (_OnCriteriaMetEvent != null)
            {
                _OnCriteriaMetEvent(bMet);
            }
        }

        public string GetUrlTOS()
        {
            if (IsInitialized() && _driver != null)
                return _driver.GetUrlTOS();
            return "Not Supported";
        }

        public string GetUrlForPrivacyPolicy()
        {
            if (IsInitialized() && _driver != null)
                return _driver.GetUrlForPrivacyPolicy();
            return "Not Supported";
        }

        public string GetUrlForEULA()
        {
            if (IsInitialized() && _driver != null)
                return _driver.GetUrlForEULA();
            return "Not Supported";
        }

        public bool IsAgeCriteriaMet()
        {
            if (IsInitialized() && _driver != null)
                return _driver.IsAgeCriteriaMet();
            // With no driver, the age criterion counts as met.
            return true;
        }

    }
}
