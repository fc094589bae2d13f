/*
 * Builds the offers screen as a scrollable table of shop entries. On switch-in, onSwitchMiddle
 * shows the coin count, subscribes to money changes and adds a restore item when in-app purchases
 * can be restored. It then takes every shop entry tagged with _appear, drops those ShouldBeRemoved
 * rejects and sorts the rest by the tag's integer value. One PromoItem is created per entry,
 * filled by InitPromoInfo from the entry's tags. onSwitchFinishExit unsubscribes from money
 * changes and destroys the created items, so each visit rebuilds from current shop state.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class OffersCavemenScreen : MonoBehaviour
{
    [SerializeField]
    private UIPanel _mainMenu = null;

    // elements
    [SerializeField]
    private UITable _tablePannel = null;
    [SerializeField]
    private UIDraggablePanel _dragPannel = null;
    [SerializeField]
    private PromoItem _promoItemPrefab = null;

	[SerializeField]
	private GameObject _restoreItemPrefab = null;
	/// <summary>
	/// The instance added for this visit, or null when restoring is not available; kept so
	/// onSwitchFinishExit can destroy it.
	/// </summary>
	private RestoreItem _restoreItem = null;

	[SerializeField]
	private UILabel _labelMoney = null;

    [SerializeField]
    private string _appear = "AppearInOffersMenu";

    private List<Valbezo.ShopEntry> _listShopEntries;

    public void OnBack()
    {
        NavigationManager.LaunchSwitchStatic(this.gameObject.GetComponent<UIPanel>(), _mainMenu, ETransitionType.FromLeft);
    }

    /// <summary>
    /// True when an entry should be left out. Owned non-consumables and entries with unmet
    /// dependencies are dropped. The exception is an owned entry whose Upgrade tag is 6, which
    /// stays even when its dependencies are unmet.
    /// </summary>
    private bool ShouldBeRemoved(Valbezo.ShopEntry shopEntry)
    {
        //	if upgrade 6, don't remove
        if (shopEntry.HasTag("Upgrade") && shopEntry.GetTagValue("Upgrade") == "6")
        {
            //if already bought, don't remove it (for READ MORE)
            if (shopEntry.NonConsumableAndOwned)
            {
                return false;
            }
        }

        //	else, basic rules
        return shopEntry.NonConsumableAndOwned || !shopEntry.DependenciesAreSatisfied();
    }

    private void InitPromoInfo(Valbezo.ShopEntry shopEntry, PromoItem promoItem, string shopEntryName)
    {
        PromoItem.PromoInfo promoInfo = new PromoItem.PromoInfo();

        promoInfo.shopEntryName = shopEntryName;

        float fontSize;

        // A font size comes from an optional tag, parsed with the invariant culture so a value
        // like 1.5 reads the same in every locale. A missing or unparsable tag gives −1.
        if (!shopEntry.HasTag("TitleFontSize") || !float.TryParse(shopEntry.GetTagValue("TitleFontSize"), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out fontSize))
            fontSize = -1f;
        // The title, subtitle and description are localization keys made from the entry name plus
        // _Title, _SubTitle or _Desc.
        promoInfo.title = new PromoItem.LabelInfo(shopEntryName + "_Title", fontSize);

        if (!shopEntry.HasTag("SubTitleFontSize") || !float.TryParse(shopEntry.GetTagValue("SubTitleFontSize"), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out fontSize))
            fontSize = -1f;
        promoInfo.subtitle = new PromoItem.LabelInfo(shopEntryName + "_SubTitle", fontSize);

        if (!shopEntry.HasTag("DescFontSize") || !float.TryParse(shopEntry.GetTagValue("DescFontSize"), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out fontSize))
            fontSize = -1f;
        promoInfo.description = new PromoItem.LabelInfo(shopEntryName + "_Desc", fontSize);

        // Get sprites to add
        foreach (string tagIcon in shopEntry.Tags.Where((tag) =>
        {
            // Every tag whose name starts with OffersMenuSprite adds a sprite; a tag value that
            // FromTag cannot turn into a sprite is skipped.
            return tag.StartsWith("OffersMenuSprite");
        }))
        {
            PromoItem.SpriteInfo spriteInfo = PromoItem.SpriteInfo.FromTag(shopEntry.GetTagValue(tagIcon));
            if (spriteInfo != null)
            {
                promoInfo.additionalSprites.Add(spriteInfo);
            }
        }

        promoItem.Init(0, 0, promoInfo);
    }

    void onSwitchFinishExit()
    {
		//unregister to money event
		Valbezo.Shop.Instance.moneyHasChangedEvent -= MoneyTotalHasChanged;
		
		// clear the panel
        foreach (PromoItem old in GetComponentsInChildren<PromoItem>())
        {
            Destroy(old.gameObject);
        }

		if (_restoreItem != null)
		{
			Destroy(_restoreItem.gameObject);
		}
    }

    void onSwitchMiddle()
    {
		//set Coins
		_labelMoney.text = Valbezo.Shop.Instance.CurrentMoney.ToString();

		//register to money event
		Valbezo.Shop.Instance.moneyHasChangedEvent += MoneyTotalHasChanged;
		
		//stop if the inspector references are missing
		if (_tablePannel == null || _promoItemPrefab == null)
		{
            Debug.LogError("[PromoMenuScreen] You should fill the inspector correctly.");
			return;
		}

		_restoreItem = null;

		if (Valbezo.Shop.Instance.InAppsCanBeRestored)
		{
			// The restore item is added before the promo items, so it is the first child of the
			// table.
			_restoreItem = NGUITools.AddChild(_tablePannel.gameObject, _restoreItemPrefab.gameObject).GetComponent<RestoreItem>();
		}

		// populate the list with game items
        _listShopEntries = Valbezo.Shop.Instance.GetShopEntriesWithTag(_appear).ToList();

        // Filtering happens on a list copy, so the shop's own entries are untouched.
        _listShopEntries.RemoveAll(ShouldBeRemoved);

        _listShopEntries.Sort((x, y) =>
        {
            int xvalue = -1;
            int yvalue = -1;

            // Sorts by tag value, lowest first, with unparsable values placed after all numbers.
            // For example, values 2, x and 1 end up ordered 1, 2, x.
            if (!int.TryParse(x.GetTagValue(_appear), out xvalue))
                return int.TryParse(y.GetTagValue(_appear), out yvalue) ? 1 : 0;
            if (!int.TryParse(y.GetTagValue(_appear), out yvalue))
                return -1;

            if (xvalue < yvalue)
                return -1;
            else if (xvalue == yvalue)
                return 0;
            else
                return 1;
        });

        // Adds to panel
        for (int i = 0; i < _listShopEntries.Count; i++)
        {
            var current = _listShopEntries[i];

            PromoItem obj = null;
            obj = NGUITools.AddChild(_tablePannel.gameObject, _promoItemPrefab.gameObject).GetComponent<PromoItem>();
            obj.transform.localPosition = new Vector3(0, 0, 0);
            obj.transform.localScale = Vector3.one;
            InitPromoInfo(current, obj, current.Name);
        }

        // Bind panel within the panel
        UIDraggablePanel slidingPanel = GetComponentInChildren<UIDraggablePanel>();
        // All drag contents are bound to the inspector's _dragPannel; the UIDraggablePanel found
        // above is used only for its UIPanel in the clipping loop.
        foreach (UIDragPanelContents draggableContent in GetComponentsInChildren<UIDragPanelContents>())
        {
            draggableContent.draggablePanel = _dragPannel;
        }

        UIPanel sliddingPanel = slidingPanel.GetComponent<UIPanel>();
        // Each clipping controller gets the sliding panel, so promo items are clipped against the
        // scroll view.
        foreach (UIPanelWithinSlidingPanelClippingController clipping in GetComponentsInChildren<UIPanelWithinSlidingPanelClippingController>())
        {
            clipping.SlidingPanel = sliddingPanel;
        }

        _tablePannel.Reposition();
    }

	public void MoneyTotalHasChanged(int newMoney)
	{
		// Called through moneyHasChangedEvent while the screen is active, so the coin label
		// follows purchases made from here.
		_labelMoney.text = newMoney.ToString();
	}

	public void GetMoreCoins()
	{
		CoinsPopupManager.DisplayCoinsPopup();
	}
}
