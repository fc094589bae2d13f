/*
 * Loads achievements through a callback and reports whether an achievement id is unlocked.
 */
using System;
using UnityEngine;

namespace Valbezo
{
	interface IUserAchievementsReader
	{
		EUserGameCenterResult ReadAchievements(Action<EUserGameCenterResult> completionCallback);
		bool IsAchievementUnlocked(int achievementId);
	}
}
