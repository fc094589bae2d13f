/*
 * Serializable holders of UI widget references for the weapon display and for the score and money
 * display; they contain no logic.
 */
#region Using Clauses
using System;
using UnityEngine;
#endregion // Using Clauses

// Weapon

#region  Weapon

[Serializable]
public class WeaponHUD
{
	public UILabel AmmoCount;
	public UISprite WeaponActive;
	public UISprite WeaponInactive;
	public UIFilledSprite WeaponLoadingBar;
	public UISprite WeaponLoadingBarBackground;
}

#endregion

// Score and money

#region Score and Money

[Serializable]
public class ScoreHUD
{

	public UISprite cup; 	
	public UISprite noCup; 
	public UILabel scorePoint;
	public UILabel missionTimer;
	public UILabel dollarAmount;
	/// <summary>
	/// One sprite per score multiplier from 2 to 5, plus a separate combo sprite.
	/// </summary>
	public UISprite multiplier2;
	public UISprite multiplier3;
	public UISprite multiplier4;
	public UISprite multiplier5;
	public UISprite multiplierCombo;
	public UILabel newHighScore;
}

#endregion
