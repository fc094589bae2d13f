/*
 * Survival leaderboard identifiers numbered from zero for easy, medium and hard difficulty.
 */
namespace Valbezo
{
	public enum ELeaderboardsCW
	{
        E_LEADERBOARD_SURVIVAL_EASY = 0,
        E_LEADERBOARD_SURVIVAL_MEDIUM,
        E_LEADERBOARD_SURVIVAL_HARD
	};
}
