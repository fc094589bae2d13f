/*
 * Lazily created singleton front for a reward shop that creates an Android driver only when the
 * platform bridge reports the plugin as enabled. The enabled property reports whether that driver
 * exists, and without it every call does nothing or returns false.
 */
using UnityEngine;

namespace Valbezo
{
	public class PocketChange
	{
		/// <summary>
		/// Public, so extra instances can be built outside the singleton, each checking the plugin
		/// state again.
		/// </summary>
		public PocketChange()
		{
			if(PlatformBridge.Instance.IsPluginEnabled("com.valbezo.pocketchange")){
				_driver = new PocketChangeAndroid();
			}
		}
		private static PocketChange _instance = null;
		public static PocketChange instance {
			get {
				if(_instance == null)
					_instance = new PocketChange();
				return _instance;
			}
		}
		
		private PocketChangeDriver _driver;
		
		public bool enabled { get { return _driver != null; } }
		
		public void Initialize()
		{
			if(_driver != null)
				_driver.Initialize();
		}
		
		public void OpenShop(){
			if(_driver != null)
				_driver.OpenShop();
		}
		public bool HasReward(){
			if(_driver != null)
				return _driver.HasReward();
			return false;
		}
		public void DisplayReward(){
			if(_driver != null)
				_driver.DisplayReward();
		}
		
		/// <summary>
		/// Always asks the driver for a fixed 100 tokens.
		/// </summary>
		public void RewardTokens(){
			if(_driver != null)
				_driver.RewardTokens(100);
		}
	}
}
