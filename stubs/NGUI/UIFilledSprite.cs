// Stand-in for NGUI 2.x's UIFilledSprite: a sprite drawn only up to its fill amount (0..1).
using UnityEngine;

public class UIFilledSprite : UISprite
{
	float mFillAmount = 1f;

	public float fillAmount
	{
		get { return mFillAmount; }
		set { mFillAmount = (value < 0f) ? 0f : (value > 1f ? 1f : value); }
	}
}
