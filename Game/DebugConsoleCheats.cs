/*
 * Provides console cheat handlers. Each one takes an object array of arguments, reads them by
 * position with casts, and then acts directly on the game registry, mission variables, stored user
 * values, the shop or the weapons.
 */
using Valbezo;
using Valbezo.Awards;
using Valbezo.Game;
using UnityEngine;

public class DebugConsoleCheats : MonoBehaviour
{
    public void FinishMission(object[] args)
    {
       
        // The direct cast throws if args is empty or if the first argument is not a string.
        string argument = (string) args[0];


        // Only the exact text "Victory" ends the mission as a win. Any other string, such as
        // "victory" or "Defeat", ends it as a loss.
        if(argument == "Victory")
        {
           CavemenSingleton.WaveManagerInstance.HandleVictoryOrGameOverDebug(true);
        }
        else
        {
            CavemenSingleton.WaveManagerInstance.HandleVictoryOrGameOverDebug(false);
        }
    }

    public void Achievement(object[] args)
    {
        string achievementName = args[0] as string;
        // If the second argument is not a boxed long, the "as" cast gives null and the log shows
        // nothing after the text.
        long? idMission = args[1] as long?;
        Debug.Log("Achievement: " + achievementName + " " + idMission);
    }
	
	public void GoToLevel(object[] args)
    {
        string sceneName = (string) args[0];
		string modeLevel = (string) args[1];

        // An empty scene name does nothing: the mode is not changed and no level loads.
        if(sceneName != string.Empty)
        {
			// "Elite" selects hard and "Tuto" selects the tutorial. Any other mode text falls back
			// to easy. The choice is stored before loading starts, so the loaded level can read
			// it.
			if(modeLevel == "Elite")
			{
				MissionVariables.Instance.nextMission = WaveManager.EMission.E_MISSION_HARD;
			}
			else if(modeLevel == "Tuto")
			{
				MissionVariables.Instance.nextMission = WaveManager.EMission.E_MISSION_TUTO;
			}
			else
			{
				MissionVariables.Instance.nextMission = WaveManager.EMission.E_MISSION_EASY;
			}
			
            LoadingSceneManager.StartLoadingLevel(sceneName);
        }
    }
	
	 public void SetGrade(object[] args)
    {
        string stringGradeIndex = (string) args[0];
		
		// int.Parse throws on text that is not a whole number, and in that case neither stored
		// value is written.
		int gradeIndex = int.Parse(stringGradeIndex);
		
		Valbezo.Game.UserSettings.Instance.SetStoredValue(EEnvDict.Player, "playerLevelIndex", gradeIndex);
		// The XP total is reset to 0 along with the new grade.
		Valbezo.Game.UserSettings.Instance.SetStoredValue(EEnvDict.Player, "totalXp", 0);
		
    }

 

    public void FreeMoney(object[] args)
    {
        if (args.Length < 1)
        {
            Debug.LogError("Not enough args");
            return;
        }

        string item = Valbezo.Shop.Instance.MoneyName;
        Shop shop = Valbezo.Shop.Instance;
        GameItem gameItem = shop.GetGameItem(item);

        long? arg = args[0] as long?;
        // arg.Value throws if the first argument is not a boxed long. The int cast keeps only the
        // low 32 bits, so very large amounts do not carry over unchanged.
        int count = (int)arg.Value;

        bool result = gameItem.Give(count);
        Debug.Log("Shop.FreeMoney() returned: " + result + " for " + arg.Value);
    }
	
	 public void UpgradeAllWeapons(object[] args)
    {
        foreach (AbstractWeapon.EWeapon weapon in AbstractWeapon.GetNonNullWeapons())
        {
            AbstractWeapon instance = AbstractWeapon.GetInstance(weapon);
            // Weapon types whose GetInstance returns null are skipped. Each remaining weapon
            // receives every upgrade listed for its type, in list order.
            if (instance != null)
            {
                foreach (AbstractWeapon.UpgradeInfo upgradeInfo in AbstractWeapon.weaponInfoByWeaponType[(int)weapon])
                {
                    instance.Upgrade(upgradeInfo.eUpgrade);
                }
            }
        }

    }
}
