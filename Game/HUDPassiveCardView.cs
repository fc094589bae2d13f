/*
 * Fills a passive card's HUD sprites from a PassiveCard. It maps rarity, strength and passive
 * effect to sprite names through CardsSpriteInfo and shows the unique-use and elite backgrounds
 * when they apply. Subclasses can add their own display through ExtraSetCard.
 */
using UnityEngine;

public class HUDPassiveCardView : MonoBehaviour
{
	[SerializeField]
	private UISprite _cardBackground;
	
	[SerializeField]
	private UISprite _cardEliteBackground;

	[SerializeField]
	private UISprite _strength;
	
	[SerializeField]
	private UISprite _strengthBackground;

	[SerializeField]
	private UISprite _passiveType;
	
	[SerializeField]
	private UISprite _bgUniqueUse;

	public void SetCard(PassiveCard passiveCard)
	{
		_cardBackground.spriteName = CardsSpriteInfo.GetBackground(passiveCard.Rarity);
		_cardBackground.MakePixelPerfect();

		_strengthBackground.spriteName = CardsSpriteInfo.GetPassiveStrengthBackground(passiveCard.Rarity);
		
		_strength.spriteName = CardsSpriteInfo.GetStrength(passiveCard.Strength);
		_strength.MakePixelPerfect();
		
		_passiveType.spriteName = CardsSpriteInfo.GetPassiveType(passiveCard.PassiveEffect);
		
		_passiveType.MakePixelPerfect();
		_passiveType.MakePixelPerfect();
		
		// The unique-use and elite backgrounds are optional, and each is skipped when it is not
		// assigned.
		if (_bgUniqueUse != null)
		{
			_bgUniqueUse.gameObject.SetActive(passiveCard.UniqueUse);
		}
		
		if(_cardEliteBackground)
		{
			_cardEliteBackground.gameObject.SetActive(passiveCard.Rarity == PowerCard.ERarity.ELITE);
			_cardEliteBackground.MakePixelPerfect();
		}
		
		// Runs after the base sprites are set, so overrides see the final state.
		ExtraSetCard(passiveCard);
		
	}

	protected virtual void ExtraSetCard(PassiveCard passiveCard)
	{
	}
}
