/*
 * Builds a scrolling list of promo items from shop entries carrying the _appear tag and handles
 * choosing one item among them. onSwitchMiddle, also reached through Init, filters entries with
 * ShouldBeRemoved, sorts them by the tag's integer value and instantiates one prefab per entry. It
 * fills each item's labels and level bar, marks locked entries and subscribes Refresh to
 * owned-count changes. onSwitchFinishExit destroys the items and removes those subscriptions. With
 * _hasTween, items report presses and selections here, and a 0.1 s cooldown in Update re-enables
 * buttons and tweens after each selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valbezo;
using UnityEngine;


/// <summary>
/// Derived panel specialized for displaying the power ups.
/// </summary>
public class ShopItemCavemenScreen : SerializedPriceEntry
{
    [SerializeField]
    protected UITable _tablePannel;
    [SerializeField]
    private PromoItem _promoItemPrefab;
    [SerializeField]
    private bool _hasTween;

    /// <summary>
    /// False during the cooldown after a selection; Update sets it back to true once
    /// _waitBeforeNewSelection runs out.
    /// </summary>
    private bool _itemSelectable;
    protected List<ShopEntry> _listShopEntries;
    protected List<ShopEntry> _listItemCurrentPower;
    protected EnablePromoItem _currentItem;
    private float _waitBeforeNewSelection = 0.1f;
    /// <summary>
    /// Set by the first accepted ItemHasBeenPressed and cleared by ItemHasBeenSelect, so only one
    /// press counts between selections.
    /// </summary>
    private bool _itemPressed;
    /// <summary>
    /// Name of the entry to open first; empty means the first entry of the sorted list.
    /// </summary>
    private string _itemToOpenFirst = string.Empty;

    public string ItemToOpenFirst
    {
        set
        {
            _itemToOpenFirst = value;
        }
    }

    [SerializeField]
    private string _appear = "AppearInOffersMenu";

    public static event Action OnSwitchShopTab;

    private void OnOffers()
    {
    }

    public bool HasAtLeastOneOffer()
    {
        // True when at least one tagged entry passes the same filter that onSwitchMiddle applies.
        return Valbezo.Shop.Instance.GetShopEntriesWithTag(_appear).Any(shopEntry => !ShouldBeRemoved(shopEntry));
    }

    private void Update()
    {
        // Counts down only while waiting after a selection. At 60 fps the 0.1 s cooldown ends
        // after about six frames, then every tween except the current item's and every button
        // collider are re-enabled.
        if (_hasTween && !_itemSelectable)
        {
            _waitBeforeNewSelection -= Time.deltaTime;

            if (_waitBeforeNewSelection <= 0)
            {
                _itemSelectable = true;
                _waitBeforeNewSelection = 0.1f;
                EnableAllTween(true);
                EnableAllButton(true, null);
            }
        }
    }

    private void onSwitchFinishExit()
    {
        // Clearing the requested item makes the next build default to the first entry.
        _itemToOpenFirst = string.Empty;

        foreach (PromoItem promoItem in GetComponentsInChildren<PromoItem>())
        {
            Destroy(promoItem.gameObject);
        }

        // Unsubscribes with the same IsShopItem test used when subscribing in onSwitchMiddle, so
        // each handler added there is removed; the null check covers an exit before any build.
        for (int i = 0; _listShopEntries != null && i < _listShopEntries.Count; ++i)
        {
            ShopEntry shopEntry = _listShopEntries[i];
            if (shopEntry.IsShopItem)
            {
                Valbezo.Shop.Instance.GetGameItem(shopEntry.Name).OwnedCountHasChanged -= Refresh;
            }
        }

        ExtraOnExit();
    }

    protected virtual void ExtraOnExit()
    {
    }

    protected bool ShouldBeRemoved(ShopEntry shopEntry)
    {
        //Maximum atteind pour le sac, on rend visible de nouveau le sac.
        if (shopEntry.HasTag("Upgrade") && shopEntry.GetTagValue("Upgrade") == "6" && shopEntry.NonConsumableAndOwned)
        {
            return false;
        }

        bool tab = true;
        // Only non-gameplay dependencies can hide an entry; an unmet gameplay dependency keeps it
        // listed and DisplayAvailability shows it locked. Example: an owned entry with Upgrade "3"
        // is removed, and an unowned entry whose non-gameplay dependencies are all met is kept.
        foreach (Dependency dependen in shopEntry.Dependencies)
        {
            if (!dependen.IsGameplayDependency)
            {
                tab = tab && dependen.IsDependencySatisfied();
            }
        }

        return shopEntry.NonConsumableAndOwned || !tab;
    }

    protected void DisplayAvailability(PromoItem promoItem, ShopEntry shopEntry)
    {
        // Locked means a gameplay dependency exists and is not satisfied; with no gameplay
        // dependency the item shows as unlocked.
        Dependency gameplayDependency = shopEntry.FindDependency(dependen => dependen.IsGameplayDependency);

        bool gameplaydependency = gameplayDependency != null && !gameplayDependency.IsDependencySatisfied();

        // We need to find the "Tween" children of a PromoItem.
        foreach (Transform childMain in promoItem.transform)
        {
            if (childMain.name == "Tween")
            {
                // Then, the "LinkOffer" child.
                foreach (Transform childOffers in childMain.transform)
                {
                    if (childOffers.name == "LinkOffer")
                    {
                        NGUITools.SetActive(childOffers.gameObject, gameplaydependency);

                        foreach (Transform childButton in childOffers.transform)
                        {
                            if (childButton.name == "Button_Offers")
                            {
                                childButton.GetComponent<UIButtonMessage>().target = gameObject;
                            }
                        }
                    }
                    else if (childOffers.name == "Label_Desc" && childOffers.GetComponent<UILabelValbezo>() != null
                        && gameplaydependency)
                    {
                        childOffers.GetComponent<UILabelValbezo>().KeyLoc = "ItemLocked_Desc";
                    }
                }
            }
            else if (childMain.name == "Sprite_Lock" && childMain.GetComponent<UISprite>() != null)
            {
                childMain.GetComponent<UISprite>().enabled = gameplaydependency;
            }
        }
    }

    public bool ItemHasBeenPressed(BoxCollider collider)
    {
        // Other item colliders are switched off, so the pressed one is the only one still
        // reacting.
        if (_itemPressed)
            return false;

        _itemPressed = true;
        EnableAllButton(false, collider);
        return true;
    }

    public void ItemHasBeenSelect(EnablePromoItem item)
    {
        if (_itemSelectable)
        {
            // Selecting a different item re-enables the old item's tween, collapses that item and
            // turns off the new item's tween; the first selection, with no current item, skips
            // this.
            if (_currentItem != null && _currentItem != item)
            {
                _currentItem.EnableTween(true);
                _currentItem.DisableItem();
                item.EnableTween(false);
            }

            // Buttons stay off and selection stays blocked until Update's 0.1 s cooldown expires.
            EnableAllButton(false, null);
            _itemSelectable = false;
            _itemPressed = false;
            _currentItem = item;
            _waitBeforeNewSelection = 0.1f;
        }
    }

    public void EnableAllButton(bool enable, BoxCollider colliderToIgnore)
    {
        UIButtonTween[] UIButtonTweenArray = GetComponentsInChildren<UIButtonTween>();
        foreach (UIButtonTween button in UIButtonTweenArray)
        {
            BoxCollider buttonCollider = button.GetComponent<BoxCollider>();
            // A null colliderToIgnore compares unequal to every collider, so each one is changed.
            if (buttonCollider != colliderToIgnore)
            {
                buttonCollider.enabled = enable;
            }
        }
    }

    public void EnableAllTween(bool enable)
    {
        EnablePromoItem[] enablePromoArray = GetComponentsInChildren<EnablePromoItem>();
        foreach (EnablePromoItem promo in enablePromoArray)
        {
            // Disabling applies to every item; enabling skips the current item so it keeps its
            // selected state.
            if (enable == false || promo != _currentItem)
            {
                promo.EnableTween(enable);
            }
        }
    }

    private void onSwitchFinished()
    {
        // After the panel's entry transition, the static event fires and the item chosen in
        // onSwitchMiddle is opened.
        if (_hasTween && _currentItem != null)
        {
            if (OnSwitchShopTab != null)
            {
                OnSwitchShopTab();
            }

            _currentItem.InitFirst();
        }
    }

    protected virtual void ExtraRefresh(GameItem shopItem, int oldCount, int newCount)
    {
    }

    protected void Refresh(GameItem shopItem, int oldCount, int newCount)
    {
        ExtraRefresh(shopItem, oldCount, newCount);
    }

    protected void InitPromoInfo(ShopEntry shopEntry, PromoItem promoItem, string shopEntryName)
    {
        PromoItem.PromoInfo info = new PromoItem.PromoInfo();
        info.shopEntryName = shopEntryName;

        float result;
        // Font sizes come from optional tags parsed with the invariant culture, so "24.5" reads
        // the same on every locale; a missing or unparsable tag gives -1.
        if (!shopEntry.HasTag("TitleFontSize") || !float.TryParse(shopEntry.GetTagValue("TitleFontSize"), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out result))
        {
            result = -1;
        }
        // Label keys are the entry name plus a suffix: an entry named Boost uses Boost_Title,
        // Boost_SubTitle and Boost_Desc.
        info.title = new PromoItem.LabelInfo(shopEntryName + "_Title", result);

        if (!shopEntry.HasTag("SubTitleFontSize") || !float.TryParse(shopEntry.GetTagValue("SubTitleFontSize"), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out result))
        {
            result = -1;
        }
        info.subtitle = new PromoItem.LabelInfo(shopEntryName + "_SubTitle", result);

        if (!shopEntry.HasTag("DescFontSize") || !float.TryParse(shopEntry.GetTagValue("DescFontSize"), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out result))
        {
            result = -1;
        }
        info.description = new PromoItem.LabelInfo(shopEntryName + "_Desc", result);

        float level;

        // The Upgrade tag gives the level for the bar; without a parsable value the level is 0.
        if (!shopEntry.HasTag("Upgrade") || !float.TryParse(shopEntry.GetTagValue("Upgrade"), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out level))
        {
            level = 0f;
        }

        // Each tag whose name starts with OffersMenuSprite adds one extra sprite; values that
        // FromTag turns into null are skipped.
        foreach (string tag in shopEntry.Tags.Where(tag => tag.StartsWith("OffersMenuSprite")))
        {
            var additionalSprite = PromoItem.SpriteInfo.FromTag(shopEntry.GetTagValue(tag));
            if (additionalSprite != null)
            {
                info.additionalSprites.Add(additionalSprite);
            }
        }

        // Same maxed-out test as in ShouldBeRemoved: Upgrade "6" and owned.
        bool levelMax = shopEntry.HasTag("Upgrade") && shopEntry.GetTagValue("Upgrade") == "6" && shopEntry.NonConsumableAndOwned;

        foreach (Transform childPromo in promoItem.transform)
        {
            if (childPromo.name == "Level")
            {
                foreach (Transform childbar in childPromo.transform)
                {
                    if (childbar.name == "Sprite_LevelMax" && childbar.GetComponent<UISprite>() != null)
                    {
                        childbar.gameObject.SetActive(levelMax);
                    }
                    else if (childbar.name == "Label_Max" && childbar.GetComponent<UILabel>() != null)
                    {
                        childbar.gameObject.SetActive(levelMax);
                    }
                    else if (childbar.name == "Sprite_Level_Fill" && childbar.GetComponent<UIFilledSprite>() != null)
                    {
                        if (!levelMax)
                        {
                            // The fill spreads levels over six steps: Upgrade "4" gives (4 - 1) /
                            // 6 = 0.5, level 1 gives an empty bar, and a maxed item is drawn full.
                            childbar.GetComponent<UIFilledSprite>().fillAmount = (level - 1f) / 6f;
                        }
                        else
                        {
                            childbar.GetComponent<UIFilledSprite>().fillAmount = 1f;
                        }
                    }
                }
            }
        }

        // ChangeDescAtLevelMax runs after Init and appends to whatever key the label holds at that
        // point; DisplayAvailability, called later by onSwitchMiddle, can still replace that key
        // with the locked text.
        promoItem.Init(0, 0, info);

        if (levelMax)
        {
            ChangeDescAtLevelMax(promoItem);
        }
    }

    private void ChangeDescAtLevelMax(PromoItem promoItem)
    {
        foreach (Transform childPowerUp in promoItem.transform)
        {
            if (childPowerUp.name == "Tween")
            {
                foreach (Transform childPowerUpText in childPowerUp.transform)
                {
                    if (childPowerUpText.name == "Label_Desc" && childPowerUpText.GetComponent<UILabelValbezo>() != null)
                    {
                        // Appends _Max to the key the label currently holds, so Boost_Desc becomes
                        // Boost_Desc_Max; it stops at the first matching label under each Tween
                        // child.
                        childPowerUpText.GetComponent<UILabelValbezo>().KeyLoc = childPowerUpText.GetComponent<UILabelValbezo>().KeyLoc + "_Max";
                        break;
                    }
                }
            }
        }
    }

    public void Init()
    {
        onSwitchMiddle();
    }

    private void onSwitchMiddle()
    {
        // Without the table or the prefab, no list is built and nothing is subscribed.
        if (_tablePannel == null || _promoItemPrefab == null)
        {
            Debug.LogError("[PromoMenuScreen] You should fill the inspector correctly.");
            return;
        }

        _listItemCurrentPower = new List<ShopEntry>();
        _listShopEntries = Valbezo.Shop.Instance.GetShopEntriesWithTag(_appear).ToList();
        _listShopEntries.RemoveAll(ShouldBeRemoved);
        // Sorts entries in ascending order by the integer value of their _appear tag, with
        // unparsable values after all parsed ones and equal among themselves: values "2", "1" and
        // "x" sort as 1, 2, x.
        _listShopEntries.Sort((x, y) => {
            int xTagAppearInt, yTagAppearInt;
            bool xParsed = Int32.TryParse(x.GetTagValue(_appear), out xTagAppearInt);
            bool yParsed = Int32.TryParse(y.GetTagValue(_appear), out yTagAppearInt);
            if (!xParsed || !yParsed)
            {
                return xParsed == yParsed ? 0 : (xParsed ? -1 : 1);
            }

            return xTagAppearInt < yTagAppearInt ? -1 : (xTagAppearInt == yTagAppearInt ? 0 : 1);
        } );

        for (int i = 0; i < _listShopEntries.Count; ++i)
        {
            ShopEntry shopEntry = _listShopEntries[i];
            if (shopEntry.IsShopItem)
            {
                // Each subscription made here must be matched by the removal in
                // onSwitchFinishExit.
                Valbezo.Shop.Instance.GetGameItem(shopEntry.Name).OwnedCountHasChanged += Refresh;
            }

            PromoItem promoItem = null;
            promoItem = NGUITools.AddChild(_tablePannel.gameObject, _promoItemPrefab.gameObject).GetComponent<PromoItem>();
            promoItem.transform.localPosition = new Vector3(0, 0, 0);
            promoItem.transform.localScale = Vector3.one;
            InitPromoInfo(shopEntry, promoItem, shopEntry.Name);
            ExtraInitPromoInfo(promoItem, shopEntry.Name);

            if (_hasTween)
            {
                // With _hasTween set, the prefab must carry an EnablePromoItem, since the result
                // is used without a null check.
                promoItem.gameObject.GetComponent<EnablePromoItem>().Init(this);
            }
            if (promoItem.GetComponent<DollarPurchaseItem>() != null)
            {
                promoItem.GetComponent<DollarPurchaseItem>().Init(shopEntry.Name);
            }

            // With a requested name, only the entry with that name becomes current; with none, the
            // first sorted entry does. If the requested name is not in the filtered list,
            // _currentItem keeps its previous value.
            bool openFirstItemType = (_itemToOpenFirst != string.Empty && shopEntry.Name == _itemToOpenFirst)
                        || (_itemToOpenFirst == string.Empty && i == 0);
            if (openFirstItemType && _hasTween)
            {
                _currentItem = promoItem.gameObject.GetComponent<EnablePromoItem>();
            }

            DisplayAvailability(promoItem, shopEntry);
        }

        // All drag contents and sliding-panel clipping controllers point at the first
        // UIDraggablePanel under this object, which must exist because its UIPanel is read without
        // a check.
        UIDraggablePanel draggablePanble = GetComponentInChildren<UIDraggablePanel>();

        foreach (UIDragPanelContents dragPanelContent in GetComponentsInChildren<UIDragPanelContents>())
        {
            dragPanelContent.draggablePanel = draggablePanble;
        }

        UIPanel panel = draggablePanble.GetComponent<UIPanel>();

        foreach (UIPanelWithinSlidingPanelClippingController panelWithinSlidingPanel in GetComponentsInChildren<UIPanelWithinSlidingPanelClippingController>())
        {
            panelWithinSlidingPanel.SlidingPanel = panel;
        }

        // Lays out the table once every item has been added.
        _tablePannel.Reposition();
    }

    protected virtual void ExtraInitPromoInfo(PromoItem promoItem, string shopEntry)
    {
    }
}
