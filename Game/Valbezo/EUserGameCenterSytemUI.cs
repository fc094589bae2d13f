/*
 * Chooses which system game-center screen to open: main, achievements or leaderboards.
 */
using UnityEngine;

namespace Valbezo
{
	public enum EUserGameCenterSytemUI
	{
		GameCenter,
		Achievements,
		Leaderboards,
	}
}
