/*
 * Fills a power card's HUD sprites from a PowerCard and keeps that card for later reads. The power
 * type sprite depends on both the projectile type and the effect type. Subclasses can extend this
 * through ExtraSetCard, and OnDisabled plays an effect on the same GameObject.
 */
using UnityEngine;

public class HUDPowerCardView : MonoBehaviour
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
	private UISprite _powerType;
	
    [SerializeField]
	private UISprite _bgUniqueUse;
	

    /// <summary>
    /// Stays null until SetCard is first called.
    /// </summary>
    public PowerCard PowerCard
    {
        get { return _powerCard; }
    }
	
	private PowerCard _powerCard;
	
	public void SetCard(PowerCard card)
	{
		_powerCard = card;
		
		_cardBackground.spriteName = CardsSpriteInfo.GetBackground(_powerCard.Rarity);
		_cardBackground.MakePixelPerfect();

		_strengthBackground.spriteName	= CardsSpriteInfo.GetPowerStrengthBackground(_powerCard.Rarity);

		_strength.spriteName = CardsSpriteInfo.GetStrength(_powerCard.Strength);
		_strength.MakePixelPerfect();
		
		_powerType.spriteName = CardsSpriteInfo.GetPowerType(_powerCard.ProjectileType, this.PowerCard.EffectType);
		_powerType.MakePixelPerfect();
		
		if (_bgUniqueUse != null)
		{
			_bgUniqueUse.gameObject.SetActive(_powerCard.UniqueUse);
		}
		
		if(_cardEliteBackground)
		{
			// The elite background is shown only for ELITE rarity and is hidden for every other
			// rarity.
			_cardEliteBackground.gameObject.SetActive(_powerCard.Rarity == global::PowerCard.ERarity.ELITE);
			_cardEliteBackground.MakePixelPerfect();
		}
		
		ExtraSetCard(card);
		
	}
	
	protected virtual void ExtraSetCard(PowerCard passiveCard)
	{		
	}
	
	public void OnDisabled()
	{
		// Expects a SimpleFx component on this GameObject.
		gameObject.GetComponent<SimpleFx>().StartFx();
	}
}
