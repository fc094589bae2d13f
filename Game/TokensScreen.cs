/*
 * Keeps a token shop screen in step with ownership changes. When a game item's owned count
 * changes, the screen rebuilds its list of entries in that item's TypeName group, moves its
 * Refresh subscriptions to those entries and redraws the current promo item. On exit, every
 * remaining subscription is dropped.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class TokensScreen : ShopItemCavemenScreen
{
    /// <summary>
    /// The changed item is unsubscribed before its group is subscribed again, so if it is re-added
    /// it keeps one Refresh subscription instead of gaining one per change.
    /// </summary>
    protected override void ExtraRefresh(Valbezo.GameItem gameItem, int oldCount, int newCount)
    {
        if (_listItemCurrentPower.Contains(Valbezo.Shop.Instance.GetShopEntry(gameItem.Name)))
        {
            _listItemCurrentPower.Remove(Valbezo.Shop.Instance.GetShopEntry(gameItem.Name));
        }
        gameItem.OwnedCountHasChanged -= new Valbezo.GameItem.OwnedCountHasChangedEvent(Refresh);
        List<Valbezo.ShopEntry> typedEntries = Valbezo.Shop.Instance.GetShopEntriesWithTag("TypeName").ToList<Valbezo.ShopEntry>();
        List<Valbezo.ShopEntry> sameTypeEntries = new List<Valbezo.ShopEntry>();
        for (int i = 0; i < typedEntries.Count; i++)
        {
            // Group membership requires the entry's TypeName value to equal that of the changed
            // item's shop item. An item without the tag matches nothing.
            if (typedEntries[i].HasTag("TypeName") && Valbezo.Shop.Instance.GetShopItem(gameItem.Name).HasTag("TypeName") && typedEntries[i].GetTagValue("TypeName") == Valbezo.Shop.Instance.GetShopItem(gameItem.Name).GetTagValue("TypeName"))
            {
                sameTypeEntries.Add(typedEntries[i]);
            }
        }
        sameTypeEntries.RemoveAll(ShouldBeRemoved);
        for (int j = 0; j < sameTypeEntries.Count; j++)
        {
            Valbezo.ShopEntry shopEntry = sameTypeEntries[j];
            _listItemCurrentPower.Add(sameTypeEntries[j]);
            if (shopEntry.IsShopItem)
            {
                Valbezo.Shop.Instance.GetGameItem(shopEntry.Name).OwnedCountHasChanged += new Valbezo.GameItem.OwnedCountHasChangedEvent(Refresh);
            }
            // Every iteration writes to the same PromoItem, so after the loop it shows the last
            // entry that passed the filter.
            PromoItem item = this._currentItem.gameObject.GetComponent<PromoItem>();
            InitPromoInfo(shopEntry, item, shopEntry.Name);
            DisplayAvailability(item, shopEntry);
        }
    }

    protected override void ExtraOnExit()
    {
        // The null test is part of the loop condition, so a screen whose list was never created
        // exits without doing anything.
        for (int i = 0; _listItemCurrentPower != null && i < _listItemCurrentPower.Count; i++)
        {
            Valbezo.ShopEntry shopEntry = _listItemCurrentPower[i];
            if (shopEntry.IsShopItem)
            {
                Valbezo.Shop.Instance.GetGameItem(shopEntry.Name).OwnedCountHasChanged -= new Valbezo.GameItem.OwnedCountHasChangedEvent(Refresh);
            }
        }
    }
}
