/*
 * Shows and grants the daily login gift. ShowPopup first finds its labels and sprites by child
 * name, hiding every day check and the card label's parent. It then reads the streak day from
 * DailyGiftManager, which must already be 1 to 5. That day is used as a zero-based index into the
 * gifts, the gift sprites and the checks. Every day grants stone coins from that day's generator,
 * and from day two on the lottery popup also opens, limited to consumable cards.
 */
using UnityEngine;
using System;
using Valbezo;

public class DailyGiftCavemenPopup : AbstractValbezoPopup {
	
	/// <summary>
	/// Check sprites for days 1 to 5, filled by Init; index 0 is day 1.
	/// </summary>
	private UISprite[] _checks = new UISprite[5];
	
	private UISprite _dailyGiftSprite;
	private UISprite[] _spriteGifts = new UISprite[5];
	
	private UILabel _giftLabelCoins;
	private UILabel _giftLabelCard;
	
	/// <summary>
	/// Per-day gift generators indexed by day minus one, so the array needs at least five entries.
	/// </summary>
	[SerializeField]
	private LootItemGen[] _gifts;
	
	[SerializeField]
	private AbstractValbezoPopup _giftsLottery;

    public void ExitPopup()
    {
        this.OnFinish();
    }
	
    public override void OnBackActionCalled()
    {
        ExitPopup();
    }
	
	/// <summary>
	/// Lookups match the exact child name; a child that is not found leaves its slot null.
	/// </summary>
	private void Init(){
		UILabel[] lablesInChild3 = GetComponentsInChildren<UILabel>();
		
		for(int i = 0; i < lablesInChild3.Length; i++){
			if(lablesInChild3[i].name.Equals("Label_GiftCoins")){
				_giftLabelCoins = lablesInChild3[i];
			}else if(lablesInChild3[i].name.Equals("Label_GiftCard")){
				_giftLabelCard = lablesInChild3[i];
				NGUITools.SetActive(_giftLabelCard.transform.parent.gameObject, false);
				
			}
		}
		
		UISprite[] spriteInChild3 = GetComponentsInChildren<UISprite>();
		
		for(int i = 0; i < spriteInChild3.Length; i++){
			if(spriteInChild3[i].name.Equals("Sprite_Gift1")){
				_spriteGifts[0] = spriteInChild3[i];
			}else if(spriteInChild3[i].name.Equals("Sprite_Gift2")){
				_spriteGifts[1] = spriteInChild3[i];
			}else if(spriteInChild3[i].name.Equals("Sprite_Gift3")){
				_spriteGifts[2] = spriteInChild3[i];
			}else if(spriteInChild3[i].name.Equals("Sprite_Gift4")){
				_spriteGifts[3] = spriteInChild3[i];
			}else if(spriteInChild3[i].name.Equals("Sprite_Gift5")){
				_spriteGifts[4] = spriteInChild3[i];	
			}else if(spriteInChild3[i].name.Equals("Sprite_CheckDay1")){
				_checks[0] = spriteInChild3[i];
				_checks[0].enabled = false;
			}else if(spriteInChild3[i].name.Equals("Sprite_CheckDay2")){
				_checks[1] = spriteInChild3[i];
				_checks[1].enabled = false;
			}else if(spriteInChild3[i].name.Equals("Sprite_CheckDay3")){
				_checks[2] = spriteInChild3[i];
				_checks[2].enabled = false;
			}else if(spriteInChild3[i].name.Equals("Sprite_CheckDay4")){
				_checks[3] = spriteInChild3[i];
				_checks[3].enabled = false;
			}else if(spriteInChild3[i].name.Equals("Sprite_CheckDay5")){
				_checks[4] = spriteInChild3[i];
				_checks[4].enabled = false;
			}else if(spriteInChild3[i].name.Equals("Sprite_GiftDay")){
				_dailyGiftSprite = spriteInChild3[i];
			}
		}
	}
	
	public override void ShowPopup(object[] args)
    {
		Init();
		GiveDailyGift();
	}
	
	private void GiveDailyGift(){
		int actualDay = DailyGiftManager.Instance.CurrentDay;
		
		WinGift(actualDay - 1);
		// The large gift sprite copies the sprite name of that day's tile. For example, day 3
		// shows Sprite_Gift3's image and enables Sprite_CheckDay3.
		_dailyGiftSprite.spriteName = _spriteGifts[actualDay - 1].spriteName;
		_checks[actualDay - 1].enabled = true;
	}
		
	private void WinGift(int currentDay){
		LootItemGen currentGift = _gifts[currentDay];
		// currentDay is zero-based here, so the card reward and the lottery popup appear from the
		// second streak day onward.
		if(currentDay >= 1){
			NGUITools.SetActive(_giftLabelCard.transform.parent.gameObject, true);
			NotificationsManager.AskForPopup(_giftsLottery, transform.parent, new string[]{ "OnlyConsumCard" });
		}
		WinLootStoneCoins(currentGift);
		
	}
	
	private void WinLootStoneCoins(LootItemGen itemGen){
		LootItem itemGiven = itemGen.Generate();
		// Only StoneCoinsToken results are credited to the shop's money item and shown with the
		// localised bonus coins text. Any other generated item is neither given nor displayed
		// here.
		if(itemGiven is StoneCoinsToken){
			Shop.Instance.GetGameItem(Shop.Instance.MoneyName).Give((itemGiven as StoneCoinsToken).StoneCoins);
			_giftLabelCoins.text = ValbezoLocManager.GetLocalisation("ResultMenu_BonusCoins") + " " + (itemGiven as StoneCoinsToken).StoneCoins.ToString();
		}
	}
}
