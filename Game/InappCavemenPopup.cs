/*
 * Popup presenting one in-app shop entry built from its ShowPopup arguments.
 */
using UnityEngine;

public class InappCavemenPopup : AbstractValbezoPopup 
{
	[SerializeField]
	private UILabel _title;
	
	[SerializeField]
	private UISprite _sprite;

	[SerializeField]
	private UILabel _desc;

	[SerializeField]
	private string _shopEntry = string.Empty;

	public override void ShowPopup(object[] args)
	{
		// args[0] is the shop entry name and args[1] the sprite name. The title and description
		// keys are that name plus "_Title" and "_Desc", and the price widget is pointed at the
		// same entry.
		_shopEntry = args[0] as string;
		_sprite.spriteName = args[1] as string;
		_title.GetComponent<UILabelValbezo>().KeyLoc = _shopEntry + "_Title";
		_desc.GetComponent<UILabelValbezo>().KeyLoc = _shopEntry + "_Desc";
		GetComponentInChildren<SerializedPriceEntry>().ShopEntryName = _shopEntry;
	}
	
	public override void OnBackActionCalled()
	{
		ExitPopup();
	}

	public void ExitPopup()
	{
		OnFinish();
	}
}
