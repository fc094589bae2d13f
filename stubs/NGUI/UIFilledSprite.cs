// Stand-in for NGUI 2.x's UIFilledSprite: a sprite drawn only up to its fill amount (0..1).
using UnityEngine;

public class UIFilledSprite : UISprite
{
	float _fillAmount = 1f;

	public float fillAmount
	{
		get { return _fillAmount; }
		set { _fillAmount = (value < 0f) ? 0f : (value > 1f ? 1f : value); }
	}
}
