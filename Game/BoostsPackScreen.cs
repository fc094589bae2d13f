/*
 * Builds a booster pack when a pack item's owned count changes in the shop. The pack name picks a
 * column in the per-pack arrays, and the player's deck score picks a row in the eight-slot loot
 * tables. The generated cards are handed to a popup together with a localisation key.
 * GetMeanStrength turns the combined passive and power card scores into a table index. Each slot
 * group in GivePack adds its own offset to that index and clamps the result to the last table
 * before generating. ExtraInitPromoInfo adjusts the promo tiles of every item other than Continue.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BoostsPackScreen : ShopItemCavemenScreen {
	
	/// <summary>
	/// The values index the per-pack int arrays below, so their order must match the inspector
	/// entries. Each of those arrays is sized by the member count, which is three.
	/// </summary>
	private enum EPack
	{
		CommonPack = 0,
		RarePack = 1,
		VeryRarePack = 2
	}
	
    [SerializeField]
    private AbstractValbezoPopup _boostsPackPopup;

    /// <summary>
    /// Loot tables are ordered by strength tier. GivePack reads index meanStrength plus an offset,
    /// and GetMeanStrength divides the maximum score by this array's length.
    /// </summary>
    [SerializeField]
    private LootTable[] _lootTablesElite = new LootTable[8];

    [SerializeField]
    private LootTable[] _lootTablesPowerCard = new LootTable[8];

    [SerializeField]
    private LootTable[] _lootTablesPassiveCard = new LootTable[8];
    
    /// <summary>
    /// Pack p always gives _nbEliteSur[p] elite cards. Its _nbEliteMaybe[p] slots are elite with
    /// chance _percentEliteMaybe[p] and power cards otherwise.
    /// </summary>
    [SerializeField]
    private int[] _nbEliteSur = new int[Enum.GetNames(typeof(EPack)).Length];
    
    [SerializeField]
    private int[] _nbEliteMaybe = new int[Enum.GetNames(typeof(EPack)).Length];

    [SerializeField]
    private int[] _percentEliteMaybe = new int[Enum.GetNames(typeof(EPack)).Length];
    
    [SerializeField]
    private int[] _nbPowerCard = new int[Enum.GetNames(typeof(EPack)).Length];
	
    [SerializeField]
    private int[] _nbPowerCardOtherStrength = new int[Enum.GetNames(typeof(EPack)).Length];
	
    [SerializeField]
    private int[] _nbPassiveCard = new int[Enum.GetNames(typeof(EPack)).Length];
    
    [SerializeField]
    private int[] _nbPassiveCardOtherStrength = new int[Enum.GetNames(typeof(EPack)).Length];
	
    /// <summary>
    /// These per-pack tier offsets are added to the mean strength for each slot group. For example,
    /// offset 2 on strength 3 reads table 5.
    /// </summary>
    [SerializeField]
    private int[] _strenghMoreEliteSur = new int[Enum.GetNames(typeof(EPack)).Length];
	
    [SerializeField]
    private int[] _strenghMoreEliteMaybe = new int[Enum.GetNames(typeof(EPack)).Length];
	
    [SerializeField]
    private int[] _strenghMorePowerCard = new int[Enum.GetNames(typeof(EPack)).Length];
    
    [SerializeField]
    private int[] _strenghMorePowerCardOtherStrength = new int[Enum.GetNames(typeof(EPack)).Length];
	
    [SerializeField]
    private int[] _strenghMorePassiveCard = new int[Enum.GetNames(typeof(EPack)).Length];
    
    [SerializeField]
    private int[] _strenghMorePassiveCardOtherStrength = new int[Enum.GetNames(typeof(EPack)).Length];

    /// <summary>
    /// Only the three pack names trigger a pack. Any other item name falls through the switch and
    /// does nothing here.
    /// </summary>
    protected override void ExtraRefresh(Valbezo.GameItem gameItem, int oldCount, int newCount)
    {
    	string gameItemName = gameItem.Name;
    	switch(gameItemName){
	    	case "CommonPack":
	    		GivePack(gameItem, EPack.CommonPack);
	    	break;
			case "RarePack":
	    		GivePack(gameItem, EPack.RarePack);
	    	break;
	    	case "VeryRarePack":
	    		GivePack(gameItem, EPack.VeryRarePack);
	    	break;
    	}
    }
    
    /// <summary>
    /// Every slot group shares one meanStrength computed up front, so each card in a pack is drawn
    /// relative to the same deck score. Groups are appended in the order elite, maybe-elite, power,
    /// power other, passive, passive other, and the popup receives them in that order.
    /// </summary>
    private void GivePack(Valbezo.GameItem shopItem, EPack epack){
    	int packIndex = (int)epack;
    	
    	int meanStrength = GetMeanStrength();
    	int meanStrengthCount = 0;
    	List<LootItem> objPassList = new List<LootItem>();
    	for(int i = 0; i < _nbEliteSur[packIndex]; i++){
    		// The offset index is clamped to the last table. With meanStrength 3 and offset 6, the
    		// sum 9 is not below 8, so table 7 is used.
    		meanStrengthCount = meanStrength + _strenghMoreEliteSur[packIndex] < _lootTablesElite.Length ? meanStrength + _strenghMoreEliteSur[packIndex] : _lootTablesElite.Length - 1;
    		objPassList.Add(_lootTablesElite[meanStrengthCount].Generate());
    	}
    	for(int i = 0; i < _nbEliteMaybe[packIndex]; i++){
    		// Range with int bounds excludes the upper bound, so the roll runs from 0 to 100
    		// inclusive. A percent of 30 gives an elite card on 31 of the 101 outcomes.
    		int percentToGetElite = UnityEngine.Random.Range(0, 100 + 1);
    		meanStrengthCount = meanStrength + _strenghMoreEliteMaybe[packIndex] < _lootTablesElite.Length ? meanStrength + _strenghMoreEliteMaybe[packIndex] : _lootTablesElite.Length - 1;
    		
    		if(percentToGetElite <= _percentEliteMaybe[packIndex]){
    			objPassList.Add(_lootTablesElite[meanStrengthCount].Generate());
    		}else{
    			objPassList.Add(_lootTablesPowerCard[meanStrengthCount].Generate());
    		}
    	}
    	for(int i = 0; i < _nbPowerCard[packIndex]; i++){
    		meanStrengthCount = meanStrength + _strenghMorePowerCard[packIndex] < _lootTablesElite.Length ? meanStrength + _strenghMorePowerCard[packIndex] : _lootTablesElite.Length - 1;
    		objPassList.Add(_lootTablesPowerCard[meanStrengthCount].Generate());
    	}
    	for(int i = 0; i < _nbPowerCardOtherStrength[packIndex]; i++){
    		meanStrengthCount = meanStrength + _strenghMorePowerCardOtherStrength[packIndex] < _lootTablesPowerCard.Length ? meanStrength + _strenghMorePowerCardOtherStrength[packIndex] : _lootTablesPowerCard.Length - 1;
    		objPassList.Add(_lootTablesPowerCard[meanStrengthCount].Generate());
    	}
    	for(int i = 0; i < _nbPassiveCard[packIndex]; i++){
    		meanStrengthCount = meanStrength + _strenghMorePassiveCard[packIndex] < _lootTablesPassiveCard.Length ? meanStrength + _strenghMorePassiveCard[packIndex] : _lootTablesPassiveCard.Length - 1;
    		objPassList.Add(_lootTablesPassiveCard[meanStrengthCount].Generate());
    	}
    	for(int i = 0; i < _nbPassiveCardOtherStrength[packIndex]; i++){
    		meanStrengthCount = meanStrength + _strenghMorePassiveCardOtherStrength[packIndex] < _lootTablesPassiveCard.Length ? meanStrength + _strenghMorePassiveCardOtherStrength[packIndex] : _lootTablesPassiveCard.Length - 1;
    		objPassList.Add(_lootTablesPassiveCard[meanStrengthCount].Generate());
    	}
    		// The popup receives two arguments: a title key built from the item name, and the list
    		// of generated items.
    		NotificationsManager.AskForPopup(_boostsPackPopup, transform.parent, new object[]{
																						"Menu_Gained_Card_Pack_Bought_" + shopItem.Name,
																						objPassList
																						});
    }
    
    /// <summary>
    /// Maps the deck score onto a table tier by integer division. With a max score of 800 and eight
    /// tables, each step is 100, so a score of 350 gives strength 3.
    /// </summary>
    private int GetMeanStrength(){
    	int passCardScore = CavemenSingleton.PlayerCardAutoSelection.GetPassiveCardsScore();
    	int powerCardScore = CavemenSingleton.PlayerCardAutoSelection.GetPowerCardsScore();
    	
    	int maxScore = CavemenSingleton.PlayerCardAutoSelection.GetPowerCardsMaxScore() + CavemenSingleton.PlayerCardAutoSelection.GetPassiveCardsMaxScore();
    	int score = passCardScore + powerCardScore;
    	
    	int stepScore = maxScore/_lootTablesElite.Length;

    	int meanStrength = score/stepScore;
    	return meanStrength;
	}
	
	/// <summary>
	/// For every item except Continue, the price entry is hidden and the Label_Title child is moved
	/// to a fixed local height, keeping its x and z.
	/// </summary>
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
