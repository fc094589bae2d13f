// Stand-in for the Amazon GameCircle plugin's clients (AGSClient, AGSAchievementsClient, AGSLeaderboardsClient) and namespaces: no one is ever signed in, so updates and submits fail on a later frame with an error text, and overlays show nothing.
using System;
using UnityEngine;

namespace com.amazon.device.gamecircle.api
{
	internal static class NamespaceMarker
	{
	}
}

namespace com.amazon.device.gamecircle.api.leaderboard
{
	internal static class NamespaceMarker
	{
	}
}

namespace com.amazon.device.gamecircle.api.achievement
{
	internal static class NamespaceMarker
	{
	}
}

namespace com.amazon.device.gamecircle.api.player
{
	internal static class NamespaceMarker
	{
	}
}

internal static class GameCircleStandIn
{
	public const string NotSignedInError = "GameCircle: the player is not signed in";
}

public static class AGSClient
{
	// Raised when the service is ready (the player signed in); never here.
	public static event Action ServiceReadyEvent;
	// Raised with the error text when the service cannot be used.
	public static event Action<string> ServiceNotReadyEvent;

	// Starts the client with the features asked for; the service answers on a later frame that it is not ready.
	public static void Init(bool supportsLeaderboards, bool supportsAchievements, bool supportsWhispersync)
	{
		NextFrameReplies.Post(delegate()
		{
			Action<string> handler = ServiceNotReadyEvent;
			if (handler != null)
			{
				handler(GameCircleStandIn.NotSignedInError);
			}
		});
	}
}

public static class AGSAchievementsClient
{
	// Raised with the achievement id and the error text.
	public static event Action<string, string> UpdateAchievementFailedEvent;

	public static void UpdateAchievementProgress(string achievementId, float progress)
	{
		NextFrameReplies.Post(delegate()
		{
			Action<string, string> handler = UpdateAchievementFailedEvent;
			if (handler != null)
			{
				handler(achievementId, GameCircleStandIn.NotSignedInError);
			}
		});
	}

	public static void ShowAchievementsOverlay()
	{
	}
}

public static class AGSLeaderboardsClient
{
	// Raised with the leaderboard id and the error text.
	public static event Action<string, string> SubmitScoreFailedEvent;
	// Raised with the leaderboard id; never here, as no one is signed in.
	public static event Action<string> SubmitScoreSucceededEvent;

	public static void SubmitScore(string leaderboardId, long score)
	{
		NextFrameReplies.Post(delegate()
		{
			Action<string, string> handler = SubmitScoreFailedEvent;
			if (handler != null)
			{
				handler(leaderboardId, GameCircleStandIn.NotSignedInError);
			}
		});
	}

	public static void ShowLeaderboardsOverlay()
	{
	}
}
