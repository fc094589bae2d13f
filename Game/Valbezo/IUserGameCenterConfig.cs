/*
 * Game-center configuration: the base config lists achievements, and each platform interface holds
 * achievement and leaderboard correspondence arrays for Google Play, iOS or GameCircle.
 */
using UnityEngine;

namespace Valbezo
{
	// all IUserGameCenterPlatformConfig must be implemented in correct Game//Project/UserGameCenterConfig//Platform// folder
	public interface IUserGameCenterConfig
	{
		string[] Achievements { get; }
	}
	/// <summary>
	/// The platform interfaces do not extend IUserGameCenterConfig, so an implementation must
	/// declare each one it supports.
	/// </summary>
	public interface IUserGameCenterGooglePlayConfig
	{
		string[] AchievementsGooglePlayCorrespondance	{ get; }
		string[] LeaderboardsGooglePlayCorrespondance	{ get; }
	}
	public interface IUserGameCenteriOSConfig
	{
		string[] AchievementsiOSCorrespondance	{ get; }
		string[] LeaderboardsiOSCorrespondance	{ get; }
	}

	public interface IUserGameCenterGameCircleConfig
	{
		string[] AchievementsGameCircleCorrespondance	{ get; }
		string[] LeaderboardsGameCircleCorrespondance	{ get; }
	}
}
