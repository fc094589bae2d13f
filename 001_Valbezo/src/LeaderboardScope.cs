/*
 * Selects which players and time window a leaderboard query covers.
 */
using Facebook.MiniJSON;

using UnityEngine;

public enum LeaderboardScope
{
	GlobalAllTime,
	GlobalWeek,
	GlobalDay,
	FriendsAllTime
}
