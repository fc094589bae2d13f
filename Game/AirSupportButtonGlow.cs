/*
 * Toggles this object's sprite as a warning glow with hysteresis: it switches on when the bunker
 * is at or below 20% hit points or enemies are at or above 75%, and off only once hit points are
 * at least 40% and enemies at most 25%.
 */
using UnityEngine;

public class AirSupportButtonGlow : MonoBehaviour
{
	#region Members

	private bool _glowing = false;
	private UISprite _glowingSprite;

	#endregion

    #region Monobehaviour Methods

	void Start() 
	{
		_glowingSprite = GetComponent<UISprite>();
	}

	void Update() 
	{
		if (_glowing)
		{
			// A missing bunker or wave manager counts as recovered when deciding to switch off.
			if (Bunker.Instance == null || Bunker.Instance.hitPointProperties.HitPointRatio >= 0.4f)
			{
				if (CavemenSingleton.WaveManagerInstance == null || CavemenSingleton.WaveManagerInstance.RatioOfEnemies <= 0.25f)
				{
					_glowing = false;
					if (_glowingSprite != null)	_glowingSprite.enabled = _glowing;
				}
			}
		}
		else
		{
			if ((Bunker.Instance != null && Bunker.Instance.hitPointProperties.HitPointRatio <= 0.2f) || (CavemenSingleton.WaveManagerInstance != null && CavemenSingleton.WaveManagerInstance.RatioOfEnemies >= 0.75f))
			{
				_glowing = true;
				if (_glowingSprite != null)	_glowingSprite.enabled = _glowing;
			}
		}

		if (_glowingSprite != null && (_glowingSprite.enabled && !_glowing || !_glowingSprite.enabled && _glowing))
		{
			_glowingSprite.enabled = _glowing;
		}
	}

	void OnEnable() 
	{
		if (_glowingSprite != null)	_glowingSprite.enabled = _glowing;
	}

	#endregion
}
