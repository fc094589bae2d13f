/*
 * Picks which tutorial prefab, if any, to spawn when a level scene starts, and later whether to
 * spawn a follow-up tutorial or start the wave. Awake registers this component on the shared scene
 * accessor. It then decides from a debug build variable, the mission type, the level name and
 * stored completion flags, spawning at most one prefab. LaunchWaveOrNextTuto makes the second
 * decision and hands control to the wave manager when no tutorial is due. Instance reads the
 * static accessor, so it returns this component only between Awake and OnDestroy.
 */
using UnityEngine;
using Valbezo.Game;


public class TutoInstantiator : MonoBehaviour {

	[System.Serializable]
	private enum EForcedTuto
	{
		E_NONE, //Applying real game circumstances => launch real levels.
		E_FORCED_TUTO_GOOD_BY, 
		E_FORCED_TUTO_MACHINE_GUN, 
		E_FORCED_TUTO_MACHINE_GUN_AND_GOOD_BY, 
		E_NO_BASE_TUTO_AND_GOOD_BY_IMPOSSIBLE, 
		E_NO_BASE_TUTO_AND_MACHINE_GUN, 
		E_NO_BASE_TUTO_AND_MACHINE_GUN_AND_GOOD_BY
	}

	[SerializeField]
	private bool _forceTuto;
	[SerializeField]
	private EForcedTuto _forcedNextTuto;

	[SerializeField]
	GameObject _tutoFirstMissionPrefab;

	[SerializeField]
	GameObject _tutoSecondMissionPrefab;

	[SerializeField]
	GameObject _tutoThirdMissionPrefab;

	[SerializeField]
	GameObject _tutoVisibilityAndDestructiblePrefab;

	[SerializeField]
	GameObject _tutoCoverPrefab;

	[SerializeField]
	GameObject _tutoGoodByPrefab;

	[SerializeField]
	GameObject _tutoMachineGunPrefab;

	[SerializeField]
	GameObject _tutoDedeLaBraisePrefab;

	
	static InGameScene.InGameSceneAccessor _accessor = null;

	/// <summary>
	/// True for every value except the three E_NO_BASE_TUTO ones, so E_NONE also allows the base
	/// tutorials.
	/// </summary>
	bool BaseTuto(EForcedTuto eForced)
	{
		return !(eForced == EForcedTuto.E_NO_BASE_TUTO_AND_GOOD_BY_IMPOSSIBLE ||
		         eForced == EForcedTuto.E_NO_BASE_TUTO_AND_MACHINE_GUN ||
		         eForced == EForcedTuto.E_NO_BASE_TUTO_AND_MACHINE_GUN_AND_GOOD_BY);
	}

	bool MachineGunTuto(EForcedTuto eForced)
	{
		return (eForced == EForcedTuto.E_FORCED_TUTO_MACHINE_GUN ||
		        eForced == EForcedTuto.E_FORCED_TUTO_MACHINE_GUN_AND_GOOD_BY ||
		        eForced == EForcedTuto.E_NO_BASE_TUTO_AND_MACHINE_GUN ||
		        eForced == EForcedTuto.E_NO_BASE_TUTO_AND_MACHINE_GUN_AND_GOOD_BY);
	}

	/// <summary>
	/// E_NO_BASE_TUTO_AND_GOOD_BY_IMPOSSIBLE is not among these even though its name mentions
	/// GOOD_BY.
	/// </summary>
	bool GoodByTuto(EForcedTuto eForced)
	{
		return (eForced == EForcedTuto.E_FORCED_TUTO_GOOD_BY ||
		        eForced == EForcedTuto.E_FORCED_TUTO_MACHINE_GUN_AND_GOOD_BY ||
		        eForced == EForcedTuto.E_NO_BASE_TUTO_AND_MACHINE_GUN_AND_GOOD_BY);
	}

	/// <summary>
	/// True only when the build config exists, defines the variable, and its value lowercases to
	/// exactly "true". "TRUE" therefore switches tutorials off, but " true" with spaces does not.
	/// </summary>
	bool TutoDeactivated()
	{
		return (BuildConfigVariables.Instance != null 
		        && BuildConfigVariables.Instance.ContainsVariable("com.valbezo.game.debug.DeactivateTuto") 
		        && BuildConfigVariables.Instance.GetVariable("com.valbezo.game.debug.DeactivateTuto").ToLower().CompareTo("true") == 0);
	}
	
	/// <summary>
	/// Clearing the static accessor makes Instance return null once this object is gone.
	/// </summary>
	void OnDestroy()
	{		
		_accessor.DismissAccessor();
		_accessor = null;
	}

	public static TutoInstantiator Instance
	{
		get
		{
			if(_accessor == null)
				return null;

			return _accessor.InGameSceneInstance.TutoInstantiatorInstance;
		}
	}

	// Use this for initialization
	void Awake ()
	{
		_accessor = InGameScene.GetInGameSceneAccessor();
		_accessor.InGameSceneInstance.TutoInstantiatorInstance = this;

		bool tutoStartConditions = false;
		
		bool hasFinishBaseTuto = false;
		bool hasFinishDedeTuto = false;
		string levelName = LoadingSceneManager.CurrentLevelName;

		if(TutoDeactivated())
		{
			Debug.Log ("[TutoInstantiator] Tuto Deactivated!");
		}
		else if(tutoStartConditions)
		{
			bool tutoLaunched = false;
			if(BaseTuto(_forcedNextTuto))
			{
				if(levelName == "Map_01" && _tutoFirstMissionPrefab != null)
				{
					GameObject.Instantiate(_tutoFirstMissionPrefab);
					tutoLaunched = true;
				}			
				else if(levelName == "Map_02a" && _tutoSecondMissionPrefab != null)
				{
					GameObject.Instantiate(_tutoSecondMissionPrefab);
					tutoLaunched = true;
				}
				else if(levelName == "Map_02b" && _tutoThirdMissionPrefab != null)
				{
					GameObject.Instantiate(_tutoThirdMissionPrefab);
					tutoLaunched = true;
				}
				else if(levelName == "Map_03a" && _tutoVisibilityAndDestructiblePrefab != null) 
				{
					GameObject.Instantiate(_tutoVisibilityAndDestructiblePrefab);
					tutoLaunched = true;
				}
				else if(levelName == "Map_04b" && _tutoDedeLaBraisePrefab != null) 
				{
					GameObject.Instantiate(_tutoDedeLaBraisePrefab);
					tutoLaunched = true;
				}
				else if(levelName == "Map_05a" && _tutoCoverPrefab != null) 
				{
					GameObject.Instantiate(_tutoCoverPrefab);
					tutoLaunched = true;
				}
			}

			if(!tutoLaunched)
			{
				if(MachineGunTuto(_forcedNextTuto) && _tutoMachineGunPrefab != null) 
				{
					GameObject.Instantiate(_tutoMachineGunPrefab);
				}
				else if(_forcedNextTuto == EForcedTuto.E_FORCED_TUTO_GOOD_BY)
				{
					Debug.LogError("[TutoInstantiator] The tuto Goodby is not launched directly in a normal case...");
					GameObject.Instantiate(_tutoGoodByPrefab);
				}
			}
		}
		else if(MissionVariables.Instance != null && MissionVariables.Instance.nextMission == WaveManager.EMission.E_MISSION_TUTO)
		{
			// Tutorial missions have prefabs only for Map_01 and Map_02a; any other level, or a
			// missing prefab, logs an error and spawns nothing.
			if(levelName == "Map_01" && _tutoFirstMissionPrefab != null)
				GameObject.Instantiate(_tutoFirstMissionPrefab);
			else if(levelName == "Map_02a" && _tutoSecondMissionPrefab != null)
				GameObject.Instantiate(_tutoSecondMissionPrefab);
			else
				Debug.LogError("[TutoInstantiator] Attempting to launch a Tuto mission on " + levelName + "!");
		}
		else
		{
			// Each check treats a missing key like a stored false, so a fresh profile sees every
			// tutorial as unfinished. Each spawn returns at once, so a level-specific tutorial
			// also blocks the machine gun one below. This flag is read from E_GLOBAL, while the
			// later ones use E_VALUE_STORED.
			if(!UserSettings.Instance.GetStoredValue(Valbezo.Game.EEnvDict.E_GLOBAL, "hasFinishTuto3", out hasFinishBaseTuto) || !hasFinishBaseTuto)
			{
				if(levelName == "Map_02b" && _tutoThirdMissionPrefab != null)
				{
					GameObject.Instantiate(_tutoThirdMissionPrefab);
					return;
				} 
			}
			
			if(!UserSettings.Instance.GetStoredValue(Valbezo.Game.EEnvDict.E_VALUE_STORED, "hasFinishTutoVisibilityAndDestructible", out hasFinishBaseTuto) || !hasFinishBaseTuto)
			{
				if(levelName == "Map_03a" && _tutoVisibilityAndDestructiblePrefab != null) 
				{
					GameObject.Instantiate(_tutoVisibilityAndDestructiblePrefab);
					return;
				}
			}

			// The key joins the level name with the enum name, giving Map_04bE_MISSION_EASY, so
			// this tutorial keeps appearing until that key is stored true.
			if(!UserSettings.Instance.GetStoredValue(Valbezo.Game.EEnvDict.E_VALUE_STORED, "Map_04b" + WaveManager.EMission.E_MISSION_EASY, out hasFinishDedeTuto) || !hasFinishDedeTuto)
			{
				if(levelName == "Map_04b" && _tutoDedeLaBraisePrefab != null) 
				{
					GameObject.Instantiate(_tutoDedeLaBraisePrefab);
					return;
				}
			}

			if(!UserSettings.Instance.GetStoredValue(Valbezo.Game.EEnvDict.E_VALUE_STORED, "hasFinishTutoCover", out hasFinishBaseTuto) || !hasFinishBaseTuto)
			{
				if(levelName == "Map_05a" && _tutoCoverPrefab != null) 
				{
					GameObject.Instantiate(_tutoCoverPrefab);
					return;
				}
			}
			
			if(!UserSettings.Instance.GetStoredValue(Valbezo.Game.EEnvDict.E_VALUE_STORED, "hasFinishTutoMachineGun", out hasFinishBaseTuto) || !hasFinishBaseTuto)
			{
				// Not tied to a level: any map spawns it once MissionVariables is initialised and
				// the machine gun is the equipped double long press weapon.
				if(MissionVariables.Instance != null && MissionVariables.Instance.Init && MissionVariables.EquippedDoubleLongPressWeapon == AbstractWeapon.EWeapon.E_MACHINEGUN && _tutoMachineGunPrefab != null)
					GameObject.Instantiate(_tutoMachineGunPrefab);
			}
		}
	}

	/// <summary>
	/// Whenever a tutorial prefab is spawned here, LaunchWave is not called in this call.
	/// </summary>
	public void LaunchWaveOrNextTuto(bool fromBaseTuto)
	{
		bool tutoStartConditions = false;
		
		if(tutoStartConditions)
		{
			if(MachineGunTuto(_forcedNextTuto) && fromBaseTuto && _tutoMachineGunPrefab != null)
			{
				GameObject.Instantiate(_tutoMachineGunPrefab);
			}
			else if(GoodByTuto(_forcedNextTuto))
			{
				GameObject.Instantiate(_tutoGoodByPrefab);
			}
			else
			{
				CavemenSingleton.WaveManagerInstance.LaunchWave();
			}
		}
		else
		{			
			bool hasFinished = false;

			// With tutorials off, the wave starts immediately and no stored flag is read.
			if(TutoDeactivated())
			{
				Debug.Log ("[TutoInstantiator] Tuto Deactivated!");
				CavemenSingleton.WaveManagerInstance.LaunchWave();
				return;
			}

			// The out argument is written before && reads it, so hasFinished ends true only when
			// the key exists and holds true.
			hasFinished = UserSettings.Instance.GetStoredValue(Valbezo.Game.EEnvDict.E_VALUE_STORED, "hasFinishTutoMachineGun", out hasFinished) && hasFinished;
			if(!hasFinished && MissionVariables.Instance != null && MissionVariables.Instance.Init && MissionVariables.EquippedDoubleLongPressWeapon == AbstractWeapon.EWeapon.E_MACHINEGUN && _tutoMachineGunPrefab != null)
			{
				GameObject.Instantiate(_tutoMachineGunPrefab);
			}
			else
			{
				bool tutoVisibilityDone = UserSettings.Instance.GetStoredValue(Valbezo.Game.EEnvDict.E_VALUE_STORED, "hasFinishTutoVisibilityAndDestructible", out tutoVisibilityDone) && tutoVisibilityDone;
				bool tutoCoverDone = UserSettings.Instance.GetStoredValue(Valbezo.Game.EEnvDict.E_VALUE_STORED, "hasFinishTutoCover", out tutoCoverDone) && tutoCoverDone;
				bool tutoGoodByDone = UserSettings.Instance.GetStoredValue(Valbezo.Game.EEnvDict.E_VALUE_STORED, "hasFinishTutoGoodBy", out tutoGoodByDone) && tutoGoodByDone;

				// GoodBy needs cover, visibility and machine gun all finished and itself not yet
				// stored. For example, with cover and visibility done but the machine gun tutorial
				// unfinished and that weapon not equipped, the wave is launched instead.
				if(tutoCoverDone && tutoVisibilityDone && hasFinished && !tutoGoodByDone && _tutoGoodByPrefab != null)
				{
					GameObject.Instantiate(_tutoGoodByPrefab);
				}
				else
				{
					CavemenSingleton.WaveManagerInstance.LaunchWave();
				}
			}
		}
	}
}
