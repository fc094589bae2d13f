/*
 * Unlocks an achievement by int id and returns an EUserGameCenterResult code.
 */
using UnityEngine;

namespace Valbezo
{
	interface	IUserAchievementWriter
	{
		EUserGameCenterResult UnlockAchievement(int achievementId);
	}
}
