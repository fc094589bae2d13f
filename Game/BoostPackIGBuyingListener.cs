/*
 * Handles a successful pack purchase by picking one loot tier from the player's combined card
 * score. It draws eight cards from that tier in the order three power, one passive, three power,
 * one passive. It then asks the notifications manager to show them in the boosts pack popup under
 * the gained-card title key.
 */
using UnityEngine;
using Valbezo.Game;
using Valbezo.Sound;

public class BoostPackIGBuyingListener : BuyingListener 
{
	[SerializeField]
	private AbstractValbezoPopup _boostsPackPopup = null;

	[SerializeField]
	private LootTable[] _lootTablesPassive = new LootTable[8];
	
	[SerializeField]
	private LootTable[] _lootTablesPower = new LootTable[8];
	
	public override void OnBuySuccess(Valbezo.ShopEntry entry)
	{
		//BUYINGPOPUP, send the right loot following the score

		int scorePassive = CavemenSingleton.PlayerCardAutoSelection.GetPassiveCardsScore();
		int scorePower = CavemenSingleton.PlayerCardAutoSelection.GetPowerCardsScore();

		int scoreMaxPassive = CavemenSingleton.PlayerCardAutoSelection.GetPowerCardsMaxScore();
		int scoreMaxPower = CavemenSingleton.PlayerCardAutoSelection.GetPassiveCardsMaxScore();

		int score = scorePassive + scorePower;
		int scoreMax = scoreMaxPassive + scoreMaxPower;

		// The combined max score is split into as many equal bands as there are power tables. For
		// example, a max of 800 with 8 tables gives bands 100 wide, so a score of 350 picks index
		// 3.
		int increment = scoreMax / _lootTablesPower.Length;

		int indexLootTableGenerator = score / increment;
		// A score at or above the max would point past the end (900 / 100 = 9), so it is clamped
		// to the last table, 7. The passive array is indexed with the same value, so it needs at
		// least as many tables.
		indexLootTableGenerator = Mathf.Min(indexLootTableGenerator, _lootTablesPower.Length - 1);


		var result = new System.Collections.Generic.List<LootItem>();
		for(int i = 0; i < 3; i++ )
		{
			result.Add(_lootTablesPower[indexLootTableGenerator].Generate());
		}
		result.Add(_lootTablesPassive[indexLootTableGenerator].Generate());
		for(int i = 0; i < 3; i++ )
		{
			result.Add(_lootTablesPower[indexLootTableGenerator].Generate());
		}
		result.Add(_lootTablesPassive[indexLootTableGenerator].Generate());

		NotificationsManager.AskForPopup(_boostsPackPopup, this.transform.parent, new object[] {"Menu_Gained_Card_Pause",result});
	}
}
