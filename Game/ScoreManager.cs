/*
 * Tracks one mission's score and turns it into saved player progress. Scored deaths reported
 * through Hittable's global event add points scaled by the sum of a kill-streak multiplier and a
 * mission multiplier. Two GameplayTimers, advanced in Update while in game, decide when the streak
 * resets and when the streak multiplier falls back. Awake subscribes to game-wide events and
 * OnStartExitScene removes them, with OnDestroy calling it if that has not already happened. When
 * WaveManager reports the mission's end, EndMission writes time, high score, XP, level and
 * lifetime totals to UserSettings, and the end-of-mission getters log an error if read earlier.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Valbezo;
using Valbezo.Game;

public class ScoreManager : MonoBehaviour {
	/// <summary>
	/// Counts characters whose Character event reports a death, separately from the scored Hittable
	/// deaths that drive points.
	/// </summary>
	private int _nbKilledThisMission;
	private int _nbPoints;
	private int _nbUsedContinues;
	private bool _missionHasBeenSurrendered;
	private int _highScoreInThisMission;
	private bool _isHighScore;

	private int _nbXpEarned;
	private LevelInfo _previousLevelInfo;

	/// <summary>
	/// Raised by one for each succeeded mission objective and added to the streak multiplier in
	/// every point award and multiplier event.
	/// </summary>
	private int _missionMultiplicator;

	private int _currentKillStreak;
	private float _missionTime;
	/// <summary>
	/// Set by EndMission; the getters guarded by LogIfMissionHasNotEnded log an error while it is
	/// still false.
	/// </summary>
	private bool _hasProcessEndMission = false;
	/// <summary>
	/// True from Awake until OnStartExitScene, so OnDestroy unsubscribes only when the exit-scene
	/// path has not already done it.
	/// </summary>
	private bool _registeredOnExitScene = false;

	/// <summary>
	/// xpThreshold is measured within the level, because GiveXp resets or reduces TotalXp on each
	/// level-up.
	/// </summary>
	public class Level
	{
		public Level(string name, string spriteName, int upToXp, params KeyValuePair<string, int>[] shopItemGifts)
		{
			levelKeyLoc = name;
			levelSpriteName = spriteName;
			xpThreshold = upToXp;
		}

		public string levelKeyLoc;
		public string levelSpriteName;
		public int xpThreshold;
	}

	/// <summary>
	/// killStreakTimer restarts on every scored kill; when it runs out the streak resets and
	/// multiplierTimer starts as a grace period before the multiplier drops back to 1.
	/// </summary>
	[SerializeField] GameplayTimer killStreakTimer = new GameplayTimer();
	[SerializeField] GameplayTimer multiplierTimer = new GameplayTimer();
	int _currentMultiplicator = 1;

	/// <summary>
	/// Indexed by multiplier minus two, so entry 0 plays on reaching x2; multipliers past the
	/// array's end play nothing.
	/// </summary>
	[SerializeField]
	AudioClip[] _multipliersSounds = new AudioClip[]{};

	bool useMultiplier = true;

	[Serializable]
	class KillStreakMention
	{
		public int killStreakThreshold;
		public string localizationId = "locId";
	}

	/// <summary>
	/// MultiplierFromKillStreak stops at the first entry above the current streak, so the values
	/// are meant to be in ascending order.
	/// </summary>
	[SerializeField]
	List<int> killStreakThresholds = new List<int>();
	[SerializeField]
	List<KillStreakMention> killStreakMentions = new List<KillStreakMention>();

	Dictionary<int, string> killStreakMentionsByThreshold = new Dictionary<int, string>();


	/// <summary>
	/// Handlers receive the previous streak multiplier and the new total including the mission
	/// multiplier.
	/// </summary>
	public delegate void MultiplierHasChanged( int oldMultiplier, int newMultiplier);

	public event MultiplierHasChanged MultiplierHasChangedEvent;

	public delegate void PointsHaveBeenEarned( int nbPoints, int currentMultipler, Hittable deadObject);

	public event PointsHaveBeenEarned PointsHaveBeenEarnedEvent;

	public delegate void killStreakMentionHaveBeenEarned( string locId );

	public event killStreakMentionHaveBeenEarned killStreakMentionHaveBeenEarnedEvent;

	public LevelInfo PreviousLevelInfo{ get{ return _previousLevelInfo; } set { _previousLevelInfo = value; } }

	public float MissionTime
	{
		get
		{
			return _missionTime;
		}
	}

	public int NbPoints{
		get{ return _nbPoints; }
	}

	public int HighScoreForThisMission
	{
		get
		{ 
			LogIfMissionHasNotEnded("HighScoreForThisMission");
			return _highScoreInThisMission;
		}
	}

	public bool IsHighScore
	{
		get
		{ 
			LogIfMissionHasNotEnded("IsHighScore");
			return _isHighScore;
		}
	}

	public int NbKilledThisMission{
		get{ return _nbKilledThisMission; }
	}

	public int CurrentMultiplier{
		get
		{
			return _currentMultiplicator;
		}
	}

	/// <summary>
	/// One minus the kill-streak timer's ratio while only that timer runs; 0 during the grace timer
	/// or when neither runs.
	/// </summary>
	public float KillStreakRatio{
		get
		{
			if(multiplierTimer.inTimer)
				return 0;

			if (killStreakTimer.inTimer)
				return 1 - killStreakTimer.timerRatio;

			return 0;
		}
	}

	/// <summary>
	/// One minus the grace timer's ratio while it runs, a full 1 while only the streak timer runs,
	/// and 0 whenever the streak multiplier is 1.
	/// </summary>
	public float MultiplierRatio
	{
		get
		{
			if(multiplierTimer.inTimer && _currentMultiplicator > 1)
				return 1 - multiplierTimer.timerRatio;

			if (killStreakTimer.inTimer && _currentMultiplicator > 1)
				return 1;

			return 0;
		}
	}

	public int NbXpEarned
	{
		get
		{ 
			LogIfMissionHasNotEnded("NbXpEarned");
			return _nbXpEarned;
		}
	}

	/// <summary>
	/// Reads the record CheckHighScore writes under the key "&lt;difficulty&gt;HighScore",
	/// returning 0 when none is stored.
	/// </summary>
	public static int HighScore( WaveManager.EDifficulty difficulty )
	{
		int highScoreInTable = 0;
		string key = difficulty.ToString() + "HighScore";
		if ( !UserSettings.Instance.GetStoredValue(EEnvDict.PUBLIC, key, out highScoreInTable) )
		{
			highScoreInTable = 0;
		}
		return highScoreInTable;
	}

	/// <summary>
	/// Reads the value CheckTimes writes under the same "&lt;difficulty&gt;BestTime" key, or 0 when
	/// none is stored.
	/// </summary>
	public static int BestTime( WaveManager.EDifficulty difficulty )
	{
		int bestTime = 0;
		string key = difficulty.ToString() + "BestTime";
		if ( !UserSettings.Instance.GetStoredValue(EEnvDict.PUBLIC, key, out bestTime) )
		{
			bestTime = 0;
		}
		return bestTime;
	}

	/// <summary>
	/// Lifetime totals that SaveScore increases at each mission end.
	/// </summary>
	public static float TotalTimePlayed 
	{
		get 
		{
			float totalTimePlayed = 0;
			UserSettings.Instance.GetStoredValue(EEnvDict.PUBLIC, "TotalTimePlayed", out totalTimePlayed);
			return totalTimePlayed;
		}
	}

	public static int TotalScore 
	{
		get 
		{
			int totalScore = 0;
			UserSettings.Instance.GetStoredValue(EEnvDict.PUBLIC, "TotalScore", out totalScore);
			return totalScore;
		}
	}

	public static int TotalEnemiesKilled 
	{
		get 
		{
			int totalEnemiesKilled = 0;
			UserSettings.Instance.GetStoredValue(EEnvDict.PUBLIC, "TotalEnemiesKilled", out totalEnemiesKilled);
			return totalEnemiesKilled;
		}
	}


	/// <summary>
	/// Removes the static subscriptions if the exit-scene path never ran, so those events stop
	/// reaching a destroyed component.
	/// </summary>
	void OnDestroy()
	{
		if (_registeredOnExitScene)
		{
			OnStartExitScene();
		}

		CavemenSingleton.ScoreManagerInstance = null;
	}

	void Awake()
	{
		CavemenSingleton.ScoreManagerInstance = this;

		foreach (KillStreakMention mention in killStreakMentions)
		{
			killStreakMentionsByThreshold.Add (mention.killStreakThreshold, mention.localizationId);
		}
		
		Hittable.onHittableDiedGlobalEvent += SomethingHasDied;
		killStreakTimer.timerEndedEvent += KillStreakTimerHasEnded;
		multiplierTimer.timerEndedEvent += MultiplierTimerHasEnded;

		WaveManager.MissionHasReallyFinishedEarlyEvent += EndMission;
		WaveManager.ContinueHasBeenUsedEvent += ContinueHasBeenUsed;
		WaveManager.MissionHasBeenSurrendered += MissionHasBeenSurrendered;

		Character.SomethingHappenToAnyCharacter += HandleCharacterSomethingHappenToAnyCharacter;

		WaveManager.SceneIsReadyEvent += HandleSceneIsReady;
		CavemenSingleton.MenuFlow.StartExitInGameSceneEvent += OnStartExitScene;

		_registeredOnExitScene = true;



		// Both timers start stopped, so the multiplier stays at 1 until the first scored kill.
		multiplierTimer.Stop();
		killStreakTimer.Stop();
	}

	/// <summary>
	/// Runs once per scene: resets the mission clock, listens for objective success, then
	/// unsubscribes itself.
	/// </summary>
	void HandleSceneIsReady (){

		_missionTime = 0;
		CavemenSingleton.MissionManager.OnMissionSucceeded += OnMissionChecked;
		WaveManager.SceneIsReadyEvent -= HandleSceneIsReady;
	}

	/// <summary>
	/// Keeps a lifetime kill counter per character type under "total&lt;type&gt;Killed", created at
	/// 1 on the first kill of that type.
	/// </summary>
	void HandleCharacterSomethingHappenToAnyCharacter (GameObject character, Character.ECharacterEventType eEventType){

		if ( eEventType == Character.ECharacterEventType.E_CHARACTER_EVENT_DIED )
		{
			Character c = character.GetComponent<Character>();

			int numberKilledHistory;
			string numberCharacterKilledHistory = "total" + c.characterType.ToString() + "Killed";
			if ( UserSettings.Instance.GetStoredValue(EEnvDict.PUBLIC, numberCharacterKilledHistory, out numberKilledHistory) )
			{
				UserSettings.Instance.SetStoredValue( EEnvDict.PUBLIC, numberCharacterKilledHistory, numberKilledHistory + 1 );
			}
			else
			{
				UserSettings.Instance.SetStoredValue( EEnvDict.PUBLIC, numberCharacterKilledHistory, 1 );
			}
			
			_nbKilledThisMission ++;
		}
	}

	/// <summary>
	/// Undoes every subscription made in Awake and HandleSceneIsReady; MissionManager is checked
	/// for null before its event is touched.
	/// </summary>
	void OnStartExitScene ()
	{
		Hittable.onHittableDiedGlobalEvent -= SomethingHasDied;
		killStreakTimer.timerEndedEvent -= KillStreakTimerHasEnded;
		multiplierTimer.timerEndedEvent -= MultiplierTimerHasEnded;
		
		WaveManager.MissionHasReallyFinishedEarlyEvent -= EndMission;
		WaveManager.ContinueHasBeenUsedEvent -= ContinueHasBeenUsed;
		WaveManager.MissionHasBeenSurrendered -= MissionHasBeenSurrendered;

		CavemenSingleton.MenuFlow.StartExitInGameSceneEvent -= OnStartExitScene;
		WaveManager.SceneIsReadyEvent -= HandleSceneIsReady;

		_registeredOnExitScene = false;

		Character.SomethingHappenToAnyCharacter -= HandleCharacterSomethingHappenToAnyCharacter;

		if (CavemenSingleton.MissionManager != null)
			CavemenSingleton.MissionManager.OnMissionSucceeded -= OnMissionChecked;
	}

	/// <summary>
	/// Timers advance only while InGame is true, and the mission clock stops once WaveManager marks
	/// the mission finished.
	/// </summary>
	void Update()
	{
		if( CavemenSingleton.InGameFlow.InGame )
		{
			killStreakTimer.Update();
			multiplierTimer.Update();

			if( !CavemenSingleton.WaveManagerInstance.MissionIsFinished )
			{
				_missionTime += Time.deltaTime;
			}
		}
	}

	void ContinueHasBeenUsed()
	{
		_nbUsedContinues ++;
	}

	void MissionHasBeenSurrendered()
	{
		_missionHasBeenSurrendered = true;
	}

	/// <summary>
	/// Order matters: CheckHighScore fills the high-score fields, ProcessXp captures the previous
	/// level before awarding XP, SaveScore adds to lifetime totals, and Save persists it all.
	/// additionalXp stays 0 here.
	/// </summary>
	void EndMission(bool bVictory, WaveManager.EDifficulty difficulty )
	{
		int additionalXp = 0;

		_hasProcessEndMission = true;

		bool firstTimeCompleted = false;
		bool bAlreadyCompletedMission;
		if (!UserSettings.Instance.GetStoredValue(EEnvDict.PUBLIC, difficulty.ToString(), out bAlreadyCompletedMission) || !bAlreadyCompletedMission)
		{
			firstTimeCompleted = true;
		}
		else
		{
			firstTimeCompleted = false;
		}

		// Save that mission has been completed (even when player died)
		UserSettings.Instance.SetStoredValue(EEnvDict.PUBLIC, difficulty.ToString(), true);
		
		CheckTimes( difficulty );
		CheckHighScore(difficulty);
		
		// A defeat in a tutorial that cannot be lost earns no XP, but PreviousLevelInfo is still
		// set so it is filled on every path.
		if(TutoManager.Instance != null && TutoManager.Instance.MissionIsNotLoosable && !bVictory)
		{
			_nbXpEarned = 0;
			_previousLevelInfo = GetCurrentLevelInfo();
		}
		else
		{
			ProcessXp(difficulty, additionalXp);
		}


		// Owning this shop item grants the money item an extra amount equal to the level's stone
		// coins.
		if ( Shop.Instance.GetGameItem("CoinMultiplierItem1").IsOwned )
		{
			Shop.Instance.GetGameItem(Shop.Instance.MoneyName).Give( CavemenSingleton.StoneCoinsTokenManager.LevelStoneCoins );
		}
		
		SaveScore();
		UserSettings.Instance.Save();
	}

	/// <summary>
	/// Keeps the larger of the stored and current mission time and bumps the play counter. Example:
	/// stored 90, mission 120.5 gives 120.5; counter 3 becomes 4.
	/// </summary>
	void CheckTimes( WaveManager.EDifficulty difficulty )
	{
		string sDifficulty = difficulty.ToString();
		string storingBestTimeKey = sDifficulty + "BestTime";
		string storingTimesPlayedKey = sDifficulty + "TimesPlayed";
		
		int bestTime = 0;
		bool getBestTime = UserSettings.Instance.GetStoredValue( EEnvDict.PUBLIC, storingBestTimeKey, out bestTime );

		if( !getBestTime || _missionTime > bestTime )
		{
			UserSettings.Instance.SetStoredValue(EEnvDict.PUBLIC, storingBestTimeKey, _missionTime);
		}

		int numberTimesMissionPlayed;
		if( !UserSettings.Instance.GetStoredValue( EEnvDict.PUBLIC, storingTimesPlayedKey, out numberTimesMissionPlayed ) )
		{
			numberTimesMissionPlayed = 0;
		}
		UserSettings.Instance.SetStoredValue( EEnvDict.PUBLIC, storingTimesPlayedKey, numberTimesMissionPlayed + 1 );

		UserSettings.Instance.Save();
	}
	
	/// <summary>
	/// On a first or beaten record, stores the points and submits them with the difficulty as
	/// ranking id; otherwise _highScoreInThisMission holds the stored record. Example: record 1200,
	/// points 1500 stores 1500 and sets IsHighScore; points 1000 leaves HighScoreForThisMission at
	/// 1200.
	/// </summary>
	void CheckHighScore( WaveManager.EDifficulty difficulty )
	{
		string sDifficulty = difficulty.ToString();
		string storingKey = sDifficulty + "HighScore";
		int storingSumKey = 0;
		
		bool getHighScore = UserSettings.Instance.GetStoredValue( EEnvDict.PUBLIC, storingKey, out _highScoreInThisMission );
		
		if( !getHighScore || _nbPoints > _highScoreInThisMission )
		{
			_isHighScore = true;
			storingSumKey = getHighScore ? _nbPoints - _highScoreInThisMission : _nbPoints;
			_highScoreInThisMission = _nbPoints;
			UserSettings.Instance.SetStoredValue(EEnvDict.PUBLIC, storingKey, _nbPoints);
			
			UserGameCenter.Instance.SubmitRanking( (uint)difficulty, _nbPoints );
		}
	}

	/// <summary>
	/// Adds this mission's time and points to the lifetime totals and increments the games-played
	/// counter.
	/// </summary>
	void SaveScore()
	{
		
		float oldTimePlayed = 0;
		UserSettings.Instance.GetStoredValue(EEnvDict.PUBLIC, "TotalTimePlayed", out oldTimePlayed );
		
		oldTimePlayed += _missionTime;
		
		UserSettings.Instance.SetStoredValue(EEnvDict.PUBLIC, "TotalTimePlayed", oldTimePlayed);
		
		int oldTotalScore = 0;
		
		UserSettings.Instance.GetStoredValue(EEnvDict.PUBLIC, "TotalScore", out oldTotalScore );
		
		oldTotalScore += _nbPoints;
		
		UserSettings.Instance.SetStoredValue(EEnvDict.PUBLIC, "TotalScore", oldTotalScore);
		
		int numberGamedPlayed = 0;
		UserSettings.Instance.GetStoredValue(EEnvDict.PUBLIC, "NumberGamedPlayed", out numberGamedPlayed);
		numberGamedPlayed ++;
		UserSettings.Instance.SetStoredValue(EEnvDict.PUBLIC, "NumberGamedPlayed", numberGamedPlayed);
	}

	/// <summary>
	/// XP equals points, and GiveXp stops at the next threshold. Example: threshold 1000, TotalXp
	/// 800, 500 points earns 200, TotalXp resets to 0, the level rises by one and the other 300 is
	/// dropped.
	/// </summary>
	void ProcessXp (WaveManager.EDifficulty difficulty, int additionalXp)
	{
		_previousLevelInfo = GetCurrentLevelInfo();

		float multiplierByDifficulty = 1.0f;
		_nbXpEarned = Mathf.FloorToInt( _nbPoints * multiplierByDifficulty );
		_nbXpEarned = GiveXp( _nbXpEarned + additionalXp, true );
	}

	void LogIfMissionHasNotEnded(string sGetter)
	{
		if( !_hasProcessEndMission )
		{
			Debug.LogError( sGetter + " should not be accessed before end mission has been processed!!!" );
		}
	}

	/// <summary>
	/// During the grace timer a new streak multiplier is taken only if not lower, which also stops
	/// that timer; while the streak timer runs the multiplier follows the streak; with neither
	/// running it falls to 1.
	/// </summary>
	void UpdateCurrentMultiplier()
	{
		if( useMultiplier )
		{
			int oldMult = _currentMultiplicator;

			if (multiplierTimer.inTimer)
			{
				int nextMult = MultiplierFromKillStreak();
				
				if(nextMult >= _currentMultiplicator)
				{
					_currentMultiplicator = nextMult;
					multiplierTimer.Stop();
				}
				
			}
			else if (killStreakTimer.inTimer)
			{
				_currentMultiplicator = MultiplierFromKillStreak();
			}
			else
			{
				_currentMultiplicator = 1;
			}

			// Plays only on a rise to at least x2; reaching x3 plays _multipliersSounds[1].
			if ( _currentMultiplicator > oldMult && _currentMultiplicator >= 2 && _currentMultiplicator-2 < _multipliersSounds.Length )
			{
				CameraController cameraController = CavemenSingleton.CameraControllerInstance;
				AudioSource source = CavemenSingleton.AudioManagerInstance.PlaySoundAtPos( _multipliersSounds[_currentMultiplicator-2], cameraController.transform.position );

				// The source is temporary, so parent it to update its position
				if ( source != null )
				{
					source.transform.parent = cameraController.transform;
				}
			}

			if(_currentMultiplicator != oldMult && MultiplierHasChangedEvent != null)
			{
				Debug.LogError ( "current multi " + _currentMultiplicator + " + " + _missionMultiplicator);
				MultiplierHasChangedEvent(oldMult, _currentMultiplicator + _missionMultiplicator);
			}
		}
	}

	/// <summary>
	/// Returns one plus the count of leading thresholds at or below the streak. Example: thresholds
	/// 3, 6, 10 and streak 7 stop at index 2, giving 3; streak 0 gives 1.
	/// </summary>
	int MultiplierFromKillStreak()
	{
		int i = 0;
		for (; i < killStreakThresholds.Count ; i++)
		{
			if(killStreakThresholds[i] > _currentKillStreak)
				break;
		}
		
		return i+1;
	}

	/// <summary>
	/// Points use the multiplier in force before this kill, and the multiplier is updated last, so
	/// a raise applies from the next kill. Example: streak multiplier 2, mission multiplier 1 and a
	/// 10-point target give 30.
	/// </summary>
	void SomethingHasDied(Hittable deadHittable)
	{
		if(deadHittable.scoreProperties.participateInScore)
		{
			int nbPointEarned = (_currentMultiplicator + _missionMultiplicator) * deadHittable.scoreProperties.numberOfPoint;
			_nbPoints += nbPointEarned;


			killStreakTimer.ResetTimer();
			_currentKillStreak++;

			// A mention fires only when the streak equals a threshold exactly, once per streak.
			if(killStreakMentionsByThreshold.ContainsKey(_currentKillStreak) && killStreakMentionHaveBeenEarnedEvent != null)
			{
				killStreakMentionHaveBeenEarnedEvent(killStreakMentionsByThreshold[_currentKillStreak]);
			}

			if( PointsHaveBeenEarnedEvent != null )
			{
				PointsHaveBeenEarnedEvent( nbPointEarned, _currentMultiplicator + _missionMultiplicator, deadHittable );
			}

			UpdateCurrentMultiplier();
		}
	}

	/// <summary>
	/// Starts the grace timer unless it is already running and resets the streak; the multiplier
	/// itself changes only when the grace timer ends.
	/// </summary>
	void KillStreakTimerHasEnded()
	{
		if(!multiplierTimer.inTimer)
		{
			multiplierTimer.ResetTimer();
		}

		_currentKillStreak = 0;
	}

	void MultiplierTimerHasEnded()
	{
		UpdateCurrentMultiplier();
	}

	/// <summary>
	/// Each succeeded objective adds one to every later point award for the rest of the mission.
	/// </summary>
	void OnMissionChecked(string name)
	{
		_missionMultiplicator++;
		
		if( MultiplierHasChangedEvent != null )
			MultiplierHasChangedEvent(_currentMultiplicator, _currentMultiplicator + _missionMultiplicator );
	}

	/// <summary>
	/// Counts maps in order whose easy mission is stored as completed, stopping at the first that
	/// is not; after every map it returns mapInfos.Length.
	/// </summary>
	private static int CurrentMissionIndex()
	{
		int currentIndex = 0;
		foreach( StaticGameData.MapInfo mapInfo in StaticGameData.mapInfos )
		{
			bool bAlreadyCompletedMission;
			if ( !UserSettings.Instance.GetStoredValue(EEnvDict.PUBLIC, mapInfo.mapName + WaveManager.EMission.E_MISSION_EASY, out bAlreadyCompletedMission) || !bAlreadyCompletedMission)
			{
				break;
			}
			else
			{
				++currentIndex;
			}
		}

		return currentIndex;
	}

	public static string CurrentMissionName()
	{
		// Clamped so a fully completed list names the last map; CurrentMissionNumber is not
		// clamped and can reach Length + 1.
		int currentIndex = Mathf.Min( CurrentMissionIndex(), StaticGameData.mapInfos.Length - 1 );
		return StaticGameData.mapInfos[ currentIndex ].mapName;
	}

	public static int CurrentMissionNumber()
	{
		int currentIndex = CurrentMissionIndex();
		return currentIndex+1;
	}

	/// <summary>
	/// Snapshot of the stored level; currentXp and nextLevelXp are both within the level. Example:
	/// 250 of 1000 gives Progression 0.25, and a threshold of 0 gives 1.
	/// </summary>
	public class LevelInfo
	{
		public string keyLoc;
		public string spriteName;
		public int nextLevelXp;
		public int currentXp;
		public int levelIndex;

		public override string ToString()
		{
			return "[LevelInfo] : " + keyLoc + " currentXp = " + currentXp + " progression = " + Progression;
		}

		public int CurrentLevelDeltaXp
		{
			get { return nextLevelXp; }
		}

		public float Progression
		{
			get { return CurrentLevelDeltaXp > 0 ? Mathf.Clamp01((float)currentXp / (float)nextLevelXp) : 1f; }
		}

		public int CurrentXpInLevel
		{
			get { return currentXp; }
		}
	}

	/// <summary>
	/// Raises at most one level per call; without clamping the excess carries into the next level.
	/// At the last level, reaching the threshold earns 0 and leaves TotalXp unchanged.
	/// </summary>
	static int GiveXp(int amount, bool clampAtNextLevel)
	{
		int currentXp = TotalXp;
		LevelInfo currentLevel = GetCurrentLevelInfo();
		
		int xpEarned = 0;

		if(currentLevel.nextLevelXp <= currentXp + amount)
		{
			if(LevelIndex >= StaticGameData.levels.Length - 1)
			{
				xpEarned = 0;
			}
			else
			{
				xpEarned = clampAtNextLevel ? currentLevel.nextLevelXp - currentXp : amount;
				TotalXp = clampAtNextLevel ? 0 : amount + currentXp - currentLevel.nextLevelXp;
				LevelIndex = Mathf.Min(StaticGameData.levels.Length - 1, LevelIndex + 1);
			}
		}
		else
		{
			xpEarned = amount;			
			TotalXp = amount + currentXp;
		}

		return xpEarned;
	}
	
	public static LevelInfo GetCurrentLevelInfo()
	{
		LevelInfo levelInfo = new LevelInfo();
		
		Level currentLevel = StaticGameData.levels[LevelIndex];

		levelInfo.currentXp = TotalXp;
		levelInfo.levelIndex = LevelIndex;
		levelInfo.nextLevelXp = currentLevel.xpThreshold;
		levelInfo.keyLoc = currentLevel.levelKeyLoc;
		levelInfo.spriteName = currentLevel.levelSpriteName;

		return levelInfo;
	}
	
	public static int GetCurrentLevel()
	{
		return LevelIndex + 1;
	}

	/// <summary>
	/// XP within the current level, kept in the Player dictionary; 0 when nothing is stored.
	/// </summary>
	public static int TotalXp
	{
		get
		{
			int totalXp;
			if ( UserSettings.Instance.GetStoredValue(EEnvDict.Player, "totalXp", out totalXp) )
			{
				return totalXp;
			}
			return 0;
		}
		private set
		{
			UserSettings.Instance.SetStoredValue(EEnvDict.Player, "totalXp", value);
		}
	}
	
	/// <summary>
	/// Zero-based index into StaticGameData.levels; GetCurrentLevel returns it one-based.
	/// </summary>
	public static int LevelIndex
	{
		get
		{
			int playerLevelIndex;
			if ( UserSettings.Instance.GetStoredValue(EEnvDict.Player, "playerLevelIndex", out playerLevelIndex) )
			{
				return playerLevelIndex;
			}
			return 0;
		}
		private set
		{
			UserSettings.Instance.SetStoredValue(EEnvDict.Player, "playerLevelIndex", value);
		}
	}

}
