/*
 * Character component for a grid-based game. It maps each type to a class and tracks its state and
 * the grid cell it occupies. It also holds difficulty-scaled stats, loot and the presentation of
 * hits and deaths. Awake builds the ControllerManager, hit feedback manager and shoot properties,
 * and OnEnable and OnDisable pair the mission-finished and beat-mission subscriptions. Hits and
 * deaths arrive through the Hittable overrides SpecificHit and SpecificDeath, which compute the
 * same damage text; death also switches the controller by power type. When the mission finishes,
 * the character is handed to CharacterControllerEndGame unless it is already dying.
 */
using UnityEngine;
using System.Collections.Generic;

public class Character : Hittable
{
	public delegate void CharacterEventCallback(GameObject character, ECharacterEventType eEventType);
	public delegate void CharacterStateEventCallback(GameObject character, ECharacterState eState);

	public enum ECharacterType
	{
		E_HUMAN_WEAK_MALE = 0,
		E_HUMAN_WEAK_FEMALE,
		E_HUMAN_STANDARD_MALE,
		E_HUMAN_STANDARD_FEMALE,
		E_HUMAN_THROWING_MALE,
		E_HUMAN_THROWING_FEMALE,
		E_SAVERTOOTH_TIGERS,
		E_TRICERATOPS,
		E_MAMMOTH,
		E_T_REX,
		E_HUMAN_STANDARD_MALE_SUPER,
		E_HUMAN_STANDARD_FEMALE_SUPER,
		E_HUMAN_THROWING_MALE_SUPER,
		E_HUMAN_THROWING_FEMALE_SUPER,
		E_SAVERTOOTH_TIGERS_SUPER,
		E_TRICERATOPS_SUPER,
		E_MAMMOTH_SUPER,
		E_T_REX_SUPER,
        E_TRICERATOPS_ELITE,
        E_MAMMOTH_ELITE,
        E_T_REX_ELITE,
	}

	public enum ECharacterClass
	{
		E_CHARACTER_CLASS_LIGHT,
		E_CHARACTER_CLASS_HEAVY,
	}

	public enum ECharacterEventType
	{
		E_CHARACTER_EVENT_DIED,
		E_CHARACTER_EVENT_REALLY_DIED,
		E_CHARACTER_EVENT_HAS_ARRIVED_END,
	}

	public enum ECharacterState
	{
		E_CHARACTER_STATE_SHOOTING,
		E_CHARACTER_STATE_WALKING,
		E_CHARACTER_STATE_WALKING_TOSHOOTZONE,
		E_CHARACTER_STATE_DYING,
		E_CHARACTER_STATE_IN_THE_HUT,
		E_CHARACTER_STATE_IDLE,
	}

	/// <summary>
	/// Type-to-class lookup built once from characterTypeByClassInit; every ECharacterType value
	/// appears in it, each mapped to E_CHARACTER_CLASS_LIGHT, so the two lookup methods below never
	/// miss for a declared value.
	/// </summary>
	static Dictionary<ECharacterType, ECharacterClass> characterTypeByClass = new Dictionary<ECharacterType, ECharacterClass>(characterTypeByClassInit());

	public event CharacterEventCallback SomethingHappenToThisCharacter;
	public static event CharacterEventCallback SomethingHappenToAnyCharacter;
	public event CharacterStateEventCallback CharacterStateChanged;
	/// <summary>
	/// Raised from SpecificDeath before the death controller is chosen.
	/// </summary>
	public static event System.Action<Character> OnDieAction;

	/// <summary>
	/// Starts idle; change it through CharacterState so listeners are notified.
	/// </summary>
	ECharacterState characterState = ECharacterState.E_CHARACTER_STATE_IDLE;

	private GridCell _currentGridCell = null;
	public ECharacterType characterType = ECharacterType.E_HUMAN_STANDARD_MALE;

	[System.NonSerialized]
	public ControllerManager controller;

	[SerializeField] private int _baseHp = 20;
	[SerializeField] private int _baseDamage = 5;
	[SerializeField] private int _basePoints = 1;
	[SerializeField] private Vector3 _powerProjectileOffset = new Vector3();
	public bool DieWhenShooting = true;

	public int TurnToWaitBetweenMove = 0;
	public ShootProperties ShootProperties = new ShootProperties();

	public SpeedProperties speedProperties;

	private Color _baseColor = Color.white;


	/// <summary>
	/// Set on death and consumed by OnBeatMissionProgress, so only the character that just died
	/// shows the beat progress text.
	/// </summary>
	private bool _lastEnemyHit = false;
	/// <summary>
	/// Consumed by the next SpecificHit or SpecificDeath, which applies the forest damage malus
	/// once and then clears it.
	/// </summary>
	private bool _inForest = false;

	[SerializeField] private LootTableSet _lootTableSet;
	[SerializeField] private int _startingLootIndex;

	private HitFeedbackManager _feedbackManager;

	[SerializeField] private SimpleFx 					_soundEnemyHit;

	[SerializeField] private Renderer _enemyRenderer;

	private Material _baseMaterial;

	[SerializeField] private List<GameObject> _onomatopoeiaList;
	/// <summary>
	/// Onomatopoeia prefabs not currently playing, refilled from _onomatopoeiaList on each
	/// OnEnable.
	/// </summary>
	private List<GameObject> _remainingOnomatopoeiaList;
	private DamageProperties _lastHitInfo = null;
		
	private static Dictionary<ECharacterType, ECharacterClass> characterTypeByClassInit()
	{
		return new Dictionary<ECharacterType, ECharacterClass>
		{
			{ ECharacterType.E_HUMAN_WEAK_MALE, ECharacterClass.E_CHARACTER_CLASS_LIGHT },
			{ ECharacterType.E_HUMAN_WEAK_FEMALE, ECharacterClass.E_CHARACTER_CLASS_LIGHT },
			{ ECharacterType.E_HUMAN_STANDARD_MALE, ECharacterClass.E_CHARACTER_CLASS_LIGHT },
			{ ECharacterType.E_HUMAN_STANDARD_FEMALE, ECharacterClass.E_CHARACTER_CLASS_LIGHT },
			{ ECharacterType.E_HUMAN_THROWING_MALE, ECharacterClass.E_CHARACTER_CLASS_LIGHT },
			{ ECharacterType.E_HUMAN_THROWING_FEMALE, ECharacterClass.E_CHARACTER_CLASS_LIGHT },
			{ ECharacterType.E_SAVERTOOTH_TIGERS, ECharacterClass.E_CHARACTER_CLASS_LIGHT },
			{ ECharacterType.E_TRICERATOPS, ECharacterClass.E_CHARACTER_CLASS_LIGHT },
			{ ECharacterType.E_MAMMOTH, ECharacterClass.E_CHARACTER_CLASS_LIGHT },
			{ ECharacterType.E_T_REX, ECharacterClass.E_CHARACTER_CLASS_LIGHT },
			{ ECharacterType.E_HUMAN_STANDARD_MALE_SUPER, ECharacterClass.E_CHARACTER_CLASS_LIGHT },
			{ ECharacterType.E_HUMAN_STANDARD_FEMALE_SUPER, ECharacterClass.E_CHARACTER_CLASS_LIGHT },
			{ ECharacterType.E_HUMAN_THROWING_MALE_SUPER, ECharacterClass.E_CHARACTER_CLASS_LIGHT },
			{ ECharacterType.E_HUMAN_THROWING_FEMALE_SUPER, ECharacterClass.E_CHARACTER_CLASS_LIGHT },
			{ ECharacterType.E_SAVERTOOTH_TIGERS_SUPER, ECharacterClass.E_CHARACTER_CLASS_LIGHT },
			{ ECharacterType.E_TRICERATOPS_SUPER, ECharacterClass.E_CHARACTER_CLASS_LIGHT },
			{ ECharacterType.E_MAMMOTH_SUPER, ECharacterClass.E_CHARACTER_CLASS_LIGHT },
			{ ECharacterType.E_T_REX_SUPER, ECharacterClass.E_CHARACTER_CLASS_LIGHT },

			{ ECharacterType.E_TRICERATOPS_ELITE, ECharacterClass.E_CHARACTER_CLASS_LIGHT },
			{ ECharacterType.E_MAMMOTH_ELITE, ECharacterClass.E_CHARACTER_CLASS_LIGHT },
			{ ECharacterType.E_T_REX_ELITE, ECharacterClass.E_CHARACTER_CLASS_LIGHT },
		};
	}

	public static bool IsCharacterTypeOfClass(ECharacterType eCharType, ECharacterClass eCharClass)
	{
		return characterTypeByClass[eCharType] == eCharClass;
	}

	public static ECharacterClass GetClassOfCharacterType(ECharacterType eCharType)
	{
		return characterTypeByClass[eCharType];
	}

	/// <summary>
	/// Raises the per-instance event before the static any-character event, each only when it has
	/// subscribers.
	/// </summary>
	public void FireCharacterEvent(ECharacterEventType eEventType)
	{
		if (SomethingHappenToThisCharacter != null)
		{
			SomethingHappenToThisCharacter(this.gameObject, eEventType);
		}
		
		if (SomethingHappenToAnyCharacter != null)
		{
			SomethingHappenToAnyCharacter(this.gameObject, eEventType);
		}
	}


	public ECharacterState CharacterState
	{
		get { return characterState; }
		set
		{
			// Notifies only on an actual change and before the field is written, so a handler
			// reading CharacterState still sees the old state.
			if (characterState != value)
			{
				if (CharacterStateChanged != null)
					CharacterStateChanged(this.gameObject, value);

			}
			characterState = value;
		}

	}

	public GridCell CurrentGridCell
	{
		get { return _currentGridCell; }
		set
		{
			// Keeps the cell's back-reference in sync: the old cell is released before the new one
			// claims this character. Assigning null therefore frees the cell, and reassigning the
			// same cell ends with it still pointing here.
			if (_currentGridCell != null)
			{
				_currentGridCell.CurrentCharacter = null;
			}
			_currentGridCell = value;
			if (_currentGridCell != null)
			{
				_currentGridCell.CurrentCharacter = this;
			}
		}
	}

	public Vector3 PowerProjectileOffset
	{
		get { return _powerProjectileOffset; }
	}

	public bool InForest
	{
		get { return _inForest; }
		set { _inForest = value; }
	}

	public Renderer EnnemyRenderer { get { return _enemyRenderer; } }

	private void GetMaterial()
	{
		if (_enemyRenderer != null)
		{
			// Caches slot 0 and its _Color so ResetMaterial can restore them later.
			_baseMaterial = _enemyRenderer.materials[0];
			_baseColor = _baseMaterial.GetColor("_Color");
		}
	}

	/// <summary>
	/// Restores the material, releases the grid cell, refills hit points and resets any jump
	/// animation.
	/// </summary>
	public void Reset()
	{
		ResetMaterial();

		CurrentGridCell = null;
		hitPointProperties.ResetHitPoint();

		CharacterJumpAnimation jumpAnim = GetComponent<CharacterJumpAnimation>();
		if (jumpAnim != null)
		{
			jumpAnim.Reset();
		}
	}

	public void ResetMaterial()
	{
		if (_enemyRenderer != null && _baseMaterial != null)
		{
			_enemyRenderer.enabled = true;
			// Renderer.materials returns an array copy, so slot 0 is replaced in that copy and the
			// whole array is assigned back.
			Material[] materials = _enemyRenderer.materials;
			materials[0] = _baseMaterial;
			_enemyRenderer.materials = materials;
			_baseMaterial.SetColor("_Color", _baseColor);
		}
	}

	private void Awake()
	{
		controller = new ControllerManager(this.gameObject);
		controller.Start();

		_feedbackManager = new HitFeedbackManager(this.gameObject);

		ShootProperties.Init(this);

		GetMaterial();
	}

	private void OnEnable()
	{
		WaveManager.MissionHasFinishedEvent += PartyOnPlayersDefeat;

		foreach(IMission mission in CavemenSingleton.MissionManager.CurrentMissions)
		{
			if(mission is BeatMission)
				((BeatMission)mission).EventOnNewBeat += OnBeatMissionProgress;
		}

		// Copying the full list on each enable restores every onomatopoeia to the pool, including
		// any still out when the character was disabled.
		_remainingOnomatopoeiaList = new List<GameObject>(_onomatopoeiaList);
	}

	public void OverrideStatFromDifficulty()
	{
		// hp
		int increasedHp = CavemenSingleton.EnemiesGlobalSettings.GetIncreasedHP(_baseHp);
		// The max is replaced first so that ResetHitPoint refills to the scaled value.
		hitPointProperties.maxHitPoint = increasedHp;
		hitPointProperties.ResetHitPoint();

		// damage
		int increasedDamage = CavemenSingleton.EnemiesGlobalSettings.GetIncreasedDamage(_baseDamage);
		// Min and max both take the scaled value, so the damage range collapses to one number.
		ShootProperties.DamageProperties.DamageMin = increasedDamage;
		ShootProperties.DamageProperties.DamageMax = increasedDamage;

		// point
		int increasedPoint = CavemenSingleton.EnemiesGlobalSettings.GetIncreasedPoints(_basePoints);
		scoreProperties.numberOfPoint = increasedPoint;
	}
	public void StartInWave()
	{
		GetComponent<CharacterIconsFeedback>().PrintTerrainFeedback();
	}

	private void OnDisable()
	{
		WaveManager.MissionHasFinishedEvent -= PartyOnPlayersDefeat;

		if(CavemenSingleton.MissionManager != null)
		{
			foreach(IMission mission in CavemenSingleton.MissionManager.CurrentMissions)
			{
				if(mission is BeatMission)
					((BeatMission)mission).EventOnNewBeat -= OnBeatMissionProgress;
			}
		}
	}

	private void PartyOnPlayersDefeat(bool bVictory, WaveManager.EDifficulty difficulty)
	{
		// A dying character keeps its death controller instead of switching to the end-game one.
		if (characterState == ECharacterState.E_CHARACTER_STATE_DYING)
			return;

		// The end-game controller records the outcome and the controller type active now, so it
		// can later hand control back to that type.
		CharacterControllerEndGame endGameController = (CharacterControllerEndGame)controller.GetController(typeof(CharacterControllerEndGame));
		
		endGameController.victory = bVictory;
		endGameController.TypeOfPreviousController = controller.GetCurrentControllerType();
		controller.SetNextController<CharacterControllerEndGame>();
	}

	public LootTable GetCharacterLootTable()
	{
		// Null when no loot table set is assigned; otherwise the table at the starting index.
		if (_lootTableSet == null)
		{
			return null;
		}
		LootTable lootTable = _lootTableSet.GetLootTable(_startingLootIndex);
		return lootTable;
	}

	public void ChangeLootTableSet(LootTableSet newTableSet)
	{
		_lootTableSet = newTableSet;
	}

	public void OnSlowFeedback()
	{
	}
	public void OnEndSlowFeedback()
	{
	}

	private void PlayAnOnomatopoeia()
	{
		if(_remainingOnomatopoeiaList.Count == 0)
			return;
		
		// Random.Range with ints excludes the upper bound, so a pool of 3 picks index 0, 1 or 2.
		int onomatopoeiaIndex = Random.Range(0, _remainingOnomatopoeiaList.Count);
		GameObject onomatopoeia = CavemenSingleton.FXManagerInstance.GetInstanceByPrefab(_remainingOnomatopoeiaList[onomatopoeiaIndex]);

		if(onomatopoeia == null)
			return;
		    
			// The instance takes the prefab's name so OnomatopoeiaHasBeenPlayed can match it back
			// to its prefab. Removing the entry keeps the same prefab from playing twice at once.
			onomatopoeia.name = _remainingOnomatopoeiaList[onomatopoeiaIndex].name;
		_remainingOnomatopoeiaList.RemoveAt(onomatopoeiaIndex);

		Vector3 zombiPosition = this.transform.position;
		// Placed at a fixed world offset of (-1, 2, 0.5) from the character.
		onomatopoeia.transform.position = zombiPosition + new Vector3(-1.0f, 2.0f, 0.5f);
		onomatopoeia.GetComponent<OnomatopoeiaEffect>().Play(OnomatopoeiaHasBeenPlayed);
	}

	private void OnomatopoeiaHasBeenPlayed(GameObject onomatopoeia)
	{
		// Returns the prefab to the pool by looking it up by name in the full list.
		_remainingOnomatopoeiaList.Add(_onomatopoeiaList.Find((GameObject go) => { return go.name == onomatopoeia.name; }));
	}

	public DamageProperties LastHitInfo
	{
		get { return _lastHitInfo; }
		set { _lastHitInfo = value; }
	}



	public override void SpecificHit(DamageProperties info)
	{

		_lastHitInfo = info;

		string textManagerFeedbackName = string.Empty;
		// A ratio of exactly 2.0 selects the critical text animation plus an onomatopoeia and 1.0
		// the normal one; any other ratio leaves the feedback name empty.
		if (ArmorDamageTypeRatio(info) == 2.0f)
		{
			textManagerFeedbackName = "HitCritiqueAnimation";
			PlayAnOnomatopoeia();
		}
		else if (ArmorDamageTypeRatio(info) == 1.0f)
		{
			textManagerFeedbackName = "HitNormalAnimation";
		}

		float forestMult = 0.0f;
		if (InForest)
		{
			// The malus is a percentage used up by this hit: a malus of 50 gives a forestMult of
			// 0.5.
			forestMult = (float)(_forestPercentageDamageMalus / 100.0f);
			_inForest = false;
		}

		// Displayed damage, truncated by the int cast: Damage 10, cover 1, armor 2 and forestMult
		// 0.5 give (1 - 0.5) * 20 = 10.
		int damageValue = (int)((1 - forestMult) *  (info.Damage * CoverRatio(info) * ArmorDamageTypeRatio(info)));
		CavemenSingleton.AnimatedTextManager.WriteText(damageValue.ToString(), textManagerFeedbackName, transform, PowerProjectileOffset);

		// Plays the hit feedback matching the power type; other power types play none.
		switch (info.PowerType)
		{
			case PowerCard.EEffectType.FIRE:
			{
				CharacterFireHitFeedback feedback = _feedbackManager.PlayHitFeedback<CharacterFireHitFeedback>();
				break;
			}
			case PowerCard.EEffectType.ICE:
			{
				CharacterIceHitFeedback feedback = _feedbackManager.PlayHitFeedback<CharacterIceHitFeedback>();
				break;
			}
			case PowerCard.EEffectType.PIERCING:
			{
				CharacterPiercingHitFeedback feedback = _feedbackManager.PlayHitFeedback<CharacterPiercingHitFeedback>();
				break;
			}
		}


		if(_soundEnemyHit != null)
		{
			_soundEnemyHit.StartFx();
		}
		else
		{
			Debug.LogWarning("Sound _soundEnemyHit is null");
		}
	}

	public override void SpecificDeath(DamageProperties info)
	{


		// The grid cell is released first, then the same damage text as in SpecificHit is shown.
		CurrentGridCell = null;
		_lastHitInfo = info;

		// Marks this character so the next beat-mission progress text appears over it.
		_lastEnemyHit = true;

		string textManagerFeedbackName = string.Empty;
		if (ArmorDamageTypeRatio(info) == 2.0f)
		{
			textManagerFeedbackName = "HitCritiqueAnimation";
			PlayAnOnomatopoeia();
		}
		else if (ArmorDamageTypeRatio(info) == 1.0f)
		{
			textManagerFeedbackName = "HitNormalAnimation";
		}

		float forestMult = 0.0f;
		if (InForest)
		{
			forestMult = (float)(_forestPercentageDamageMalus / 100.0f);
			_inForest = false;
		}

		int damageValue = (int)((1 - forestMult) *  (info.Damage * CoverRatio(info) * ArmorDamageTypeRatio(info)));
		CavemenSingleton.AnimatedTextManager.WriteText(damageValue.ToString(), textManagerFeedbackName, transform, PowerProjectileOffset);

		CharacterJumpAnimation jumpAnim = GetComponent<CharacterJumpAnimation>();
		if (jumpAnim != null)
		{
			jumpAnim.Stop();
		}

		if (OnDieAction != null)
		{
			OnDieAction(this);
		}

		// Picks the death controller by power type; any other power type leaves the current
		// controller in place.
		switch (info.PowerType)
		{
			case PowerCard.EEffectType.FIRE:
			{
				controller.SetNextController<CharacterControllerFireDeath>();
				break;
			}
			case PowerCard.EEffectType.ICE:
			{
				controller.SetNextController<CharacterControllerIceDeath>();
				break;
			}
			case PowerCard.EEffectType.PIERCING:
			{
				controller.SetNextController<CharacterControllerPiercingDeath>();
				break;
			}
		}
	}

	private void OnBeatMissionProgress(BeatMission mission, int progress)
	{
		// Every enabled character receives the beat event, but only the one flagged at death
		// writes the text, such as 3 / 10, and then clears its flag.
		if(_lastEnemyHit)
		{
			CavemenSingleton.AnimatedTextManager.WriteText(progress + " / " + mission.BeatProperties.BeatNumber, "MissionProgressFeedback", transform);
			_lastEnemyHit = false;
		}
	}
}
