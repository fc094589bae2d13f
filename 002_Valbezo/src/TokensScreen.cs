using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class TokensScreen : ShopItemCavemenScreen
{
    protected override void ExtraRefresh(Valbezo.GameItem gameItem, int oldCount, int newCount)
    {
        if (_listItemCurrentPower.Contains(Valbezo.Shop.Instance.GetShopEntry(gameItem.Name)))
        {
            _listItemCurrentPower.Remove(Valbezo.Shop.Instance.GetShopEntry(gameItem.Name));
        }
        gameItem.OwnedCountHasChanged -= new Valbezo.GameItem.OwnedCountHasChangedEvent(Refresh);
        List<Valbezo.ShopEntry> list = Valbezo.Shop.Instance.GetShopEntriesWithTag("TypeName").ToList<Valbezo.ShopEntry>();
        List<Valbezo.ShopEntry> list2 = new List<Valbezo.ShopEntry>();
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].HasTag("TypeName") && Valbezo.Shop.Instance.GetShopItem(gameItem.Name).HasTag("TypeName") && list[i].GetTagValue("TypeName") == Valbezo.Shop.Instance.GetShopItem(gameItem.Name).GetTagValue("TypeName"))
            {
                list2.Add(list[i]);
            }
        }
        list2.RemoveAll(ShouldBeRemoved);
        for (int j = 0; j < list2.Count; j++)
        {
            Valbezo.ShopEntry shopEntry = list2[j];
            _listItemCurrentPower.Add(list2[j]);
            if (shopEntry.IsShopItem)
            {
                Valbezo.Shop.Instance.GetGameItem(shopEntry.Name).OwnedCountHasChanged += new Valbezo.GameItem.OwnedCountHasChangedEvent(Refresh);
            }
            PromoItem item = this._currentItem.gameObject.GetComponent<PromoItem>();
            InitPromoInfo(shopEntry, item, shopEntry.Name);
            DisplayAvailability(item, shopEntry);
        }
    }

    protected override void ExtraOnExit()
    {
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
