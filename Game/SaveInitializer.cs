/*
 * Stores the starting player values (level choice Easy, selected level Tutorial, tutorial not
 * ended) in UserSettings, then calls Synchronize; InitFirstShopObjects does nothing.
 */
using Valbezo.Game;
using UnityEngine;
public static class SaveInitializer
{
	public static void InitFirstSave()
	{
		UserSettings.Instance.SetStoredValue(EEnvDict.Player, "LevelToSelect", "Easy");
		UserSettings.Instance.SetStoredValue(EEnvDict.Player, "SelectedLevel", "Tutorial");
		UserSettings.Instance.SetStoredValue(EEnvDict.Player, "TutorialEnded", false);
		UserSettings.Instance.Synchronize();
	}

	public static void InitFirstShopObjects()
	{
	}
}
