/*
 * Declares the common contract and shared helpers for one purchasable shop offer, paid either with
 * virtual currency or as an in-app purchase. Subclasses supply the items, prices, promotions and
 * the purchase logic. The base class works out the offer's kind from the runtime price type and
 * the item count, checks whether the player can afford it, and builds the displayed price with the
 * active price promo. It also stores parsed tags in a dictionary. ShopEntryProxy reads the
 * protected _price, _ratio and _tags fields as local overrides before falling back to the entry it
 * wraps.
 */
using System.Collections.Generic;
using System;

namespace Valbezo
{
	/// <summary>
	/// A ShopEntry represent what you can  buy in-game.
	/// This class contaian the informations you have to display to your player so he will know what he can do with the money he got.
	/// The Proxy is used to contain promoClass information, itse a form of decorator
	/// </summary>
	public abstract class ShopEntry : DependentElement, IShopEntry
	{
		/// <summary>
		/// Starts at 1, the neutral coefficient, so the price is unchanged until a ratio is
		/// assigned.
		/// </summary>
		protected float _ratio = 1;
		/// <summary>
		/// Left null here. ShopEntryProxy treats a non-null value as its own price and otherwise
		/// uses the wrapped entry's price.
		/// </summary>
		protected Price _price;
		/// <summary>
		/// Tags, which looks like HTML tags from you unparsed data, are additional informations that your item can have.
		/// You can them from the ShopEntry.HasTag and get them from Shopentry.GetTagValue
		/// </summary>
		protected Dictionary<string, string> _tags = new Dictionary<string, string>();

		#region  public interface
		/// <summary>
		/// Name of the element (Well)
		/// </summary>
		public string Name { get; set; }

		public ShopEntry(string name)
		{
			Name = name;
		}
		public abstract event PrivateShopInternalFacade.PurchaseCompleteEvent PurchaseCompleted;

		public abstract event Action SomethingHasChanged;

        
        /// <summary>
        /// Buy this ShopEntry. This will Update the wallet, since this is an IN-APP product
        /// </summary>
        public abstract bool Buy();
		/// <summary>
		/// Returns false by default, so an entry supports buying with an outside promo only if it
		/// overrides this. ShopEntryProxy.Buy always calls this overload on the entry it wraps.
		/// </summary>
		public virtual bool Buy(PricePromo pricePromo)
		{
			return false;
		}

        /// <summary>
        /// Buy this ShopEntry without associating a Inapp to this pack
        /// </summary>
        public abstract bool Give(int quantity);

		/// <summary>
		/// Returns false by default, like Buy(PricePromo). ShopEntryProxy.Give and its
		/// purchase-complete handler reach the wrapped entry only through this overload.
		/// </summary>
		public virtual bool Give(int quantity, QuantityPromo quantityPromo)
		{
			return false;
		}

        /// <summary>
        /// Restore a unique item to the player, since preventing a user from having twice an unique item need to be checked,
        /// you can check simply before restore
        /// </summary>
        public abstract void Restore();

        /// <summary>
        /// Try to get a game item, if the item can't be retrieved, return null. No premium tags are given, this function is intended to get the gameITems and treat them individually
        /// </summary>
        public abstract GameItem GetGameItem(string name);
        /// <summary>
        /// Try to remove a game item from this ShopEntry
        /// </summary>
        public abstract bool RemoveGameItem(string name);
        public abstract bool RemoveGameItem(GameItem item);

        /// <summary>
        /// Get the Item at index "I" in the itemList.
        /// </summary>
        [System.Obsolete("Can't be used anymore")]
        public abstract GameItemInfoWithinShopEntry GetItemAt(int i);
		/// <summary>
        /// Is this ShopEntry non-consumable only and already owned
        /// </summary>
        public abstract bool NonConsumableAndOwned { get; }
        /// <summary>
        /// Check if this ShopEntry contains only non-consumable game items
        /// </summary>
        public abstract bool IsNonConsumableOnly { get; }
        /// <summary>
        /// Check if this ShopEntry contains only consumable game items
        /// </summary>
        public abstract bool IsConsumableOnly { get; }
		
		/// <summary>
		/// Check if all the GAmeItem owned predicate are valided
		/// </summary>
		/// <returns>true if ALL GameItem.OwnPlayerPredicate are satisfied</returns>
		public abstract bool IsGameItemsOwned { get; }

		/// <summary>
		/// A PricePromo associated to this elements gives a new price ONLY to this element, if you need to applied this PricePromo to multiples pack
		/// just assign the same PricePromo to multiple ShopElements, PricePromo are not limited (unlike QuantityPromo)
		/// </summary>
		public abstract PricePromo PricePromo { get; set; }

		/// <summary>
		/// A Quantipromo associated to this elements gives more quantity for the same price, you should not associated the same QuantityPromo
		/// to multilpes ShopElement
		/// </summary>
		public abstract QuantityPromo QuantityPromo { get; set; }

        public abstract Price Price
        {
            get; set;
        }

        /// <summary>
        /// Check if this ShopEntry is associated to a QuantityPromo
        /// </summary>
        public abstract bool HasQuantityPromo { get; }
		/// <summary>
		/// Check if this ShopEntry is associated to a PricePromo
		/// </summary>
		public abstract bool HasPricePromo { get; }


        /// <summary>
        /// Is it allowed to buy this ShopEntry, this information should be corrolleted with the wallet,unless it is a I-AP
        /// </summary>
        public abstract bool CanBeBought { get; }
        /// <summary>
        /// A virtual price is checked against the resolved PricePromo and the requested quantity.
        /// Any other price type calls the parameterless CanBeSpent, so the quantity and promo are
        /// ignored there.
        /// </summary>
        public bool PlayerHasEnoughMoney(int quantity)
        {
			if (Price is VirtualPrice)
			{
				return (Price as VirtualPrice).CanBeSpent(PricePromo, quantity);
			}

            return Price.CanBeSpent();
        }

        /// <summary>
        /// Check if this ShopEntry is an I-AP
        /// </summary>
        public bool IsShopInApp
        {
            get
            {
                return Price is InAppPrice;
            }
        }

        /// <summary>
        /// Check if this ShopEntry is a pack of several game items bought with virtual currency
        /// </summary>
        public bool IsShopPack
        {
            get
            {
				// Needs more than one item, while IsShopItem needs exactly one. A virtual-currency
				// entry with no items is therefore neither, and an in-app entry is never either.
				return Price is VirtualPrice && GameItems.Count > 1;
            }
        }

        /// <summary>
        /// Check if this ShopEntry is a single game item bought with virtual currency
        /// </summary>
        public bool IsShopItem
        {
            get
            {
				return Price is VirtualPrice && GameItems.Count == 1;
            }
        }

		/// <summary>
		/// Collection of the game item/CGO associated to this shopentry
		/// </summary>
		public abstract ICollection<GameItem> GameItems
        {
            get;
        }


        /// <summary>
        /// Number of item stored by this Shopentry
        /// </summary>
        public int ItemCount
        {
            get
            {
                return GameItems.Count;
            }
        }

        public string DisplayedPrice
        {
            get
            {
				// Passes the current PricePromo so the price text can reflect an active promotion.
				// On a proxy this is the proxy's promo, or the wrapped entry's promo if the proxy
				// has none.
				return Price.DisplayedPrice(PricePromo);
            }
        }

        /// <summary>
        /// Check if the cost can be lowered depending of owned item of this ShopEntry
        /// </summary>
        public abstract bool ContainsOwnedItemsReducingCost
        {
            get;
        }

		
        /// <summary>
        /// Coeff applied to the overall price of this ShopEntry
        /// </summary>
        public abstract float PriceRatio
        {
            get;
            set;
        }

		/// <summary>
		/// Does this shopentry have active field and therefor display something
		/// </summary>
		public bool HasPromo
		{
			// True when either kind of promo is active, as reported by the subclass's
			// HasQuantityPromo and HasPricePromo.
			get { return HasQuantityPromo || HasPricePromo; }
		}

		/// <summary>
		/// Tags value associated to tag, the tag list is within <see cref="Tags"/>
		/// </summary>
		public abstract ICollection<string> TagValues { get; }

		/// <summary>
		/// Return all the tags associated to an entry.
		/// </summary>
		public abstract ICollection<string> Tags { get; }

		public virtual bool HasTag(string tagName)
		{
			return _tags.ContainsKey(tagName);
		}

		public virtual string GetTagValue(string tagName)
		{
			// Uses the Dictionary indexer, so a missing tag throws KeyNotFoundException. Call
			// HasTag first.
			return _tags[tagName];
		}

		#endregion

		/// <summary>
		/// Expects a marker character, then the tag name, then '@', then the value. Returns false
		/// only when no '@' follows the first character.
		/// </summary>
		public bool AddTag(string unparsedTag)
		{
			// The search starts at index 1, so the first character is treated as a marker. It is
			// never read as part of the name and cannot act as the separator. The string must
			// contain at least one character, because a start index beyond the length throws.
			int position = unparsedTag.IndexOf('@',1);
			if(position < 0)
			{
				ValbezoDebug.LogError("[Shop] The tag " + unparsedTag + " is malformed!");
				return false;
			}
			// Example: for "#sale@50", position is 5, the name is Substring(1, 4) = "sale" and the
			// value is Substring(6) = "50". Only the first '@' splits the string, so any later '@'
			// stays in the value.
			string tagName = unparsedTag.Substring(1, position - 1);
			string tagValue = unparsedTag.Substring(position + 1);

			// A duplicate name is not rejected: the warning is logged and the new value overwrites
			// the old one.
			if (HasTag(tagName))
            {
                ValbezoDebug.LogWarning("[Shop] The tag " + tagName + " already exists in this ShopElement ( " + Name + " ) replacing it!");
			}
			_tags[tagName] = tagValue;
			return true;
		}
	}
}
