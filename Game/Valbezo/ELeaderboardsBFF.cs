/*
 * Leaderboard identifiers numbered from zero: campaign easy, campaign hard, survival.
 */
namespace Valbezo
{
	public enum ELeaderboardsBFF
	{
		E_LEADERBOARD_CAMPAIGN_EASY = 0,
		E_LEADERBOARD_CAMPAIGN_HARD,
		E_LEADERBOARD_SURVIVAL
	};
}
