using Valbezo.Game;
using UnityEngine;
public static class SaveInitializer
{
	public static void InitFirstSave()
	{
		UserSettings.Instance.SetStoredValue(EEnvDict.E_SETTINGS_GAME, "LevelToSelect", "Easy");
		UserSettings.Instance.SetStoredValue(EEnvDict.E_SETTINGS_GAME, "SelectedLevel", "Tutorial");
		UserSettings.Instance.SetStoredValue(EEnvDict.E_SETTINGS_GAME, "TutorialEnded", false);
		UserSettings.Instance.Synchronize();
	}

	public static void InitFirstShopObjects()
	{
	}
}
