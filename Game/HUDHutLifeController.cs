/*
 * Extends the life HUD so that whenever hit points drop, the hut sprite's color and scale tweens
 * are each run with Play(false) followed by Reset.
 */
using UnityEngine;

public class HUDHutLifeController : HUDLifeController
{
	#region Members

	[SerializeField] private UISprite _hut;

	#endregion
	
	#region Methods
	protected override void ExtraOnHitPointChanged(int prevHp, int currentHp)
	{
		if(prevHp > currentHp)
		{
			_hut.GetComponent<TweenColor>().Play(false);
			_hut.GetComponent<TweenColor>().Reset();

			_hut.GetComponent<TweenScale>().Play(false);
			_hut.GetComponent<TweenScale>().Reset();
		}
	}
	#endregion

}
