/*
 * Wraps a ConcreteShopEntry and layers local settings over it: its own price, price ratio, promos,
 * tags and dependencies. Each getter returns the local value when one is set and otherwise returns
 * the wrapped entry's value. Tags and dependencies are merged, and dependency checks must pass on
 * both entries. Buying, giving, restoring and all item access go to the wrapped entry, with the
 * proxy's resolved promo passed along. The wrapped entry's events reach the proxy's subscribers
 * only after InitLink has been called. UpdateShopEntry unhooks the old entry, swaps in the new one
 * and hooks that one up.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Valbezo
{
	public class ShopEntryProxy : ShopEntry
	{
        /// <summary>
        /// The decorated entry. It is set by the constructor and replaced only through
        /// UpdateShopEntry.
        /// </summary>
        private ShopEntry _shopEntry;

		/// <summary>
		/// PricePromo associated to this entry, overriding the one of the wrapped entry
		/// </summary>
		private PricePromo _pricePromo;
		/// <summary>
		/// The proxy's own quantity promo. When it is null, QuantityPromo falls back to the wrapped
		/// entry's promo.
		/// </summary>
		private QuantityPromo _quantityPromo;

		/// <summary>
		/// True once the proxy's own price ratio has been assigned.
		/// </summary>
		private bool _ratioSetLocally;

		/// <summary>
		/// Only stores the entry and does not subscribe to its events. Call InitLink before relying
		/// on PurchaseCompleted or SomethingHasChanged.
		/// </summary>
		public ShopEntryProxy(ConcreteShopEntry shopEntry)
			: base(shopEntry.Name)
		{
			_shopEntry = shopEntry;
		}
		
		#region public interface

		/// <summary>
		/// Private backing event. The wrapped entry's notifications reach these subscribers through
		/// OnSomethingHasChanged.
		/// </summary>
		private event System.Action _somethingHasChanged;
		public override event System.Action SomethingHasChanged
        {
            add
            {
                _somethingHasChanged += value;
            }
            remove
            {
                _somethingHasChanged -= value;
            }
        }

        /// <summary>
        /// Private backing event, raised from OnPurchaseCompleteEvent after the wrapped entry
        /// reports a purchase result.
        /// </summary>
        private event PrivateShopInternalFacade.PurchaseCompleteEvent _purchaseCompleted;
        public override event PrivateShopInternalFacade.PurchaseCompleteEvent PurchaseCompleted
        {
            add
            {
                _purchaseCompleted += value;
            }
            remove
            {
                _purchaseCompleted -= value;
            }
        }

		public override Dependency FindDependency(Predicate<Dependency> match)
		{
			// Looks in the proxy's own dependencies first and searches the wrapped entry only when
			// nothing matches locally.
			Dependency dependency = base.FindDependency(match);
			if (dependency != null)
			{
				return dependency;
			}
			return _shopEntry.FindDependency(match);
		}

		public override void RemoveDependency(Dependency dependency)
		{
			// Removes the dependency from both the proxy and the wrapped entry, since either may
			// hold it.
			base.RemoveDependency(dependency);
			_shopEntry.RemoveDependency(dependency);			
		}

		public override bool CheckDependencyIntegrity()
		{
			return base.CheckDependencyIntegrity() ||_shopEntry.CheckDependencyIntegrity();
		}

		public override bool DependenciesAreSatisfied()
		{
			// Both the proxy's dependencies and the wrapped entry's dependencies must be
			// satisfied.
			return base.DependenciesAreSatisfied() && _shopEntry.DependenciesAreSatisfied();
		}

		/// <summary>
		/// Buy the wrapped entry with the PricePromo of this entry, if the dependencies are satisfied
		/// </summary>
		public override bool Buy()
		{
			// Uses the combined dependency check, then passes the resolved PricePromo to the
			// wrapped entry. A ShopEntry that does not override Buy(PricePromo) returns false
			// here.
			if (DependenciesAreSatisfied())
			{
				return _shopEntry.Buy(PricePromo);
			}
			return false;
		}

		/// <summary>
		/// Give the wrapped entry with the QuantityPromo of this entry
		/// </summary>
		public override bool Give(int quantity)
        {
            // Passes QuantityPromo, which is the proxy's promo or, if that is null, the wrapped
            // entry's promo.
            return _shopEntry.Give(quantity, QuantityPromo);
        }

		/// <summary>
		/// Get the Item at index "I" in the itemList.
		/// </summary>
		[System.Obsolete("Can't be used anymore")]
		public override GameItemInfoWithinShopEntry GetItemAt(int i)
        {
            return _shopEntry.GetItemAt(i);
        }

        public override void Restore()
        {
            // Restores only when every item of the wrapped entry is non-consumable. Otherwise the
            // call does nothing.
            if (IsNonConsumableOnly)
                _shopEntry.Restore();
        }

        public override GameItem GetGameItem(string name)
        {
            return _shopEntry.GetGameItem(name);
        }

        public override bool RemoveGameItem(string name)
        {
            return _shopEntry.RemoveGameItem(name);
        }

        public override bool RemoveGameItem(GameItem item)
        {
            return _shopEntry.RemoveGameItem(item);
        }

        /// <summary>
        /// Unsubscribes this proxy's handlers from the wrapped entry. Call it before replacing or
        /// dropping the entry so the old entry stops forwarding events here.
        /// </summary>
        public void BreakLink()
        {
            if (_shopEntry != null)
            {
                _shopEntry.PurchaseCompleted -= OnPurchaseCompleteEvent;
                _shopEntry.SomethingHasChanged -= OnSomethingHasChanged;
            }
        }

        /// <summary>
        /// Each call adds the handlers again. Calling it twice without BreakLink makes every event,
        /// and the one-unit give on purchase, run twice.
        /// </summary>
        public void InitLink()
        {
            if (_shopEntry != null)
            {
                _shopEntry.PurchaseCompleted += OnPurchaseCompleteEvent;
                _shopEntry.SomethingHasChanged += OnSomethingHasChanged;
            }
        }

        public void UpdateShopEntry(ConcreteShopEntry shopEntry)
        {
            // A name mismatch is only logged, and the swap still happens.
            if (_shopEntry.Name != shopEntry.Name)
            {
                ValbezoDebug.Log("[Shop] Update of a proxy where the shop entry is not the same");
            }
            BreakLink();
			
            _shopEntry = shopEntry;

            InitLink();
        }

        private void OnSomethingHasChanged()
        {
            if (_somethingHasChanged != null)
            {
                _somethingHasChanged();
            }
        }

        private void OnPurchaseCompleteEvent(string inAppName, PrivateShopInternalFacade.EPurchaseResult result)
        {
            if (result == PrivateShopInternalFacade.EPurchaseResult.ALREADY_BOUGHT || result == PrivateShopInternalFacade.EPurchaseResult.SUCCESS)
            {
                // A first purchase or an already-bought result gives one unit to the wrapped
                // entry. It passes the proxy's own _quantityPromo field, which may be null, rather
                // than the resolved QuantityPromo.
                _shopEntry.Give(1, _quantityPromo);
            }

            // Subscribers are notified for every result, including the ones that give nothing.
            if (_purchaseCompleted != null)
            {
                _purchaseCompleted(inAppName, result);
            }
        }

        public override bool HasTag(string tagName)
		{
			return base.HasTag(tagName) || _shopEntry.HasTag(tagName);
		}

		public override string GetTagValue(string tagName)
		{
			string value = null;
			// The local tag is used when present. If the tag is not local, the wrapped entry's
			// GetTagValue is called, and it may throw if that entry lacks the tag too.
			if (base.HasTag(tagName))
			{
				value = base.GetTagValue(tagName);
			}
			if (value == null)
			{
				value = _shopEntry.GetTagValue(tagName);
			}


			return value;
		}

		private static ICollection<T> MergeCollections<T>(ICollection<T> collection1, ICollection<T> collection2)
		{
			// Builds a new HashSet on every call, so duplicates are removed and no order is
			// guaranteed.
			HashSet<T> union = new HashSet<T>(collection1);
			foreach (T elem in collection2)
			{
				union.Add(elem);
			}
			return union;
		}

		public override ICollection<string> TagValues
		{
			// Equal values under different tag names collapse into one, so this count can be lower
			// than the count of Tags.
			get { return MergeCollections(_tags.Values, _shopEntry.TagValues); }
		}

		public override ICollection<string> Tags
		{
			get { return MergeCollections(_tags.Keys, _shopEntry.Tags); }
		}

		public override PricePromo PricePromo
		{
			// A locally assigned promo takes precedence. Setting null restores the wrapped entry's
			// promo.
			get { return _pricePromo ?? _shopEntry.PricePromo; }
			set { _pricePromo = value; }
		}

		public override QuantityPromo QuantityPromo
		{
			get { return _quantityPromo ?? _shopEntry.QuantityPromo; }
			set { _quantityPromo = value; }
		}

		public override Price Price
		{
			get { return _price ?? _shopEntry.Price; }
			set
			{
				// Only a price of the same runtime type as the wrapped entry's price is accepted.
				// The stored value is the given price multiplied by PriceRatio, so the ratio is
				// applied when the price is assigned, not when it is read.
				if (value.GetType() == _shopEntry.Price.GetType())
				{
					_price = (value as VirtualPrice) * PriceRatio;
				}
				else
				{
					ValbezoDebug.LogError("[Shop] Trying to assign a price that change the integrity of the entry");
				}
			}
		}

		public override float PriceRatio
		{
			get
			{
				//If the ratio has been changed locally we need to return the local price ratio
				if (_ratioSetLocally)
				{
					return _ratio;
				}
				return _shopEntry.PriceRatio;
			}
			set
			{
				_ratio = value;
				_ratioSetLocally = true;
			}
		}

		public override bool HasQuantityPromo
		{
			// True when the proxy's resolved promo is activated or the wrapped entry reports an
			// active promo.
			get { return (QuantityPromo != null && QuantityPromo.Activated) || _shopEntry.HasQuantityPromo; }
		}

		public override bool HasPricePromo
		{
			get { return (PricePromo != null && PricePromo.Activated) || _shopEntry.HasPricePromo; }
		}

		public override bool CanBeBought
		{
			get
			{
				// With a resolved price, the check is the price's CanBeSpent with the resolved
				// promo plus both sets of dependencies. Otherwise it combines the proxy's own
				// dependencies with the wrapped entry's CanBeBought.
				if (Price != null)
				{					
					return Price.CanBeSpent(PricePromo) && DependenciesAreSatisfied();
				}
				return base.DependenciesAreSatisfied() && _shopEntry.CanBeBought;
			}
			
		}


		public override ICollection<GameItem> GameItems
		{
			get { return _shopEntry.GameItems; }
		}

		public override bool IsGameItemsOwned
		{
			get { return _shopEntry.IsGameItemsOwned; }
		}

		public override bool IsConsumableOnly
		{
			get { return _shopEntry.IsConsumableOnly; }
		}

		public override bool IsNonConsumableOnly
		{
			get { return _shopEntry.IsNonConsumableOnly;}
		}

		public override bool NonConsumableAndOwned
		{
			// Reads both checks directly from the wrapped entry, because the proxy holds no items
			// of its own.
			get { return _shopEntry.IsNonConsumableOnly && _shopEntry.IsGameItemsOwned;}
		}

		public override ReadOnlyCollection<Dependency> Dependencies
		{
			get
			{
				// Concat keeps duplicates, so a dependency held by both entries appears twice. A
				// new read-only list is built on each read.
				List<Dependency> dependencies = new List<Dependency>(base.Dependencies.Concat(_shopEntry.Dependencies));
				return new ReadOnlyCollection<Dependency>(dependencies);
			}
			
		}

		public override bool ContainsOwnedItemsReducingCost
		{
			get { return _shopEntry.ContainsOwnedItemsReducingCost; }
		}

		#endregion
	}
}
