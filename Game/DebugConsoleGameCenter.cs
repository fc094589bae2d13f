/*
 * Drives the game-service user layer from console commands. Each public method calls one
 * UserGameCenter singleton operation and logs its return value or the result that its callback
 * delivers. Ids and counts arrive as strings in args and are parsed with int.Parse or
 * UInt32.Parse, which throw on non-numeric text. The UI methods first ask HasExternalSystemUI and
 * open a screen only when it answers true, logging the answer either way. Ranking rows are read
 * from the singleton only inside the completion callback, after a Success result.
 */
using System;
using UnityEngine;
using Valbezo;

/// <summary>
/// DebugConsoleGameCenter is a script to test UserGameCenter.cs functions
/// </summary>
public class DebugConsoleGameCenter : MonoBehaviour {
	
	public void Initialize(params object[] args)
	{
	}
	
	public void IsSignedIn(params object[] args)
	{
		ValbezoDebug.Log("[DebugConsoleGameCenter] IsSignedIn returned: " + UserGameCenter.Instance.IsSignedIn());
	}
	
	public void SignIn(params object[] args)
	{
		// Sign-in is asynchronous; its outcome appears only through the EUserGameCenterResult
		// logged by the callback.
		UserGameCenter.Instance.SignIn(delegate(EUserGameCenterResult result) { ValbezoDebug.Log("[DebugConsoleGameCenter] SignIn returned: " + result); });
	}
	
	public void SignOut(params object[] args)
	{
		ValbezoDebug.Log("[DebugConsoleGameCenter] SignOut");
		UserGameCenter.Instance.SignOut();
		
		if(PlatformBridge.Instance.IsPluginEnabled("com.valbezo.googleplaygameservice"))
		{
		}
	}
	
	public void GetPlayerName(params object[] args)
	{
		ValbezoDebug.Log("[DebugConsoleGameCenter] GetPlayerName returned: " + UserGameCenter.Instance.GetPlayerName());
	}
	
	public void ShowGameCenterUI(params object[] args)
	{
		bool hasUI = UserGameCenter.Instance.HasExternalSystemUI(EUserGameCenterSytemUI.GameCenter);
		if (hasUI) {
			UserGameCenter.Instance.ShowGameCenterUI();
		}
		ValbezoDebug.Log("[DebugConsoleGameCenter] GameCenter has external ShowGameCenterUI returned: " + hasUI);
	}
	
	public void ShowAchievementsUI(params object[] args)
	{
		bool hasUI = UserGameCenter.Instance.HasExternalSystemUI(EUserGameCenterSytemUI.Achievements);
		if (hasUI) {
			UserGameCenter.Instance.ShowAchievementsUI();
		}
		ValbezoDebug.Log("[DebugConsoleGameCenter] GameCenter has external ShowAchievementsUI returned: " + hasUI);
	}
	
	public void ShowAllLeaderboardsUI(params object[] args)
	{
		bool hasUI = UserGameCenter.Instance.HasExternalSystemUI(EUserGameCenterSytemUI.Leaderboards);
		if (hasUI) {
			UserGameCenter.Instance.ShowAllLeaderboardsUI();
		}
		ValbezoDebug.Log("[DebugConsoleGameCenter] GameCenter has external ShowAllLeaderboardsUI returned: " + hasUI);
	}
	
	public void ShowLeaderboardsUI(params object[] args)
	{
		bool hasUI = UserGameCenter.Instance.HasExternalSystemUI(EUserGameCenterSytemUI.Leaderboards);
		if (hasUI) {
			// The leaderboard id is parsed as unsigned, so a negative value such as -1 throws
			// OverflowException; nothing is parsed when no external UI exists.
			UserGameCenter.Instance.ShowLeaderboardsUI(UInt32.Parse(args[ 0 ].ToString()));
		}
		ValbezoDebug.Log("[DebugConsoleGameCenter] GameCenter has external ShowLeaderboardsUI returned: " + hasUI);
	}
	
	public void UnlockAchievements(params object[] args)
	{
		ValbezoDebug.Log("[DebugConsoleGameCenter] UnlockAchievements");
		// args[0] is parsed as an int and passed as UnlockAchievements' only argument.
		int languageID = int.Parse(args[0].ToString());
		UserGameCenter.Instance.UnlockAchievements(languageID);
	}
	
	public void ReadLeaderboard(params object[] args) 
	{
		int leaderboardID = int.Parse(args[0].ToString());
		// Requests a friends-filtered page of 10 rows starting at offset 0.
		UserGameCenter.Instance.ReadRankingPage(leaderboardID, ERankingPopulationFilter.Friend, 10, 0, delegate(EUserGameCenterResult result) 
		{
			ValbezoDebug.Log("[DebugConsoleGameCenter] ReadRankingPage completed. Result=" + result);
			
			if (result == EUserGameCenterResult.Success) {
				// The loop bound comes from GetRankingPageSize after the read rather than from the
				// requested 10, so it follows however many rows are held.
				int count = UserGameCenter.Instance.GetRankingPageSize();
				for(int i=0; i<count; i++) {
					RankingRow? rankingRow = UserGameCenter.Instance.GetRankingAt(i);
					// Rows without a value are skipped and the loop continues with the next index.
					if (rankingRow.HasValue) {
						RankingRow row = rankingRow.Value;
						ValbezoDebug.Log("[DebugConsoleGameCenter] Rank=" + row.rank + ", rating=" + row.rating + ", username=" + row.username);
					}
				}
			}
			else {
				ValbezoDebug.LogError("[DebugConsoleGameCenter] ReadRankingPage failed.");
			}
		});
	}
	
	public void IsAchievementUnlocked(params object[] args)
	{
		int achievementID = int.Parse(args[0].ToString());
		bool unlocked = UserGameCenter.Instance.IsAchievementUnlocked(achievementID);
		ValbezoDebug.Log("[DebugConsoleGameCenter] IsAchievementUnlocked for " + achievementID + " returned: " + unlocked);
	}
	
	public void SubmitRanking(params object[] args)
	{
		int leaderboardID = int.Parse(args[0].ToString());
		// args[1] sets how many times the fixed score 9999 is submitted. For example, 3 sends
		// three requests, each logging its own callback result, and zero or a negative number
		// sends none.
		int iterations = int.Parse(args[1].ToString());
		ValbezoDebug.Log("[DebugConsoleGameCenter] SubmitRanking will add " + iterations + " highscores to leaderboardID=" + leaderboardID);
		for (int i=0; i<iterations; i++) {
			UserGameCenter.Instance.SubmitRanking((uint)leaderboardID, 9999, delegate(EUserGameCenterResult result) { ValbezoDebug.Log("SetHighScore returned: " + result); });
		}
	}
	
	public void WhisperSynchronizeProgress(params object[] args) {
		ValbezoDebug.Log("[WhisperSynchronizeProgress]");
		Valbezo.Game.UserSettingsSerializationOnGameCircle.Instance.Save();
	}
	
	public void WhisperRestoreProgress(params object[] args) {
		ValbezoDebug.Log("[WhisperRestoreProgress]");
		// Load restores the stored settings but does not refresh in-game data, which is why a
		// reload warning follows.
		Valbezo.Game.UserSettingsSerializationOnGameCircle.Instance.Load();
		
		ValbezoDebug.Log("[WhisperRestoreProgress] Warning: you need to reload the file to update ingame datas (UserSettings.Load)");
	}
}
