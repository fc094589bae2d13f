/*
 * Selects which players and time window a leaderboard query covers.
 */

using UnityEngine;

public enum LeaderboardScope
{
	GlobalAllTime,
	GlobalWeek,
	GlobalDay,
	FriendsAllTime
}
