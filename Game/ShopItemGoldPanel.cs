/*
 * Lists real-money purchase items for entries tagged AppearInGoldMenu. onSwitchMiddle filters and
 * sorts the entries, instantiates one DollarPurchaseItem per entry and wires the scroll and
 * clipping components, and onSwitchFinishExit destroys the items again. Unlike the promo list, it
 * keeps no selection state and subscribes to no shop events.
 */
using System;
using System.Linq;
using UnityEngine;
/// <summary>
/// Derived panel specialized for displaying dollar items.
/// </summary>
public class ShopItemGoldPanel : MonoBehaviour
{
    [SerializeField]
    private DollarPurchaseItem _inappItemPrefab;
    [SerializeField]
    private UITable _tablePannel;

    private string _appear = "AppearInGoldMenu";

    public bool HasAtLeastOneOffer()
    {
        return Valbezo.Shop.Instance.GetShopEntriesWithTag(_appear).Any(shopEntry => !ShouldBeRemoved(shopEntry));
    }

    private void onSwitchFinishExit()
    {
        // Clears the items built by onSwitchMiddle so the next build starts from an empty table.
        foreach (DollarPurchaseItem dollarPurchase in GetComponentsInChildren<DollarPurchaseItem>())
        {
            Destroy(dollarPurchase.gameObject);
        }
    }

    private static bool ShouldBeRemoved(Valbezo.ShopEntry shopEntry)
    {
        // Any unsatisfied dependency hides the entry, gameplay or not, and so does an owned
        // non-consumable.
        return !shopEntry.DependenciesAreSatisfied() || shopEntry.NonConsumableAndOwned;
    }

    private void onSwitchMiddle()
    {
        if (_tablePannel == null || _inappItemPrefab == null)
        {
            Debug.LogError("[PromoMenuScreen] You should fill the inspector correctly.");
            return;
        }

        var listShopEntries = Valbezo.Shop.Instance.GetShopEntriesWithTag(_appear).ToList();
        listShopEntries.RemoveAll(ShouldBeRemoved);
        // Same order as the promo list: ascending by tag value with unparsable values last, so
        // "3", "x" and "1" sort as 1, 3, x.
        listShopEntries.Sort((x, y) => {
            int xTagAppearInt, yTagAppearInt;
            bool xParsed = Int32.TryParse(x.GetTagValue(_appear), out xTagAppearInt);
            bool yParsed = Int32.TryParse(y.GetTagValue(_appear), out yTagAppearInt);
            if (!xParsed)
            {
                return yParsed ? 1 : 0;
            }
            if (!yParsed)
            {
                return -1;
            }

            return xTagAppearInt < yTagAppearInt ? -1 : (xTagAppearInt == yTagAppearInt ? 0 : 1);
        } );
        
        for (int i = 0; i < listShopEntries.Count; ++i)
        {
            Valbezo.ShopEntry shopEntry = listShopEntries[i];

            DollarPurchaseItem dollarPurchase = NGUITools.AddChild(_tablePannel.gameObject, _inappItemPrefab.gameObject).GetComponent<DollarPurchaseItem>();
            dollarPurchase.transform.localPosition = new Vector3(0, 0, 0);
            dollarPurchase.transform.localScale = Vector3.one;
            dollarPurchase.Init(shopEntry.Name);
        }

        // The first UIDraggablePanel under this object must exist; its UIPanel becomes the sliding
        // panel of each clipping controller.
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

        _tablePannel.Reposition();
    }
}
