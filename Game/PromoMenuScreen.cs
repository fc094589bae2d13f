/*
 * Builds the offers menu as a horizontal row of promo pages, one for each AppearInOffersMenu shop
 * entry that is still purchasable. onSwitchMiddle filters and orders the entries and creates a
 * PromoItem for each, with localization keys, optional font sizes and sprites read from the
 * entry's tags. It then wires every drag and clipping helper to the menu's draggable panel and
 * rebuilds the page dots. onSwitchStartExit tells the top banner the menu is closing and destroys
 * the pages.
 */
using UnityEngine;
using Valbezo;
using System;
using System.Collections.Generic;
using System.Linq;

public class PromoMenuScreen : MonoBehaviour
{
	[SerializeField]
	private UIGrid _gridPannel;
	[SerializeField]
	private PromoItem _promoItemPrefab;

	[SerializeField]
	private float _promoItemLength = 1300;

	public static bool HasAtLeastOneOffer()
	{
		return Shop.Instance.GetShopEntriesWithTag("AppearInOffersMenu").Any(shopEntry => !ShouldBeRemoved(shopEntry));
	}

	void onSwitchStartExit()
	{
		TopBannerScreenEvents.Instance.SetInPromoMenu(false);
		foreach (PromoItem promoItem in GetComponentsInChildren<PromoItem>())
		{
			Destroy(promoItem.gameObject);
		}
	}

	private static bool ShouldBeRemoved(ShopEntry shopEntry)
	{
		// An entry is dropped when its dependencies are unmet or when it is a non-consumable that
		// is already owned.
		return (!(shopEntry.DependenciesAreSatisfied() && !shopEntry.NonConsumableAndOwned));
	}

	void onSwitchMiddle()
	{
		TopBannerScreenEvents.Instance.SetInPromoMenu(true);

		if (_gridPannel == null || _promoItemPrefab == null)
		{
			Debug.LogError("[PromoMenuScreen] You should fill the inspector correctly.");
			return;
		}
		List<ShopEntry> tagValues = Shop.Instance.GetShopEntriesWithTag("AppearInOffersMenu").ToList();

		tagValues.RemoveAll(ShouldBeRemoved);
		tagValues.Sort((x,y) =>
		{
			int valueForItemX;
			bool parsedX = Int32.TryParse(x.GetTagValue("AppearInOffersMenu"), out valueForItemX);
			int valueForItemY;
			bool parsedY = Int32.TryParse(y.GetTagValue("AppearInOffersMenu"), out valueForItemY);
			// Entries whose tag value is not an integer sort after all numeric ones, and two such
			// entries compare equal.
			if (!parsedX || !parsedY) return parsedX == parsedY ? 0 : (parsedX ? -1 : 1);
			// Numeric tag values sort in ascending order, for example 1, 2, 5.
			return valueForItemX < valueForItemY ? -1 : (valueForItemX == valueForItemY) ? 0 : 1;
		});
		for (int i = 0; i < tagValues.Count; i++)
		{

			ShopEntry shopEntry = tagValues[i];

			PromoItem newPromoItem = NGUITools.AddChild(_gridPannel.gameObject, _promoItemPrefab.gameObject).GetComponent<PromoItem>();
			// Pages are laid out _promoItemLength apart; with 1300, the third page sits at x =
			// 2600.
			newPromoItem.transform.localPosition = new Vector3(i * _promoItemLength, 0, 0);
			newPromoItem.transform.localScale = Vector3.one;

			string shopEntryName = shopEntry.Name;
			PromoItem.PromoInfo promoInfo = new PromoItem.PromoInfo();

			float fontSize;
			// Load data from shopEntry
			promoInfo.shopEntryName = shopEntryName;

			// A missing or unparsable size becomes -1, and parsing uses the invariant culture so
			// "24.5" reads the same under any device locale.
			if (!(shopEntry.HasTag("TitleFontSize") && float.TryParse(shopEntry.GetTagValue("TitleFontSize"), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out fontSize)))
				fontSize = -1;
			promoInfo.title = new PromoItem.LabelInfo(shopEntryName + "_Title", fontSize);

			if (!(shopEntry.HasTag("SubTitleFontSize") && float.TryParse(shopEntry.GetTagValue("SubTitleFontSize"), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out fontSize)))
				fontSize = -1;
			promoInfo.subtitle = new PromoItem.LabelInfo(shopEntryName + "_SubTitle", fontSize);

			if (!(shopEntry.HasTag("DescFontSize") && float.TryParse(shopEntry.GetTagValue("DescFontSize"), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out fontSize)))
				fontSize = -1;
			promoInfo.description = new PromoItem.LabelInfo(shopEntryName + "_Desc", fontSize);

			// Every tag starting with OffersMenuSprite contributes a sprite, and tags that FromTag
			// turns into null are skipped.
			foreach (PromoItem.SpriteInfo spriteInfo in shopEntry.Tags
                .Where(tag => tag.StartsWith("OffersMenuSprite"))
                .Select(tag => PromoItem.SpriteInfo.FromTag(shopEntry.GetTagValue(tag))))
			{
				if (spriteInfo != null)
					promoInfo.additionalSprites.Add(spriteInfo);
			}

			// Pages get 1-based indices along with the total page count.
			newPromoItem.Init(i + 1, tagValues.Count, promoInfo);
		}
		UIDraggablePanel draggablePanel = GetComponentInChildren<UIDraggablePanel>();

		foreach (UIDragPanelContents dragPannelContent in GetComponentsInChildren<UIDragPanelContents>())
		{
			dragPannelContent.draggablePanel = draggablePanel;
		}
		UIPanel panel = draggablePanel.GetComponent<UIPanel>();
		foreach (UIPanelWithinSlidingPanelClippingController withinSlidingPanelClippingController in GetComponentsInChildren<UIPanelWithinSlidingPanelClippingController>())
		{
			withinSlidingPanelClippingController.SlidingPanel = panel;
		}

		// This runs after all pages are added, so the page dots are rebuilt from the new pages.
		GetComponentInChildren<SlidingPanelPagedButtons>().Refresh();
	}
}
