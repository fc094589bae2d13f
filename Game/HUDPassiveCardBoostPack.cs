/*
 * Passive card view for boost packs that adds a localised rarity label and two add-to-deck
 * indicators.
 */
using UnityEngine;

public class HUDPassiveCardBoostPack : HUDPassiveCardView 
{
	[SerializeField]
	private UILabel _rarity;
	
	[SerializeField]
	private GameObject _addDeck;

	[SerializeField]
	private GameObject _noAddDeck;

	#region SIGNALS

	protected override void ExtraSetCard(PassiveCard passiveCard)
	{
		if(passiveCard.Rarity != PowerCard.ERarity.E_NONE)
		{
			// The rarity enum value indexes the localisation key table; E_NONE hides the label's
			// parent instead.
			_rarity.GetComponent<UILabelValbezo>().KeyLoc = CardsSpriteInfo.LockKeyRarity[(int)passiveCard.Rarity];
		}
		else
		{
			NGUITools.SetActive(_rarity.transform.parent.gameObject, false);
		}

	}

	public void HandleAddToDeck(bool addedDeck, bool noAddedDeck)
	{
		NGUITools.SetActive(_addDeck, addedDeck);
		NGUITools.SetActive(_noAddDeck, noAddedDeck);
	}

	public void HandleAddToDeck(bool added)
	{
		// This one-flag overload always shows exactly one of the two indicators.
		NGUITools.SetActive(_addDeck, added);
		NGUITools.SetActive(_noAddDeck, !added);
	}

	#endregion //SIGNALS

}
