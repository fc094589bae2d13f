/*
 * Implements a shop entry whose contents are a GameItemList, while the entry itself holds the
 * price, the price promo and the quantity promo. Giving, restoring, item lookup, removal and the
 * ownership and consumability queries all pass straight to that list. Buying first runs a
 * dependency check, which gives one unit virtually into a new VirtualShopSave and adds the base
 * class checks. It then attaches a one-shot handler to the Price's PurchaseCompleted event and
 * asks the Price to spend. When the purchase completes, the handler detaches itself and passes the
 * result on to the entry's own PurchaseCompleted subscribers. The Price setter will not switch to
 * a different price type once a price is set, and it scales virtual prices by PriceRatio.
 */
using System;
using System.Collections.Generic;
using Valbezo.Utils;

namespace Valbezo
{
    public class ConcreteShopEntry : ShopEntry
    {
        private PricePromo _pricePromo = null;

        private GameItemList _gameItems;
        
        /// <summary>
        /// Handlers are attached directly to the item list's event, so the entry keeps no handler
        /// list of its own and they fire whenever the list raises it.
        /// </summary>
        public override event System.Action SomethingHasChanged
        {
            add
            {
                _gameItems.SomethingHasChanged += value;
            }
            remove
            {
                _gameItems.SomethingHasChanged -= value;
            }
        }

        /// <summary>
        /// Backing delegate for PurchaseCompleted; it is raised only from OnPurchaseCompleteEvent,
        /// once per completed Buy.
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

        public ConcreteShopEntry(string name, GameItemList gameItems) : base( name )
        {
            _gameItems = gameItems;
        }
        
        /// <summary>
        /// Hands the quantity to the item list, which applies the given quantity promo. Unlike Buy,
        /// there is no dependency check and no payment; the result is the list's success flag.
        /// </summary>
        public override bool Give(int quantity, QuantityPromo quantityPromo)
        {
            return _gameItems.Give(quantity, quantityPromo);
        }

        /// <summary>
        /// Uses the entry's own QuantityPromo, which may be null when no promo was loaded for this
        /// entry.
        /// </summary>
        public override bool Give(int quantity)
        {
            return _gameItems.Give(quantity, this.QuantityPromo);
        }
        
        /// <summary>
        /// Returns whether the spend was accepted; the final outcome arrives later through
        /// PurchaseCompleted. If dependencies fail, no handler is attached and nothing is spent.
        /// </summary>
        public override bool Buy(PricePromo pricePromo)
        {
            if (DependenciesAreSatisfied())
            {
                // The handler is attached before Spend, so a completion raised during Spend itself
                // is still caught.
                this.Price.PurchaseCompleted += OnPurchaseCompleteEvent;
                return this.Price.Spend(pricePromo); // could then use a method Give
            }

            return false;
        }
        
        /// <summary>
        /// Uses whatever PricePromo is currently set, possibly null.
        /// </summary>
        public override bool Buy()
        {
            return Buy(this.PricePromo);
        }

        /// <summary>
        /// Detaching first makes each Buy forward exactly one completion. Without it, later
        /// purchases on the same Price would reach this entry again and the handlers would pile up.
        /// </summary>
        private void OnPurchaseCompleteEvent(string inAppName, PrivateShopInternalFacade.EPurchaseResult result)
        {
            this.Price.PurchaseCompleted -= OnPurchaseCompleteEvent;
            
            if (_purchaseCompleted != null)
            {
                _purchaseCompleted(inAppName, result);
            }
        }
        
        /// <summary>
        /// Simulates giving one unit into a VirtualShopSave created only for this check, then tests
        /// the list's dependencies against that simulated state together with the entry's own base
        /// dependencies.
        /// </summary>
        public override bool DependenciesAreSatisfied()
        {
            VirtualShopSave save = new VirtualShopSave();
            _gameItems.VirtuallyGive( save, 1, this.QuantityPromo );
            return _gameItems.DependenciesAreVirtuallySatisfied( save ) && base.DependenciesAreSatisfied();
        }

        public override bool HasTag(string tagName)
        {
            return _tags.ContainsKey(tagName);
        }

        public override string GetTagValue(string tagName)
        {
            string tagValue;
            // A missing tag gives null rather than throwing.
            if (_tags.TryGetValue(tagName, out tagValue))
            {
                return tagValue;
            }
            return null;
        }

        [Obsolete("Can't be used anymore")]
        public override GameItemInfoWithinShopEntry GetItemAt(int i)
        {
            return _gameItems[i];
        }

        public override void Restore()
        {
            // Entries whose items are not all non-consumable ignore restore requests.
            if (IsNonConsumableOnly)
            {
                _gameItems.Restore();
            }
        }

        public override GameItem GetGameItem( string name )
        {
            return _gameItems.GetGameItem( name );
        }

        public override bool RemoveGameItem( string name )
        {
            return _gameItems.RemoveItem( name );
        }

        public override bool RemoveGameItem( GameItem item )
        {
            return _gameItems.RemoveItem( item );
        }

        #region properties
        public override ICollection<string> TagValues { get { return _tags.Values; } }
        public override ICollection<string> Tags { get { return _tags.Keys; } }

        public override System.Collections.Generic.ICollection<GameItem> GameItems { get { return _gameItems.Items; } }

        public override bool IsGameItemsOwned { get { return _gameItems.IsOwned; } }

        public override bool IsConsumableOnly { get { return _gameItems.IsConsumableOnly; } }
        
        public override bool IsNonConsumableOnly { get { return _gameItems.IsNonConsumableOnly; } }

        /// <summary>
        /// True only when every item is non-consumable and the list reports them as owned.
        /// </summary>
        public override bool NonConsumableAndOwned { get { return _gameItems.IsNonConsumableOnly && _gameItems.IsOwned; } }

        public override bool ContainsOwnedItemsReducingCost { get { return _gameItems.ContainsOwnedItemsReducingCost; } }


        public override PricePromo PricePromo
        {
            get
            {
                return _pricePromo;
            }
            set
            {
                // In-app entries reject price promos: the error is logged and the previous promo
                // is kept.
                if (!IsShopInApp)
                {
                    _pricePromo = value;
                }
                else
                {
                    ValbezoDebug.LogError("[Shop] Trying to add a price promo on a shop in app");
                }
            }
        }
        
        public override QuantityPromo QuantityPromo
        { get; set; }

        public override Price Price
        {
            get
            {
                return _price;
            }
            set
            {
                // A price is accepted only when none is set yet or when it has the same runtime
                // type as the current one. For example, a VirtualPrice cannot be replaced by an
                // InAppPrice.
                if ((_price != null && _price.GetType() == value.GetType()) || _price == null) // we do not want to allow the change of virtual into other price : it would allow to buy applications for free...
                {
                    _price = value;
                }
                else
                {
                    ValbezoDebug.LogError("[Shop] Trying to assign a price that change the integrity of the entry");
                }
                // Applied on every assignment. A pack whose summed VirtualPrice is 130 with
                // PriceRatio 0.8 stores that price multiplied by 0.8, so PriceRatio has to be set
                // before Price, as ParsePacks does.
                if (_price is VirtualPrice)
                {
                    _price = (_price as VirtualPrice) * PriceRatio;
                }
            }
        }

        public override float PriceRatio
        {
            get
            {
                return _ratio;
            }
            // Only stored here; it takes effect the next time Price is assigned.
            set
            {
                _ratio = value;
            }
        }

        /// <summary>
        /// A promo counts only if it exists and is Activated; a loaded but inactive promo reads as
        /// false.
        /// </summary>
        public override bool HasQuantityPromo { get { return (null != this.QuantityPromo && this.QuantityPromo.Activated); ; } }

        public override bool HasPricePromo { get { return (null != this.PricePromo && this.PricePromo.Activated); } }

        /// <summary>
        /// Reruns the virtual dependency simulation on every read, then asks the Price whether it
        /// can be spent under the current PricePromo.
        /// </summary>
        public override bool CanBeBought {  get {return DependenciesAreSatisfied() && Price.CanBeSpent(PricePromo); } }

        #endregion
    }
}
