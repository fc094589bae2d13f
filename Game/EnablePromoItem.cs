/*
 * Drives one selectable shop tile's button tweens and sprites, and reports clicks and presses to
 * its parent ShopItemCavemenScreen. Init must set that parent before any input arrives.
 */
using UnityEngine;
using Valbezo;

public class EnablePromoItem : MonoBehaviour {
	
	private ShopItemCavemenScreen shopItem;
	
	[SerializeField]
	private UISprite _spriteButton;
	[SerializeField]
	private UISprite _spriteFont;
	
	public void Init(ShopItemCavemenScreen parent){
		shopItem = parent;
	}
	
	void OnClickButton(){
		shopItem.ItemHasBeenSelect(this);
		DisableFont();
	}
	
	void OnPressButton(){
		UIButtonTween[] communComponent = GetComponentsInChildren<UIButtonTween>();
		// Uses the collider of the first UIButtonTween found under this tile.
		BoxCollider box = communComponent[0].GetComponent<BoxCollider>();
		shopItem.ItemHasBeenPressed(box);
	}
	
	public void DisableFont(){
		if(_spriteFont != null && _spriteFont.enabled){
			_spriteFont.enabled = false;
		}
	}
	
	/// <summary>
	/// Puts the tile into its selected look: tweens are played forward and the font sprite is
	/// hidden. The tweens and the button sprite are then disabled.
	/// </summary>
	public void InitFirst(){
		UIButtonTween[] communComponent = GetComponentsInChildren<UIButtonTween>();
		foreach(UIButtonTween component in communComponent){
			component.Play(true);
		}
		DisableFont();
		EnableTween(false);
	}
	
	public void DisableItem(){
		UIButtonTween[] communComponent = GetComponentsInChildren<UIButtonTween>();
		// Plays each tween backward, the opposite of InitFirst.
		foreach(UIButtonTween component in communComponent){
			component.Play(false);
		}
	}
	
	public void EnableTween(bool enable){
		UIButtonTween[] communComponent = GetComponentsInChildren<UIButtonTween>();
		foreach(UIButtonTween component in communComponent){
			component.enabled = enable;
		}
		_spriteButton.enabled = enable;
	}
}
