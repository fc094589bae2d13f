/*
 * Drives the buy widget for one shop entry. On Start, Init collects child labels, the buy button
 * and containers by name, then binds the entry through ShopEntryName, which subscribes to the
 * entry's change event so Refresh reruns on every change. Refresh decides which price containers
 * and badges are visible and writes the price, owned-count and promo texts from the entry and
 * _quantity. OnBuyButtonClick either buys the entry _quantity times and notifies BuyingListener
 * components, or raises one of the static popup events. The Quantity and ShopEntryName setters
 * refresh only after Start has set _alreadyStart.
 */
using UnityEngine;
using Valbezo;
using System.Linq;

public class SerializedPriceEntry : MonoBehaviour
{
    [SerializeField]
    string _shopEntryName = string.Empty;

    /// <summary>
    /// When false, a missing entry is logged only as information, and Refresh hides the widget
    /// instead of reporting an error.
    /// </summary>
    [SerializeField]
    bool _shopEntryShouldExist = true;
    public bool ShopEntryShouldExist
    {
        get
        {
            return _shopEntryShouldExist;
        }
        set
        {
            _shopEntryShouldExist = value;
        }
    }

    /// <summary>
    /// The Quantity setter ignores values below 1 but still refreshes.
    /// </summary>
    [SerializeField]
    int _quantity = 1;

    /// <summary>
    /// These child references are found by name in Init. Any of them may stay null, and Refresh
    /// checks each one before use.
    /// </summary>
    UILabelValbezo _normalPrice;

    UILabelValbezo _promotedOldPrice;
    UILabelValbezo _promotedNewPrice;
    UILabelValbezo _promoLabel;

    UILabelValbezo _ownedCountLabel;

    UIButton _buyButton;
    UISprite _dollarsSprite;

    GameObject _normalPriceContainer;
    GameObject _promotedPriceContainer;
    GameObject _promotedBadge;
    GameObject _partiallyOwnedBadge;

    Valbezo.ShopEntry _entry;

    /// <summary>
    /// The events are static, so each subscriber receives popups raised by every instance.
    /// </summary>
    [System.Obsolete("Use needNewCoinsPopup")]
    static public event System.Action<int, int> needCoinsPopup;
    static public event System.Action<Valbezo.VirtualPrice, Valbezo.VirtualPrice> needNewCoinsPopup;
    static public event System.Action needNoShopPopup;
    static public event System.Action needShopBusyPopup;
    static public event System.Action<Valbezo.PrivateShopInternalFacade.EPurchaseResult> needShopResultPopup;

    /// <summary>
    /// Set after the first Init. It stops the setters from refreshing before the child references
    /// exist.
    /// </summary>
    bool _alreadyStart = false;

    static readonly string _2For1KeyLoc = "Menu_Sale2For1";
    static readonly string _promoKeyLoc = "Menu_SalePriceReduced";

    [System.Obsolete("Use the interface IBuyingListener on a component, and add this component in the same game object")]
    protected virtual void ExtraBuyButtonClick()
    {
    
    }

    public string ShopEntryName
    {
        get { return _shopEntryName; }
        // The handler on the previous entry is removed first; otherwise that entry's changes would
        // keep refreshing this widget. An empty or unknown name leaves _entry null.
        set
        {
            if (_entry != null)
            {
                _entry.SomethingHasChanged -= SomethingHasChanged;
            }

            _shopEntryName = value;
            _entry = Shop.Instance.GetShopEntry(_shopEntryName);

            if (_entry != null)
            {
                _entry.SomethingHasChanged += SomethingHasChanged;
            }
            else if (_shopEntryShouldExist)
            {
                ValbezoDebug.LogError("[SerializedPriceEntry] \"" + _shopEntryName + "\" is not an entry of the shop!");
            }

            if (_alreadyStart)
            {
                Refresh();
            }
        }
    }

    public int Quantity
    {
        get { return _quantity; }
        set
        {
            if (value >= 1)
                _quantity = value;

            if (_alreadyStart)
            {
                Refresh();
            }
        }
    }
    public ShopEntry ShopEntry
    {
        get { return _entry; }
        // Assigning null binds the empty name, which leaves _entry null.
        set { ShopEntryName = value != null ? value.Name : string.Empty; }
    }

    void Start()
    {
        Init();
        _alreadyStart = true;
    }

    /// <summary>
    /// The first call behaves like Start. Later calls only refresh.
    /// </summary>
    public void ReInit()
    {
        if (!_alreadyStart)
        {
            Init();
            _alreadyStart = true;
        }
        else
        {
            Refresh();
        }
    }

    /// <summary>
    /// While Init runs, _alreadyStart is still false, so re-assigning ShopEntryName performs the
    /// lookup and subscription without refreshing. Refresh is then called once at the end.
    /// </summary>
    void Init()
    {
        if (_alreadyStart)
            return;

        foreach (UILabelValbezo label in GetComponentsInChildren<UILabelValbezo>())
        {
            if (label.name.Equals("Label_NormalPrice"))
            {
                _normalPrice = label;
            }
            else if (label.name.Equals("Label_Promo_OldPrice"))
            {
                _promotedOldPrice = label;
            }
            else if (label.name.Equals("Label_Promo_NewPrice"))
            {
                _promotedNewPrice = label;
            }
            else if (label.name.Equals("Label_Promo_Badge"))
            {
                _promoLabel = label;
            }
            else if (label.name.Equals("Label_Availability"))
            {
                _ownedCountLabel = label;
            }
        }

        _buyButton = GetComponentsInChildren<UIButton>().FirstOrDefault(button => button.name.Equals("Button_Buy"));

        _dollarsSprite = GetComponentsInChildren<UISprite>().FirstOrDefault(sprite => sprite.name.Equals("Sprite_Dollar"));

        Transform partiallyOwnedBadge = transform.Find("PartiallyOwnedBadge");
        _partiallyOwnedBadge = partiallyOwnedBadge != null ? partiallyOwnedBadge.gameObject : null;

        // Each container is the parent object of its price label, and the promo badge is the
        // parent of the promo label.
        _normalPriceContainer = _normalPrice != null ? _normalPrice.transform.parent.gameObject : null;
        _promotedPriceContainer = _promotedNewPrice != null ? _promotedNewPrice.transform.parent.gameObject : null;
        _promotedBadge = _promoLabel != null ? _promoLabel.transform.parent.gameObject : null;

        if (_shopEntryName != null && _shopEntryName != string.Empty)
            ShopEntryName = _shopEntryName;

        // When the entry is required but missing, the setter has already logged the error and the
        // widget is left untouched.
        if (_entry != null || !_shopEntryShouldExist)
            Refresh();
    }

    void Refresh()
    {
        // With no entry, the buy button, badge, containers and dollar sprite are hidden, so
        // nothing can be bought.
        if (_entry == null)
        {
            if (_shopEntryShouldExist)
            {
                ValbezoDebug.LogError("[SerializedPriceEntry] shop entry is null!!!");
            }
            else
            {
                ValbezoDebug.Log("[SerializedPriceEntry] shop entry is null. But the shop entry may not exist");
            }

            if (_buyButton != null)
                NGUITools.SetActive(_buyButton.gameObject, false);
            if (_promotedBadge != null)
                NGUITools.SetActive(_promotedBadge, false);
            if (_normalPriceContainer != null)
                NGUITools.SetActive(_normalPriceContainer, false);
            if (_promotedPriceContainer != null)
                NGUITools.SetActive(_promotedPriceContainer, false);
            if (_dollarsSprite != null)
                NGUITools.SetActive(_dollarsSprite.gameObject, false);                

            return;
        }

        bool isShopItem = _entry.IsShopItem;
        // True only when the price is a VirtualPrice, whatever the item count.
        bool isMultipleBuyAndPriceIsInGold = _entry.Price is VirtualPrice;
        bool isMultipleBuy = _entry.ItemCount > 1;

        bool dependenciesSatisfied = _entry.DependenciesAreSatisfied();
        // An entry is available when it is not an owned non-consumable and its dependencies are
        // met.
        bool entryIsAvailable = !_entry.NonConsumableAndOwned && dependenciesSatisfied;
        bool anyOwnedItemThatReduceCost = isMultipleBuy && isMultipleBuyAndPriceIsInGold && _entry.ContainsOwnedItemsReducingCost;

        // Prices that are not VirtualPrice are forced to a quantity of 1.
        if (!isMultipleBuyAndPriceIsInGold && _quantity != 1)
        {
            ValbezoDebug.LogError("[SerializedPriceEntry] Trying to buy multiple inapps ! Forcing quantity to 1.");
            _quantity = 1;
        }

        // A quantity promo halves the quantity and rounds up: 5 becomes 3, and 1 stays 1.
        if (_entry.HasQuantityPromo)
            _quantity = (int)System.Math.Ceiling(_quantity / 2.0);

        if (_buyButton != null)
            NGUITools.SetActive(_buyButton.gameObject, entryIsAvailable);
        if (_promotedBadge != null)
            NGUITools.SetActive(_promotedBadge, _entry.HasPromo && entryIsAvailable);
        if (_partiallyOwnedBadge != null)
            NGUITools.SetActive(_partiallyOwnedBadge, anyOwnedItemThatReduceCost && entryIsAvailable);
        if (_dollarsSprite != null)
            NGUITools.SetActive(_dollarsSprite.gameObject, entryIsAvailable && isMultipleBuyAndPriceIsInGold);
        
        bool hasPricePromo = isMultipleBuyAndPriceIsInGold && _entry.HasPricePromo;

        // With both containers, the promoted one is shown when a price promo or owned items lower
        // the cost; otherwise the normal one is shown. Both are hidden when the entry is
        // unavailable.
        if (_normalPriceContainer != null && _promotedPriceContainer != null)
        {
            NGUITools.SetActive(_normalPriceContainer, !anyOwnedItemThatReduceCost && !hasPricePromo && entryIsAvailable);
            NGUITools.SetActive(_promotedPriceContainer, (anyOwnedItemThatReduceCost || hasPricePromo) && entryIsAvailable);
        }
        else if (_normalPriceContainer != null)
        {
            if (hasPricePromo)
                ValbezoDebug.LogError("[SerializedPriceEntry] Has Price Promo but only normal price container is available!");
            NGUITools.SetActive(_normalPriceContainer, entryIsAvailable);
        }

        //Texts are updated if not-null
        if (_normalPrice != null)
        {
            _normalPrice.KeyLoc = string.Empty;
            // A virtual price is multiplied by the quantity before the promo is applied. For
            // example, a unit price of 50 with quantity 2 is displayed as a total of 100 before
            // the promo.
            if (_entry.Price as VirtualPrice != null)
            {
                var virtualPrice = _entry.Price as VirtualPrice;
                VirtualPrice totalPrice = virtualPrice * _quantity;
                _normalPrice.text = totalPrice.DisplayedPrice(_entry.PricePromo);
            }
            else
            {
                _normalPrice.text = _entry.Price.DisplayedPrice(_entry.PricePromo);
            }
        }
        if (_promotedNewPrice != null && isMultipleBuyAndPriceIsInGold)
        {
            _promotedNewPrice.KeyLoc = string.Empty;
            if (_entry.Price as VirtualPrice != null)
            {
                VirtualPrice totalPrice = (_entry.Price as VirtualPrice) * _quantity;
                _promotedNewPrice.text = totalPrice.DisplayedPrice(_entry.PricePromo);
            }
            else
            {
                _promotedNewPrice.text = _entry.Price.DisplayedPrice(_entry.PricePromo);
            }
        }
        if (_promotedOldPrice != null && isMultipleBuyAndPriceIsInGold)
        {
            _promotedOldPrice.KeyLoc = string.Empty;
            // Displaying with a null promo gives the undiscounted total, which is shown as the
            // struck-out old price.
            _promotedOldPrice.text = ((_entry.Price as VirtualPrice) * _quantity).DisplayedPrice(null);
        }

        // The owned count is shown only for consumable shop items. The count replaces "@Number@"
        // in the localised text.
        if (_ownedCountLabel != null && isShopItem && Shop.Instance.GetGameItem(_entry.Name).Consumable)
        {
            NGUITools.SetActive(_ownedCountLabel.gameObject, true);
            _ownedCountLabel.KeyLoc = string.Empty;
            _ownedCountLabel.text = ValbezoLocManager.GetLocalisation("Menu_OwnedCount").Replace("@Number@", Shop.Instance.GetGameItem(_entry.Name).OwnedCount.ToString());

        }
        else if (_ownedCountLabel != null)
        {
            NGUITools.SetActive(_ownedCountLabel.gameObject, false);
        }

        if (_promoLabel != null && _entry.HasPromo)
        {
            if (_entry.HasQuantityPromo)
            {
                // The exact type is compared, so subclasses of the known promos fall to the
                // unknown branch.
                if (_entry.QuantityPromo.GetType() == typeof(TwoForOneQuantityPromo))
                {
                    _promoLabel.KeyLoc = _2For1KeyLoc;
                }
                else
                {
                    ValbezoDebug.LogError("[SerializedPriceEntry] Unknown quantity promo type! " + _entry.QuantityPromo.GetType());
                    _promoLabel.KeyLoc = string.Empty;
                    _promoLabel.text = "Unknown qtty Promo!";
                }
            }
            else if (_entry.PricePromo != null)
            {
                if (_entry.PricePromo.GetType() == typeof(ReplacingPricePromo))
                {
                    _promoLabel.KeyLoc = _promoKeyLoc;
                }
                else if (_entry.PricePromo.GetType() == typeof(PercentagePricePromo))
                {
                    _promoLabel.KeyLoc = string.Empty;
                    // The percentage is rounded to the nearest integer: a reduction of 24.6 shows
                    // "-25%".
                    _promoLabel.text = "-" + Mathf.RoundToInt(((PercentagePricePromo)_entry.PricePromo).ReductionPercentage).ToString() + "%";
                }
                else
                {
                    ValbezoDebug.LogError("[SerializedPriceEntry] Unknown promo type! " + _entry.PricePromo.GetType());
                    _promoLabel.KeyLoc = string.Empty;
                    _promoLabel.text = "Unknown price Promo!";
                }
            }
            else
            {
                ValbezoDebug.LogError("[SerializedPriceEntry] Unknown promo type! " + _entry.PricePromo.GetType());
                _promoLabel.KeyLoc = string.Empty;
                _promoLabel.text = "Unknown Promo!";
            }
        }
    }

    void SomethingHasChanged()
    {
        Refresh();
    }

    void OnBuyButtonClick()
    {
        // Every failure branch runs in the same order: dependencies, ownership, money, virtual
        // price, shop disabled, then shop busy. The first matching cause decides the log message
        // and the popup.
        if ((_entry.CanBeBought == false) ||
            (_entry.Price is VirtualPrice && !_entry.PlayerHasEnoughMoney(_quantity)))
        {
            if (_entry.DependenciesAreSatisfied() == false)
            {
                ValbezoDebug.LogError("[SerializedPriceEntry] Should not be here, all dependencies should be satisfied.");
            }
            else if (_entry.NonConsumableAndOwned)
            {
                ValbezoDebug.LogError("[SerializedPriceEntry] Should not be here, should not be owned.");
            }
            else if (_entry.Price is VirtualPrice && !_entry.PlayerHasEnoughMoney(_quantity))
            {
                //NOT ENOUGH MONEY
                if (SerializedPriceEntry.needCoinsPopup != null)
                {
                    // The missing amount is computed per currency. A total of 100 coins with 60
                    // owned gives 60 - 100 = -40, so 40 is recorded as missing.
                    VirtualPrice totalPrice = (_entry.Price as VirtualPrice) * _quantity;

                    VirtualPrice missingPrice = new VirtualPrice(null);
                    foreach (var priceDesc in totalPrice.GetPriceDescription(_entry.PricePromo))
                    {
                        int moneyIndex = Shop.Instance.GetMoneyIndex(priceDesc.Key);
                        int money = Shop.Instance.GetCurrentMoney(moneyIndex);
                        int missing = money - priceDesc.Value;
                        if (missing < 0)
                            missingPrice.AddConsumable(priceDesc.Key, priceDesc.Value - money);
                    }

                    if (SerializedPriceEntry.needCoinsPopup != null)
                    {
                        // The older event receives counts only for the main money currency; the
                        // newer one receives the full price descriptions.
                        SerializedPriceEntry.needCoinsPopup(totalPrice.GetCountForConsumable(Shop.Instance.MoneyName), missingPrice.GetCountForConsumable(Shop.Instance.MoneyName));
                    }
                    if (SerializedPriceEntry.needNewCoinsPopup != null)
                    {
                        SerializedPriceEntry.needNewCoinsPopup(totalPrice, missingPrice);
                    }
                }
                ValbezoDebug.Log("[SerializePriceEntry] Not enought money !");
            }
            else if (_entry.Price is VirtualPrice)
            {
                //NO INAPPS
                ValbezoDebug.LogError("[SerializedPriceEntry] Should not be here : Player has enough money and dependencies are satisfied but cannot be bought?" + (_entry.IsShopItem ? " Is the item buyable? : " + _entry.CanBeBought : " Is it a pack? : " + _entry.IsShopPack));
            }
            else if (_entry.IsShopInApp && !PrivateShopInternalFacade.Instance.Enabled)
            {
                if (SerializedPriceEntry.needNoShopPopup != null)
                {
                    SerializedPriceEntry.needNoShopPopup();
                }
                ValbezoDebug.LogError("[SerializedPriceEntry] Shop not implemented...");
            }
            else if (_entry.IsShopInApp && PrivateShopInternalFacade.Instance.Buying)
            {
                if (SerializedPriceEntry.needShopBusyPopup != null)
                {
                    SerializedPriceEntry.needShopBusyPopup();
                }
                ValbezoDebug.LogError("[SerializedPriceEntry] Shop is busy...");
            }
            else
            {
                ValbezoDebug.LogError("[SerializedPriceEntry] No more ideas here...");
            }
        }
        else
        {
            // Subscribing before Buy lets the result of an in-app purchase reach
            // InAppPurchaseCompleteEvent.
            if (_entry.IsShopInApp)
                _entry.PurchaseCompleted += InAppPurchaseCompleteEvent;

            bool allSuccess = true;
            // Buy is called once per unit and stops at the first failure. Listeners and
            // ExtraBuyButtonClick run only when every call succeeds.
            for (int i = 0; i < _quantity; i++)
            {
                if (!_entry.Buy())
                {
                    allSuccess = false;
                    ValbezoDebug.LogError("[SerializedPriceEntry] Should not be here : The shop indicates the entry can be bought but buying it returns false...");
                    break;
                }
            }

            if(allSuccess)
            {
                // Only BuyingListener components on this same GameObject are notified.
                BuyingListener[] listeners = GetComponents<BuyingListener>();

                foreach(var l in listeners)
                {
                    l.OnBuySuccess(_entry);
                }

                ExtraBuyButtonClick();
            }
            
        }
    }


   
    void InAppPurchaseCompleteEvent(string inappName, PrivateShopInternalFacade.EPurchaseResult ePurchaseResult)
    {
        // The handler is removed from the in-app entry found by the reported name, so each
        // subscription fires at most once.
        Shop.Instance.GetShopInApp(inappName).PurchaseCompleted -= InAppPurchaseCompleteEvent;

        if (SerializedPriceEntry.needShopResultPopup != null)
        {
            SerializedPriceEntry.needShopResultPopup(ePurchaseResult);
        }
    }
}
