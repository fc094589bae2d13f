// Beware of cross namespace compilation errors, avoid using namespaces in general for inter-classes communication

using System;


/// <summary>
/// Native billing facade.
/// Provide common facade to the Shop Mechanism
/// Use an object factory depending on the runtime platform
/// Singleton pattern used
/// </summary>
namespace Valbezo
{
		public class PrivateShopInternalFacade
		{
				public enum EPurchaseResult
				{
						SUCCESS = 0,
						CANCEL,
						INVALID_ITEM,
						ALREADY_BOUGHT,
						FAILED,
						ALREADY_BOUGHT_TODAY,
				};

				//! Purchase complete event
				public delegate void PurchaseCompleteEvent(string inAppName, PrivateShopInternalFacade.EPurchaseResult result);
		
				//! Event callback when purchase complete
				public event Action<string, PrivateShopInternalFacade.EPurchaseResult> PurchaseCompleted;

				//! The billing driver
				private ShopDriver _driver;

				//! Whether a billing driver is available
				private bool _enabled;

				//! Whether a purchase is ongoing
				private bool _buying;

				//! The single instance
				private static PrivateShopInternalFacade _instance = null;

				/// <summary>
				/// Gets the instance.
				/// </summary>
				/// <value>The instance.</value>
				public static PrivateShopInternalFacade Instance
				{
						get 
						{
								if (_instance == null)
								{
										_instance = new PrivateShopInternalFacade();
								}
								return _instance;
						}
				}
		
				/// <summary>
				/// Precise constructor to create the correct implementation of the facade based
				/// on the platform calling it
				/// </summary>
				private PrivateShopInternalFacade()
				{
						_driver = null;
						// Choose billing driver depending on the enabled plugins
						if (PlatformBridge.Instance.IsPluginEnabled("com.valbezo.billinghub"))
						{
								ValbezoDebug.Log("[Shop] Will use BillingHubShop");
								_driver = new BillingHubShop();
						}
						else if (PlatformBridge.Instance.IsPluginEnabled("com.valbezo.googleinappbilling")) 
						{
								ValbezoDebug.Log("[Shop] Will use GoogleAndroidShop");
								_driver = new GoogleAndroidShop();
						}
						_enabled = (_driver != null);
						_buying = false;
				}


				/// <summary>
				/// Init the billing
				/// </summary>
				public bool Init()
				{
						return (_driver != null) && _driver.init();
				}

				public bool Buying
				{
						get
						{
								return _buying;
						}
				}

				public bool Enabled
				{
						get
						{
								return _enabled;
						}
				}

				/// <summary>
				/// Buy the given item
				/// This detects the inAppName is a consumable or not and dispatch the call to the appropriate method
				/// </summary>
				/// <returns><c>true</c>, if item was bought, <c>false</c> otherwise.</returns>
				/// <param name="inAppName">In app name.</param>
				public bool BuyItem(string inAppName)
				{
						// Cannot buy while buying...
						if (_buying)
						{
								OnPurchaseCompleted(inAppName, (int)EPurchaseResult.FAILED);
								return false;
						}
						_buying = true;
						bool ok = (_driver != null) && _driver.buyItem(inAppName);
						// For bug 5399, callback could already have been called from native part, so no need to call it again...
						// In case of timeout for instance, like for Google Android for now...
						if (!ok)
						{
								OnPurchaseCompleted(inAppName, (int)EPurchaseResult.FAILED);
								_buying = false;
						}
						return ok;
				}

				/// <summary>
				/// When an item has already been bought by the user but the application data were lost...
				/// If your game design is based on inApp availability, this is the way to get a user who erased
				/// the application data back to its full right state
				/// </summary>
				/// <returns><c>true</c>, if shop was restored, <c>false</c> otherwise.</returns>
				public bool RestoreItems()
				{
						bool result = false; 
						if (_driver != null)
						{
								_driver.RestoreItems();
								result = true;
						}
						return result;
				}

				/// <summary>
				/// Some backends don't enable the shop
				/// this allows to know whether or not we can restore items
				/// </summary>
				/// <value><c>true</c> if in apps can be restored; otherwise, <c>false</c>.</value>
				public bool InAppsCanBeRestored
				{
						get
						{
								return (_driver != null) && _driver.CanRestoreItems;
						}
				}

				/// <summary>
				/// Gets the in app price for the given inAppName.
				/// </summary>
				/// <returns>The in on version.</returns>
				public string GetItemPriceAsString(string inAppName)
				{
						if (_driver != null)
						{
								return _driver.getItemPriceAsString(inAppName);
						}
						else
						{
								return string.Empty;
						}
				}

				/// <summary>
				/// Called from android code when an item has been purchased
				/// </summary>
				/// <param name="inAppName">In app name</param>
				/// <param name="iResult">Result integer</param>
				public void OnPurchaseCompleted(string inAppName, int iResult)
				{
						EPurchaseResult result = (EPurchaseResult)iResult;
						if ((!_buying && result == EPurchaseResult.ALREADY_BOUGHT) || (result == EPurchaseResult.SUCCESS))
						{
								Shop.Instance.RestoreNonConsumable(inAppName);
						} 
						else
						{
								ValbezoDebug.Log("[Shop] Shop.cs OnPurchaseCompleted " + inAppName + " " + iResult);
						}
						_buying = false; 
						if (PurchaseCompleted != null)
						{
								PurchaseCompleted(inAppName, result);
						}
				}

				/// <summary>
				/// Set or get the current money owned by the game item with the gameItemName == "money" 
				/// </summary>
				/// <remarks>
				/// The name of this game item can be changed in the Shop Database with a different shortCode.
				/// In game services applies dispute to the money count, and in case of dispute that might return
				/// a different value than the one expected. 
				/// </remarks>
				public int CurrentMoney
				{
						private set
						{ 
								GameItem giMoney = Shop.Instance.GetGameItem(Shop.Instance.MoneyName);
								if (giMoney != null)
								{
										giMoney.Give(value - giMoney.OwnedCount);
								}
						}
						get
						{
								GameItem giMoney = Shop.Instance.GetGameItem(Shop.Instance.MoneyName);
								if (giMoney != null)
								{
										return giMoney.OwnedCount; 
								}
								return 0;            
						}
				}

				/// <summary>
				/// Get the current money owned by the buyer for the given moneyIndex
				/// </summary>
				/// <remarks>
				/// If not implemented yet return 0
				/// If out of bound, clamp the index
				/// </remarks>
				public int GetCurrentMoney(int moneyIndex)
				{
						GameItem giMoney = Shop.Instance.GetGameItem(Shop.Instance.GetMoneyName(moneyIndex));
						if (giMoney != null)
						{
								return giMoney.OwnedCount; 
						}
						return 0;            
				}

				/// <summary>
				/// Set the current money owned by the game item whose name is that returned by GetMoneyName(moneyIndex)
				/// </summary>
				/// <remarks>
				/// If the GameItem has been found in the catalog and has not be given its default value, means another code has
				/// already updated this game item count. In this case spend/give operations applies on the current owned count
				/// with the expected diff value.
				/// If out of bound, clamp the index. All additional indexes could be connected to the same GameItem.
				/// </remarks>
				public void SetCurrentMoney(int moneyIndex, int amount)
				{
						GameItem giMoney = Shop.Instance.GetGameItem(Shop.Instance.GetMoneyName(moneyIndex));
						if (giMoney != null)
						{
								giMoney.Give(amount - giMoney.OwnedCount);
						}
				}

				/// <summary>
				/// Takes amount of money from player's wallet.
				/// </summary>
				/// <param name="amount">Amount to remove.</param>
				public bool SpendMoney(int amount)
				{
						if (CurrentMoney >= amount)
						{
								CurrentMoney -= amount;
								return true;
						}
						return false;
				}

				/// <summary>
				/// Takes amount of money from player's wallet.
				/// </summary>
				/// <param name="amount">Amount to remove.</param>
				/// <param name="moneyIndex">Money index that is used to retrieve the right GameItem</param>
				public bool SpendMoney(int amount, int moneyIndex)
				{
						int currentMoney = GetCurrentMoney(moneyIndex);
						if (currentMoney >= amount)
						{
								SetCurrentMoney(moneyIndex, currentMoney - amount);
								return true;
						}
						return false;
				}
		}
}
