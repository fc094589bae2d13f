/*
 * Keeps running totals of player actions across sessions and unlocks platform achievements once a
 * total passes a threshold set in the inspector. Awake reloads each total from the SAVE store of
 * UserSettings, subscribes to in-game state changes and wires three event analyzers (cards, coins,
 * kills) whose Handler callbacks raise the totals. Every total is changed through a property whose
 * setter writes the new value straight back to storage. A hut mission runs only after the tutorial
 * has ended and while its achievement is still locked, and Update ticks it only during the INGAME
 * state.
 */
using UnityEngine;

public class AchievementManager : MonoBehaviour
{
	/// <summary>
	/// Thresholds are compared with a strict greater-than, so with 10 the unlock fires on the 11th
	/// event, and with 0 it fires on the first.
	/// </summary>
	[SerializeField] private int _CollectBonusCardCount = 0;
	[SerializeField] private int _GamePlayedCount = 0;
	[SerializeField] private int _CollectCoinCount = 0;
	
	/// <summary>
	/// Copied into the HutMission Duration when InitializeAchievementDetectors builds the mission;
	/// changing it later has no effect on a mission already created.
	/// </summary>
	[SerializeField] private int _HutDamageResistanceInSeconds = 0;
	[SerializeField] private int _KillEnemyWithGlobal = 0;
	[SerializeField] private int _KillTRexCount = 0;
	[SerializeField] private int _KillMammothCount = 0;
	[SerializeField] private int _KillSabertotthCount = 0;
	[SerializeField] private int _KillCavemenWithPiercing = 0;
	
	/// <summary>
	/// Backing fields are filled by Awake and are meant to change only through the properties
	/// below, so that each change is saved.
	/// </summary>
	private int	_totalCardCollected;
	private int	_totalGamePlayed;
	private int _totalCoinCollected;
	private int _totalEnemyKilledWithGlobal;
	
	private int _totalTRexKilled;
	private int _totalMammothKilled;
	private int _totalSabertotthKilled;
	private int _totalCavemenKilledWithPiercing;
	
	/// <summary>
	/// The setter saves on every assignment, so a line such as TotalCardCollected + 1 reads the old
	/// total, stores the new one and writes it to storage at once.
	/// </summary>
	public int TotalCardCollected 
	{ 
		get { return _totalCardCollected; } 
		set 
		{ 
			_totalCardCollected = value;	
			Valbezo.Game.UserSettings.Instance.SetStoredValue( Valbezo.Game.EEnvDict.SAVE, "Achievement_TotalCardCollected" , _totalCardCollected );
		} 
	}
	
	public int TotalGamePlayed 
	{ 
		get { return _totalGamePlayed; } 
		set 
		{ 
			_totalGamePlayed = value;	
			Valbezo.Game.UserSettings.Instance.SetStoredValue( Valbezo.Game.EEnvDict.SAVE, "Achievement_TotalGamePlayed" , _totalGamePlayed );
		} 
	}
	
	public int TotalCoinCollected 
	{ 
		get { return _totalCoinCollected; } 
		set 
		{ 
			_totalCoinCollected = value;	
			Valbezo.Game.UserSettings.Instance.SetStoredValue( Valbezo.Game.EEnvDict.SAVE, "Achievement_TotalCoinCollected" , _totalCoinCollected );
		} 
	}
	
	/// <summary>
	/// The counters from here on are private and follow the same save-on-set pattern as the public
	/// ones above.
	/// </summary>
	private int TotalEnemyKilledWithGlobal 
	{ 
		get { return _totalEnemyKilledWithGlobal; } 
		set 
		{ 
			_totalEnemyKilledWithGlobal = value;	
			Valbezo.Game.UserSettings.Instance.SetStoredValue( Valbezo.Game.EEnvDict.SAVE, "Achievement_TotalEnemyKilledWithGlobal" , 
				_totalEnemyKilledWithGlobal );
		} 
	}
	
	private int TotalTRexKilled 
	{ 
		get { return _totalTRexKilled; } 
		set 
		{ 
			_totalTRexKilled = value;	
			Valbezo.Game.UserSettings.Instance.SetStoredValue( Valbezo.Game.EEnvDict.SAVE, "Achievement_TotalTRexKilled" , _totalTRexKilled );
		} 
	}
	
	private int TotalMammothKilled 
	{ 
		get { return _totalMammothKilled; } 
		set 
		{ 
			_totalMammothKilled = value;	
			Valbezo.Game.UserSettings.Instance.SetStoredValue( Valbezo.Game.EEnvDict.SAVE,"Achievement_TotalMammothKilled" , _totalMammothKilled );
		} 
	}
	
	private int TotalSabertotthKilled 
	{ 
		get { return _totalSabertotthKilled; } 
		set 
		{ 
			_totalSabertotthKilled = value;	
			Valbezo.Game.UserSettings.Instance.SetStoredValue( Valbezo.Game.EEnvDict.SAVE,"Achievement_TotalSabertotthKilled" , _totalSabertotthKilled );
		} 
	}
	
	private int TotalCavemenKilledWithPiercing 
	{ 
		get { return _totalCavemenKilledWithPiercing; } 
		set 
		{ 
			_totalCavemenKilledWithPiercing = value;	
			Valbezo.Game.UserSettings.Instance.SetStoredValue( Valbezo.Game.EEnvDict.SAVE, "Achievement_TotalCavemenKilledWithPiercing" , _totalCavemenKilledWithPiercing );
		} 
	}
	
	
	private AchievementCollectCard	_achievementCollectCard;
	private AchievementCollectCoins	_achievementCollectCoins;
	private AchievementKillEnemy	_achievementKillEnemy;
	
	private bool 					_areWeInGame = false;
	private HutMission				_achievementHutDamage = null;
	private bool 					_bHasGivenUp = false;
	/// <summary>
	/// Holds one flag per ECharacType value, indexed by the enum's integer value, with the array
	/// length taken from E_NB_CHARAC_TYPE.
	/// </summary>
	private bool[]					_eachEnemyTypeKilled = new bool[(int)CharacUtils.ECharacType.E_NB_CHARAC_TYPE];
	/// <summary>
	/// The setter stores the flags as one character per index in order, so [true, false, true] is
	/// saved as "101"; Awake reads the string back in that same order.
	/// </summary>
	private bool[]					EachEnemyTypeKilled
	{
		get { return _eachEnemyTypeKilled;}
		set
		{
			_eachEnemyTypeKilled = value;
			string str = string.Empty;
			foreach (bool killed in _eachEnemyTypeKilled)
			{
				str += (killed) ? "1" : "0";
			}
			Valbezo.Game.UserSettings.Instance.SetStoredValue( Valbezo.Game.EEnvDict.SAVE, "Achievement_EachEnemyTypeKilled", str );
		}
	}

	// Use this for initialization
	void Awake () 
	{
		// Reads back the keys written by the property setters; the key strings must match exactly
		// or the totals will not carry over between sessions.
		Valbezo.Game.UserSettings.Instance.GetStoredValue( Valbezo.Game.EEnvDict.SAVE, "Achievement_TotalCardCollected", out _totalCardCollected );
		Valbezo.Game.UserSettings.Instance.GetStoredValue( Valbezo.Game.EEnvDict.SAVE, "Achievement_TotalGamePlayed", out _totalGamePlayed );
		Valbezo.Game.UserSettings.Instance.GetStoredValue( Valbezo.Game.EEnvDict.SAVE, "Achievement_TotalCoinCollected", out _totalCoinCollected );
		Valbezo.Game.UserSettings.Instance.GetStoredValue( Valbezo.Game.EEnvDict.SAVE, "Achievement_TotalEnemyKilledWithGlobal", out _totalEnemyKilledWithGlobal );
		Valbezo.Game.UserSettings.Instance.GetStoredValue( Valbezo.Game.EEnvDict.SAVE, "Achievement_TotalTRexKilled", out _totalTRexKilled );
		Valbezo.Game.UserSettings.Instance.GetStoredValue( Valbezo.Game.EEnvDict.SAVE, "Achievement_TotalMammothKilled", out _totalMammothKilled );
		Valbezo.Game.UserSettings.Instance.GetStoredValue( Valbezo.Game.EEnvDict.SAVE, "Achievement_TotalSabertotthKilled", out _totalSabertotthKilled );
		Valbezo.Game.UserSettings.Instance.GetStoredValue( Valbezo.Game.EEnvDict.SAVE, "Achievement_TotalCavemenKilledWithPiercing", out _totalCavemenKilledWithPiercing );
		string tmpStr;
		// The string is parsed only when a stored value is found, and each index i reads
		// tmpStr[i], so the saved string must be at least as long as the flag array.
		if (Valbezo.Game.UserSettings.Instance.GetStoredValue( Valbezo.Game.EEnvDict.SAVE, "Achievement_EachEnemyTypeKilled", out tmpStr ))
		{
			for (int i = 0; i < _eachEnemyTypeKilled.Length; i++)
			{
				_eachEnemyTypeKilled[i] = (tmpStr[i]=='1') ? true : false;
			}
		}
		
		// Unsubscribed again in OnDestroy through Destroy.
		CavemenSingleton.InGameFlow.InGameFlowHasChangeState += OnChangedState;
		
		// Each analyzer gets its Handler attached before Init is called.
		_achievementCollectCard = new AchievementCollectCard();
		_achievementCollectCard.Handler += OnCollectCard;
		_achievementCollectCard.Init();
		
		_achievementCollectCoins = new AchievementCollectCoins();
		_achievementCollectCoins.Handler += OnCollectCoin;
		_achievementCollectCoins.Init();
		
		_achievementKillEnemy = new AchievementKillEnemy();
		_achievementKillEnemy.Handler += OnEnemyKilled;
		_achievementKillEnemy.Init();
		
		// If the tutorial has not ended, _achievementHutDamage stays null and Update skips it
		// until InitializeAchievementDetectors runs.
		bool tutoEnded;
		Valbezo.Game.UserSettings.Instance.GetStoredValue(Valbezo.Game.EEnvDict.Player, "TutorialEnded", out tutoEnded);
		if (tutoEnded)
		{
			InitializeAchievementDetectors();
		}
			
	}
	
	public void InitializeAchievementDetectors()
	{
		// Once the hut achievement is unlocked, no mission is created, so Update has nothing to
		// tick.
		if (!Valbezo.UserGameCenterCW.Instance.IsAchievementUnlocked(Valbezo.EAchievementsCW.E_ACHIEVEMENT_11_PROTECT_HUT))
		{
			_achievementHutDamage = new HutMission();
			HutMission.HutMissionProperties props = new HutMission.HutMissionProperties();
			props.Duration = _HutDamageResistanceInSeconds;
			_achievementHutDamage.Properties = props;
			_achievementHutDamage.Name = "_achievementHutDamage";
			_achievementHutDamage.Handler += OnHutMissionSucceed;
			_achievementHutDamage.Init();
		}
	}
	
	private void Destroy()
	{
		CavemenSingleton.InGameFlow.InGameFlowHasChangeState -= OnChangedState;
	}
	
	private void OnDestroy()
	{
		Destroy();
	}
	
	/// <summary>
	/// A game counts as played only if it reaches DISABLED without a PAUSE after its last INGAME.
	/// INGAME, PAUSE, INGAME, DISABLED counts; INGAME, PAUSE, DISABLED does not.
	/// </summary>
	private void OnChangedState( CavemenInGameFlow.E_INGAME_STATE newState )
	{
		if (newState == CavemenInGameFlow.E_INGAME_STATE.DISABLED )
		{
			if (!_bHasGivenUp)
			{
				// The total is raised before the check, so with _GamePlayedCount at 3 the unlock
				// first fires when the fourth counted game ends.
				TotalGamePlayed = TotalGamePlayed + 1;
				if (TotalGamePlayed > _GamePlayedCount)
				{
					Valbezo.UserGameCenterCW.Instance.UnlockAchievements(Valbezo.EAchievementsCW.E_ACHIEVEMENT_08_PLAY_XGAMES);
				}
			}
		}
		else if (newState == CavemenInGameFlow.E_INGAME_STATE.INGAME)
		{
			_bHasGivenUp = false;
		}
		else if (newState == CavemenInGameFlow.E_INGAME_STATE.PAUSE)
		{
			_bHasGivenUp = true;
		}
		
		// Any state other than INGAME, including PAUSE, stops Update from ticking the hut mission.
		_areWeInGame = (newState == CavemenInGameFlow.E_INGAME_STATE.INGAME);
	}
	
	private void OnCollectCard( IEventAnalyzerCaveman sender, EventData data )
	{
		TotalCardCollected = TotalCardCollected + 1;
		// This unlock request is sent for every card, not only the first; only the second
		// achievement depends on the total.
		Valbezo.UserGameCenterCW.Instance.UnlockAchievements(Valbezo.EAchievementsCW.E_ACHIEVEMENT_01_COLLECT_FIRST_CARD);
		if (TotalCardCollected > _CollectBonusCardCount)
		{
			Valbezo.UserGameCenterCW.Instance.UnlockAchievements(Valbezo.EAchievementsCW.E_ACHIEVEMENT_04_COLLECT_CARDS);
		}
	}
	
	private void OnCollectCoin( IEventAnalyzerCaveman sender, EventData data )
	{
		// The cast requires the coin analyzer to send CollectCoinEventData; StoneCoins is added,
		// so a single pickup can raise the total by more than one.
		CollectCoinEventData collectData = (CollectCoinEventData)data;
		TotalCoinCollected += collectData.StoneCoins;
			
		if (TotalCoinCollected > _CollectCoinCount)
		{
			Valbezo.UserGameCenterCW.Instance.UnlockAchievements(Valbezo.EAchievementsCW.E_ACHIEVEMENT_05_COLLECT_COINS);
		}
	}
	
	private void OnHutMissionSucceed( IEventAnalyzerCaveman sender, EventData data )
	{
		Valbezo.UserGameCenterCW.Instance.UnlockAchievements(Valbezo.EAchievementsCW.E_ACHIEVEMENT_11_PROTECT_HUT);
		// The mission is marked succeeded and unsubscribed, and the field is cleared so that
		// Update stops ticking it.
		_achievementHutDamage.Succeeded = true;
		_achievementHutDamage.Handler -= OnHutMissionSucceed;
		_achievementHutDamage = null;
	}
	
	private void OnEnemyKilled( IEventAnalyzerCaveman sender, EventData data )
	{
		PowerKillEventData killData = (PowerKillEventData)data;
		// Enemy kinds are matched by substrings of the ECharacType name instead of by exact enum
		// values.
		if (killData.CharacType.ToString().Contains("_ELITE"))
		{
			Valbezo.UserGameCenterCW.Instance.UnlockAchievements(Valbezo.EAchievementsCW.E_ACHIEVEMENT_07_KILL_LEGENDARY);
		}
		if (killData.PowerType == PowerController.EPowerType.E_GLOBAL)
		{
			TotalEnemyKilledWithGlobal += 1;
			if (TotalEnemyKilledWithGlobal > _KillEnemyWithGlobal)
			{
				Valbezo.UserGameCenterCW.Instance.UnlockAchievements(Valbezo.EAchievementsCW.E_ACHIEVEMENT_03_KILL_WITH_GLOBAL);
			}
		}
		
		// Both conditions must hold: the effect must be PIERCING and the type name must contain
		// "HUMAN".
		if (killData.EffectType == PowerCard.EEffectType.PIERCING && killData.CharacType.ToString().Contains("HUMAN"))
		{
			TotalCavemenKilledWithPiercing += 1;
			if (TotalCavemenKilledWithPiercing > _KillCavemenWithPiercing)
			{
				Valbezo.UserGameCenterCW.Instance.UnlockAchievements(Valbezo.EAchievementsCW.E_ACHIEVEMENT_02_BEAT_CAVEMEN_PIERCING);	
			}
		}
		
		// The getter returns the field's own array, so the writes below change the stored flags in
		// place. The reassignment further down is what saves them.
		bool[] enemyKilled = EachEnemyTypeKilled;
		if (killData.CharacType.ToString().Contains("_FEMALE"))
		{
			 enemyKilled[(int)CharacUtils.ECharacType.E_FEMALE_CAVEMAN] = true;
		}
		if (killData.CharacType.ToString().Contains("_MALE"))
		{
			 enemyKilled[(int)CharacUtils.ECharacType.E_MALE_CAVEMAN] = true;
		}
		if (killData.CharacType.ToString().Contains("_MAMMOTH"))
		{
			enemyKilled[(int)CharacUtils.ECharacType.E_MAMMOTH] = true;
			// A kill raises the matching total and sets its flag in the same branch.
			TotalMammothKilled+=1;
			if (TotalMammothKilled > _KillMammothCount)
			{
				Valbezo.UserGameCenterCW.Instance.UnlockAchievements(Valbezo.EAchievementsCW.E_ACHIEVEMENT_06_KILL_MAMMOTH);
			}
		}
		if (killData.CharacType.ToString().Contains("_TIGERS"))
		{
			enemyKilled[(int)CharacUtils.ECharacType.E_TIGERS] = true;
			TotalSabertotthKilled+=1;
			if (TotalSabertotthKilled > _KillSabertotthCount)
			{
				Valbezo.UserGameCenterCW.Instance.UnlockAchievements(Valbezo.EAchievementsCW.E_ACHIEVEMENT_10_KILL_SABERTOTTH);
			}
		}
		// Triceratops kills only set the flag and keep no total of their own.
		if (killData.CharacType.ToString().Contains("_TRICERATOPS"))
		{
			enemyKilled[(int)CharacUtils.ECharacType.E_TRICERATOPS] = true;
		}
		if (killData.CharacType.ToString().Contains("_T_REX"))
		{
			enemyKilled[(int)CharacUtils.ECharacType.E_T_REX] = true;
			TotalTRexKilled+=1;
			if (TotalTRexKilled > _KillTRexCount)
			{
				Valbezo.UserGameCenterCW.Instance.UnlockAchievements(Valbezo.EAchievementsCW.E_ACHIEVEMENT_12_KILL_TREX);
			}
		}
		
		// Assigning the same array back runs the setter, which saves the updated flags.
		EachEnemyTypeKilled = enemyKilled;
		
		// Starts true and ANDs every flag, so the result is true only when every index of the
		// array has been set.
		bool allTypeKilled = true;
		foreach (bool killed in enemyKilled)
		{
			allTypeKilled &= killed;
		}
		if (allTypeKilled)
		{
			Valbezo.UserGameCenterCW.Instance.UnlockAchievements(Valbezo.EAchievementsCW.E_ACHIEVEMENT_09_KILL_EACH_TYPE);
		}
	}
	
	// Update is called once per frame
	private void Update () 
	{
		// The mission is ticked through its IUpdatable interface only while it exists and the
		// state is INGAME.
		if (_achievementHutDamage != null
			&& _areWeInGame)
		{
			((IUpdatable)_achievementHutDamage).Update();
		}
	}
}
