/*
 * Defines an abstract price that can be checked, spent and displayed with an optional promo; the
 * parameterless overloads pass null. InAppPrice delegates everything to the purchase facade. Spend
 * checks that the facade is enabled and idle, subscribes to its completion, and starts the
 * purchase. The completion handler unsubscribes and forwards the result to this price's
 * PurchaseCompleted.
 */
using UnityEngine;

namespace Valbezo
{
    public abstract class Price
    {
        public PrivateShopInternalFacade.PurchaseCompleteEvent PurchaseCompleted;
        protected string _entryName;
        public abstract bool Spend(PricePromo promo);
        public bool Spend()
        {
            return Spend(null);
        }
        public abstract bool CanBeSpent(PricePromo promo);

        public bool CanBeSpent()
        {
            return CanBeSpent(null);
        }
        public abstract string DisplayedPrice(PricePromo promo);
       
        public Price(string entryName)
        {
            _entryName = entryName;
        }
    }

    public class InAppPrice : Price
    {

        public InAppPrice(string entryName) : base(entryName)
        { }

        public override bool Spend(PricePromo promo)
        {
            // A failure is reported both through PurchaseCompleted with FAILED and through the
            // false return.
            if (!CanBeSpent())
            { 
                ValbezoDebug.Log("[Shop] Could not buy inapp!");

                if (PurchaseCompleted != null)
                    PurchaseCompleted(_entryName, PrivateShopInternalFacade.EPurchaseResult.FAILED);
            
                return false;
            }

            // The handler is subscribed before BuyItem, so a completion raised during that call is
            // still received.
            PrivateShopInternalFacade.Instance.PurchaseCompleted += OnPurchaseCompleted;
            return PrivateShopInternalFacade.Instance.BuyItem(_entryName);
        }

        public override bool CanBeSpent(PricePromo promo)
        {
            if (promo != null)
                ValbezoDebug.LogWarning("[Shop] trying to use a price promo on an InAppPrice");

            return PrivateShopInternalFacade.Instance.Enabled && !PrivateShopInternalFacade.Instance.Buying;
        }
        void OnPurchaseCompleted(string inAppName, PrivateShopInternalFacade.EPurchaseResult result)
        {
            PrivateShopInternalFacade.Instance.PurchaseCompleted -= OnPurchaseCompleted;
            if(PurchaseCompleted != null)
                PurchaseCompleted(inAppName, result);
        }

        public override string DisplayedPrice(PricePromo promo)
        {
            return PrivateShopInternalFacade.Instance.GetItemPriceAsString(_entryName);
        }
    }
}
