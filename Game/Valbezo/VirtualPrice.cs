using System;
using System.Collections.Generic;


/// <summary>
/// Price of an item in game
/// </summary>
namespace Valbezo
{
		public class VirtualPrice : Price
		{
				/// <summary>
				/// The items count by name : if consumable Price is 1 or greater
				/// </summary>
				Dictionary<string, int> _itemsCountByName = new Dictionary<string, int>();
		
				/// <summary>
				/// Construct and empty VirtualPrice
				/// </summary>
				public VirtualPrice(string entryName) : base(entryName)
				{
				}

				private VirtualPrice(VirtualPrice copy) : base(copy._entryName)
				{
						// Deep copy
						_itemsCountByName = new Dictionary<string, int>(copy._itemsCountByName);
				}

				/// <summary>
				/// Adds the consumable to this virtual price, must map valid GameItem and be consumable
				/// </summary>
				/// <returns><c>true</c>, if consumable was added, <c>false</c> otherwise.</returns>
				/// <param name="consumableName">Consumable name.</param>
				/// <param name="count">Count.</param>
				public bool AddConsumable(string consumableName, int count)
				{
						GameItem gi = Shop.Instance.GetGameItem(consumableName);
						if (count < 1 || (gi == null) || (gi.Consumable == false))
						{
								return false;
						}
						// Just append to existing count or new entry
						if (_itemsCountByName.ContainsKey(consumableName))
						{
								_itemsCountByName[consumableName] += count;
						}
						else
						{
								_itemsCountByName.Add(consumableName, count);
						}
						return true;
				}

				/// <summary>
				/// Tells how many consumable of the given consumableName this virtual price is made of
				/// </summary>
				/// <returns>The count for consumable.</returns>
				/// <param name="consumableName">Consumable name.</param>
				public int GetCountForConsumable(string consumableName)
				{
						if (_itemsCountByName.ContainsKey(consumableName))
						{
								return _itemsCountByName[consumableName];
						}
						return 0;
				}

				/// <summary>
				/// Gets the consumable as array : used to iterate on itself
				/// </summary>
				/// <returns>The as array.</returns>
				private string[] KeysAsArray()
				{
						Dictionary<string, int>.KeyCollection keys = _itemsCountByName.Keys;
						string[] keysAsArray = new string[keys.Count];
						int i = 0;
						foreach (string consumableNames in keys)
						{
								keysAsArray[i++] = consumableNames;
						}
						return keysAsArray;
				}

				/// <summary>
				/// Element-wise addition of prices.
				/// </summary>
				/// <param name="vp">VP.</param>
				private void AddVirtualPrice(VirtualPrice vp)
				{
						// Strategy from left member
						foreach (string key in KeysAsArray())
						{
								_itemsCountByName[key] += vp.GetCountForConsumable(key);
						}
						// Complete with right member
						foreach (KeyValuePair<string, int> kpv in vp._itemsCountByName)
						{
								// Complete with right member
								if (!_itemsCountByName.ContainsKey(kpv.Key))
								{
										_itemsCountByName.Add(kpv.Key, kpv.Value);
								}
						}
				}

				/// <summary>
				/// Element-wise substraction of prices.
				/// </summary>
				/// <param name="vp">VP.</param>
				private void SubstractVirtualPrice(VirtualPrice vp)
				{
						foreach (string key in KeysAsArray())
						{
								_itemsCountByName[key] -= vp.GetCountForConsumable(key);
								if (_itemsCountByName[key] <= 0)
								{
										_itemsCountByName.Remove(key);
								}
						}
				}

				/// <summary>
				/// Element-wise self multiplication by given scalar.
				/// </summary>
				/// <param name="scalar">Scalar.</param>
				private void MultiplyByScalar(float scalar)
				{
						foreach (string key in KeysAsArray())
						{
								float tmp = _itemsCountByName[key] * scalar;
								// Round this VirtualPrice to the nearest value
								int tmpInt = (int)System.Math.Round(tmp);
								_itemsCountByName[key] = tmpInt;
						}
				}

				/// <summary>
				/// Spend the amount of this price, means that the needed consumables are retrieve from buyer
				/// To take promotions into account (optional)
				/// </summary>
				public override bool Spend(PricePromo promo)
				{
						// First check if possible
						if (!CanBeSpent(promo))
						{
								PurchaseCompleted(_entryName, PrivateShopInternalFacade.EPurchaseResult.FAILED);
								return false;
						}
						// Apply price promotions (as computation is based on Dictionnary structure, reproducing the structure and avopur in place ops is not enough)
						VirtualPrice vp = ApplyPromo(promo);
						// Spend the needed items to purchase the game item
						foreach (KeyValuePair<string, int> kpv in vp._itemsCountByName)
						{
								GameItem gi = Shop.Instance.GetGameItem(kpv.Key);
								// Update game item count
								gi.SetOwnedCount(gi.OwnedCount - kpv.Value);
						}
						PurchaseCompleted(_entryName, PrivateShopInternalFacade.EPurchaseResult.SUCCESS);
						return true;
				}

				/// <summary>
				/// Tells wether or not a player can spend the given price
				/// </summary>
				public override bool CanBeSpent(PricePromo promo)
				{
						return CanBeSpent(promo, 1);
				}

				/// <summary>
				/// Tells wether or not a player can spend the given price and get the given quantity of items
				/// </summary>
				/// <returns><c>true</c>, if be spent was caned, <c>false</c> otherwise.</returns>
				/// <param name="quantity">Quantity.</param>
				public bool CanBeSpent(PricePromo promo, int quantity)
				{
						// Apply price promotions** (as computation is based on Dictionnary structure, reproducing the structure and avopur in place ops is not enough)
						VirtualPrice vp = ApplyPromo(promo);
						foreach (KeyValuePair<string, int> kpv in vp._itemsCountByName)
						{
								GameItem gi = Shop.Instance.GetGameItem(kpv.Key);
								if ((gi != null) && (gi.OwnedCount < (kpv.Value * quantity)))
								{
										return false;
								}
						}
						return true;
				}

				/// <summary>
				/// Gets the price promo description
				/// <returns>A dictionnary Keys are GameItem Names and value the count </returns>
				/// </summary>
				public Dictionary<string, int> GetPriceDescription(PricePromo promo)
				{
						VirtualPrice vp = ApplyPromo(promo);
						return vp._itemsCountByName;
				}

				/// <summary>
				/// If a promo is given, apply it and return a new promoted VirtualPrice, otherwise a new copy of this
				/// </summary>
				private VirtualPrice ApplyPromo(PricePromo promo)
				{
						// This approach is a little tricky because it assumes the neutral element of a price is the empty VirtualPrice
						VirtualPrice vp = new VirtualPrice(this);
						if ((promo != null) && promo.Activated)
						{
								vp = promo.ApplyPromo(this);
						}
						return vp;
				}

				/// <summary>
				/// Override Object.ToString
				/// </summary>
				public override string ToString()
				{
						string result = string.Empty;
						result += "[" + _entryName + ": ";
						foreach (KeyValuePair<string, int> kpv in _itemsCountByName)
						{
								result += "{" + kpv.Key + ":" + kpv.Value + "}";
						}
						result += "]";
						return result;
				}

				/// <summary>
				/// Computes a string description of the VirtualPrice including promo state
				/// </summary>
				public override string DisplayedPrice(PricePromo promo)
				{
						VirtualPrice vp = ApplyPromo(promo);
						string result = string.Empty;
						foreach (KeyValuePair<string, int> kpv in vp._itemsCountByName)
						{
								result += kpv.Value;
						}
						return result;
				}

				/// <summary>
				/// Parse the specified unParsedString AND IF NEEDED adds proper GameItem for it
				/// Is given :
				///   * 42,Truc:20,Coucou:7
				/// Empty consumable defaults to money
				///   * 42
				/// but including only one consumables will also work
				///   * 42:Consumable
				/// </summary>
				public static VirtualPrice Parse(string unParsedString, string entryName)
				{
						VirtualPrice vp = new VirtualPrice(entryName);
						char separatorPair = ',';
						char separatorIntKey = ':';
						string[] values = unParsedString.Split(separatorPair);
						// Complex price
						if (values.Length > 1)
						{
								foreach (string unParsedPair in values)
								{
										string[] pair = unParsedPair.Split(separatorIntKey);
										int count;
										if (pair.Length < 2)
										{
												// Money by default
												vp.AddConsumable(Shop.Instance.GetMoneyName(0), int.Parse(pair[0]));
										}
										else if (int.TryParse(pair[0], out count))
										{
												vp.AddConsumable(pair[1], count);
										}
										else
										{
												vp.AddConsumable(pair[0], int.Parse(pair[1]));
										}
								}
						}
						else
						{
								string[] pair = unParsedString.Split(separatorIntKey);
								if (pair.Length > 1)
								{
										vp.AddConsumable(pair[1], int.Parse(pair[0]));
								}
								else
								{
										// Money by default
										string moneyName = Shop.Instance.GetMoneyName(0);
										vp.AddConsumable(moneyName, int.Parse(unParsedString));
								}
						}
						return vp;
				}

				/// <summary>
				/// Element-wise VirtualPrice addition :
				/// Does not self modify operant
				/// </summary>
				public static VirtualPrice operator +(VirtualPrice vp1, VirtualPrice vp2)
				{
						VirtualPrice result = new VirtualPrice(vp1);
						result.AddVirtualPrice(vp2);
						return result;
				}
		
				/// <summary>
				/// Element-wise VirtualPrice substraction :
				/// Does not self modify operant
				/// </summary>
				public static VirtualPrice operator -(VirtualPrice vp1, VirtualPrice vp2)
				{
						VirtualPrice result = new VirtualPrice(vp1);
						result.SubstractVirtualPrice(vp2);
						return result;
				}

				/// <summary>
				/// Element-wise VirtualPrice multiplication by given scalar :
				/// Does not self modify operant
				/// Rounds the VirtualPrice value to the nearest one
				/// </summary>
				public static VirtualPrice operator *(VirtualPrice vp1, float scalar)
				{
						VirtualPrice result = new VirtualPrice(vp1);
						result.MultiplyByScalar(scalar);
						return result;
				}

				/// <summary>
				/// Element-wise VirtualPrice division by given scalar :
				/// Does not self modify operant
				/// </summary>
				public static VirtualPrice operator /(VirtualPrice vp1, float scalar)
				{
						VirtualPrice result = new VirtualPrice(vp1);
						result.MultiplyByScalar(1.0f / scalar);
						return result;
				}

		}
}
