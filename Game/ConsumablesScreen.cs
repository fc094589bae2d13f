/*
 * Handles consumable items in the shop. A LotteryBox is consumed as soon as its count changes and
 * opens the lottery popup. A ConsumableCard opens the same popup restricted to consumable cards.
 * Any other item stops being watched. Promo tiles are adjusted the same way as on the pack screen.
 */
using UnityEngine;
using Valbezo;

public class ConsumablesScreen : ShopItemCavemenScreen {

    [SerializeField]
	private AbstractValbezoPopup _lotteryPopup;

	[SerializeField]
	private LootTable[] _lootTablesConsumable = new LootTable[8];
	
    protected override void ExtraRefresh(GameItem shopItem, int oldCount, int newCount)
    {
		if(shopItem.Name == "LotteryBox" && _lotteryPopup != null){
			// Refresh is detached around the decrement so using the box does not re-enter this
			// handler, then reattached for the next purchase.
			shopItem.OwnedCountHasChanged -= Refresh;
			shopItem.SetOwnedCount(shopItem.OwnedCount - 1);
			NotificationsManager.AskForPopup(this._lotteryPopup);
			shopItem.OwnedCountHasChanged += Refresh;
		}else if(shopItem.Name == "ConsumableCard" && _lotteryPopup != null){
			NotificationsManager.AskForPopup(this._lotteryPopup, transform.parent, new string[]{"OnlyConsumCard"});
		}else{
			// Refresh is detached from the item for any other item name, and also when no lottery
			// popup is assigned.
			shopItem.OwnedCountHasChanged -= Refresh;
		}
    }
    
	protected override void ExtraInitPromoInfo (PromoItem promoItem, string name)
    {    
        if(name != "Continue"){
	        SerializedPriceEntry serie = promoItem.GetComponentInChildren<SerializedPriceEntry>();
	    	NGUITools.SetActive(serie.gameObject, false);
	        UILabel[] lablesInChild3 = promoItem.GetComponentsInChildren<UILabel>();
	        foreach (UILabel label in lablesInChild3)
	        {
	        	if(label.name == "Label_Title"){
	        		Vector3 pos = label.transform.localPosition;
	        		pos.y = 60.62f;
	        		label.transform.localPosition = pos;
	        	}
	        }
        }
    }
}
