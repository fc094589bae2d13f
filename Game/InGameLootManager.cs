/*
 * Turns a character's death into scattered loot. The loot table from the death event is generated,
 * each item is mapped to a controller from the pool for its kind, and the controllers start
 * hidden. A LootListStarter then activates them one at a time, every TimeBetweenLootStart seconds,
 * each dropping from the character's ground position to a random, distinct slot on rings around
 * it. Update advances the running starters only while the game flow is in game, and drops each
 * starter once its last item has started.
 */
using UnityEngine;
using System.Collections.Generic;

public class InGameLootManager : MonoBehaviour
{
	/// <summary>
	/// Owns one death's controllers and releases them over time, reading spacing, timing and drop
	/// settings live from the manager.
	/// </summary>
	protected class LootListStarter
	{
		private List<ILootableItemController>	_lootControllers;
		private List<int>						_lootIndexPlacement;
		private InGameLootManager				_manager;
		private int								_nextControllerToStartIndex;
		private Vector3							_lootCenter;
		
		/// <summary>
		/// The constructor sets this to 0; Update adds frame time and starts the next item each
		/// time the timer passes TimeBetweenLootStart.
		/// </summary>
		private float							_timer = -1;
		
		
		public LootListStarter(List<ILootableItemController> lootControllers, 
				InGameLootManager manager, 
				Vector3 center)
		{
			_manager = manager;
			_lootControllers = lootControllers;
			_lootCenter = center;
			
			_timer = 0;
			_nextControllerToStartIndex = 0;
			
			ConstructLootIndexPlacementList();
		}
		
		/// <summary>
		/// Starts the first item at once; returns false when nothing is left to start, which tells
		/// the caller not to keep this starter.
		/// </summary>
		public bool Start()
		{
			if(_lootControllers.Count == 0)
			{
				return false;
			}
			
			return StartNextController();
		}
		
		/// <summary>
		/// Builds enough ring slots for every item and gives each item a different random slot.
		/// Example with 8 per ring: 5 items give 5 / 8 + 1 = 1 ring and 8 slots; exactly 8 items
		/// give 2 rings and 16 slots, because the count is integer-divided and then one ring is
		/// added.
		/// </summary>
		private void ConstructLootIndexPlacementList()
		{
			int nbLootOnOneLevelOfCircle = _manager.NbLootOnCircle;
			int nbLevelsOfCircle = _lootControllers.Count / nbLootOnOneLevelOfCircle + 1;
			
			int nbLootMax = nbLevelsOfCircle * nbLootOnOneLevelOfCircle;
			
			// create initial list
			List<int> existingIndexList = new List<int>(nbLootMax);
			
			for(int i = 0; i < nbLootMax; ++i)
			{
				existingIndexList.Add(i);
			}
			
			// randomly removing item / creating _lootIndexPlacement
			_lootIndexPlacement = new List<int>(_lootControllers.Count);
			
			for(int i = 0; i < _lootControllers.Count; ++i)
			{
				// Removing the picked slot keeps slots unique; the list never runs out, since it
				// holds at least one more slot than there are items.
				int listIndex = Random.Range(0, existingIndexList.Count);
				
				_lootIndexPlacement.Add(existingIndexList[listIndex]);
				
				existingIndexList.RemoveAt(listIndex);
			}
		}
		
		/// <summary>
		/// Activates the controller at the cursor, starts its drop, then advances; the return is
		/// true while more controllers remain.
		/// </summary>
		private bool StartNextController()
		{
			ILootableItemController controller = _lootControllers[_nextControllerToStartIndex];
			if(controller == null)
			{
				Debug.LogError("Fuck Ya ! ");
			}
			
			Vector3 aimedPos = GetAimedPositionFromIndex(_nextControllerToStartIndex);
			
			controller.gameObject.SetActive(true);
			controller.StartDropping(_lootCenter, aimedPos, _manager.DropDuration, _manager.Gravity);
			
			
			_nextControllerToStartIndex++;
			
			return _nextControllerToStartIndex < _lootControllers.Count;
		}
		
		/// <summary>
		/// Slot s sits at angle s * 2 pi / NbLootOnCircle on ring s / NbLootOnCircle, with radius
		/// (ring + 1) * LootRadius. Example with 8 per ring and radius 1: slot 10 is at 450
		/// degrees, the same as 90, on ring 1 with radius 2, so the offset is about (0, 0, 2).
		/// </summary>
		private Vector3 GetAimedPositionFromIndex(int index)
		{
			float angleBetweenLootItems = 2 * Mathf.PI / (float)_manager.NbLootOnCircle;
			
			Vector3 result = new Vector3();
			
			int aimedCircle = _lootIndexPlacement[index];
			float xyAngle = aimedCircle * angleBetweenLootItems;
			
			int level = aimedCircle / _manager.NbLootOnCircle;
			float radius = (level + 1) * _manager.LootRadius;
			
			result.x = radius * Mathf.Cos(xyAngle);
			result.y = 0;
			result.z = radius * Mathf.Sin(xyAngle);
			
			return _lootCenter + result;
		}
		
		/// <summary>
		/// At most one item starts per frame; subtracting the interval instead of resetting the
		/// timer keeps the leftover time. Returns false right after the last item starts.
		/// </summary>
		public bool Update()
		{
			_timer += Time.deltaTime;
			
			if(_timer > _manager.TimeBetweenLootStart)
			{
				_timer -= _manager.TimeBetweenLootStart;
				
				return StartNextController();
			}
			
			return true;
		}
		
	}
	
	
	[SerializeField]
	private 	Pool		_powerCardPool;
	[SerializeField]
	private 	Pool		_passiveCardPool;
	[SerializeField]
	private 	Pool		_foodTokenPool;
	[SerializeField]
	private 	Pool		_longerPowerTokenPool;
	[SerializeField]	
	private 	Pool		_stoneCoinsTokenPoolSmall;
	[SerializeField]
	private 	Pool		_stoneCoinsTokenPoolMedium;
	[SerializeField]
	private 	Pool		_stoneCoinsTokenPoolBig;
	
	[SerializeField]
	private 	float		_timeBetweenLootStart = 0.1f;
	[SerializeField]
	private 	float		_lootRadius = 1.0f;
	[SerializeField]
	private 	int			_nbLootOnCircle = 8;
	[SerializeField]
	private 	float		_dropDuration = 0.5f;
	[SerializeField]
	private 	float		_gravity = 9.81f;
	
	/// <summary>
	/// Starters still releasing items; Update removes each one whose Update returns false.
	/// </summary>
	private	List<LootListStarter>		_runningLootStarter = new List<LootListStarter>();
	
	/// <summary>
	/// Coin thresholds for the token pools: at or above _stoneCoinsBig uses the big pool, at or
	/// above _stoneCoinsMedium the medium one, and anything less the small one, so 25 coins use the
	/// medium pool with the defaults.
	/// </summary>
	[SerializeField]
	private		int			_stoneCoinsMedium = 10;
	[SerializeField]
	private		int			_stoneCoinsBig = 100;
	
	
	public float TimeBetweenLootStart { get { return _timeBetweenLootStart; } }
	
	public float LootRadius { get { return _lootRadius; } }

	public int NbLootOnCircle { get { return _nbLootOnCircle; } }

	public float DropDuration { get { return _dropDuration; } }
	
	public float Gravity { get { return _gravity; } }
	
	/// <summary>
	/// Registers as the shared loot manager and listens for character events; OnDestroy undoes
	/// both.
	/// </summary>
	private void Awake()
	{
		Character.SomethingHappenToAnyCharacter += EnemyHasBeenSlained;
		CavemenSingleton.InGameLootManager = this;
	}
	
	private void OnDestroy()
	{
		Character.SomethingHappenToAnyCharacter -= EnemyHasBeenSlained;
		CavemenSingleton.InGameLootManager = null;
	}
	
	// Use this for initialization
	private void Start ()
	{
		// The pools are started with no activate callback; LootListStarter calls SetActive(true)
		// itself when each item's turn comes.
		_powerCardPool.Start(gameObject, Pool.DeactivateBasicFunction, null, Pool.DeactivateBasicFunction);
		_passiveCardPool.Start(gameObject, Pool.DeactivateBasicFunction, null, Pool.DeactivateBasicFunction);
		_foodTokenPool.Start(gameObject, Pool.DeactivateBasicFunction, null, Pool.DeactivateBasicFunction);
		_stoneCoinsTokenPoolSmall.Start(gameObject, Pool.DeactivateBasicFunction, null, Pool.DeactivateBasicFunction);
		_stoneCoinsTokenPoolMedium.Start(gameObject, Pool.DeactivateBasicFunction, null, Pool.DeactivateBasicFunction);
		_stoneCoinsTokenPoolBig.Start(gameObject, Pool.DeactivateBasicFunction, null, Pool.DeactivateBasicFunction);
		_longerPowerTokenPool.Start(gameObject, Pool.DeactivateBasicFunction, null, Pool.DeactivateBasicFunction);
	}
	
	private void Update ()
	{
		if(!CavemenSingleton.InGameFlow.InGame) 
		{
			return;
		}
		
		int			index = 0;
		// The index only advances when the starter stays, because RemoveAt shifts the next starter
		// into the current index.
		while(index < _runningLootStarter.Count)
		{
			bool	stillNotEnded = _runningLootStarter[index].Update();
			
			if(stillNotEnded)
			{
				++index;
			}
			else
			{
				_runningLootStarter.RemoveAt(index);
			}
		}
	}
	
 	/// <summary>
 	/// Returns null when the pool has no instance or the instance lacks the controller type;
 	/// otherwise initialises the controller with the item and hands it the pool's DisposeInstance
 	/// as its callback.
 	/// </summary>
 	protected Controller GetInstanceAndInitIt<Controller, Item>(Item item, Pool pool)
		where Controller : LootableItemController<Item>
		where Item : LootItem
	{
		GameObject instance = pool.GetInstance();
		if(instance == null)
		{
			return null;
		}

		Controller controller = instance.GetComponent<Controller>();
		if(controller == null)
		{
			return null;
		}

		controller.Init(item, pool.DisposeInstance);
		
		return controller;
	}
	
	/// <summary>
	/// Maps an item to a pooled controller by its runtime type; cards weaker than the difficulty's
	/// minimum strength and items of any other type yield null and are dropped from the loot.
	/// </summary>
	protected ILootableItemController GetControllerFromLoot(LootItem item)
	{
		if(item is PowerCard)
		{
			PowerCard		powerCardItem = item as PowerCard;
			int minimumCardStrength = CavemenSingleton.DifficultyManager.GetMinimumCardStrength();
			if(powerCardItem.Strength >= minimumCardStrength)
			{
				return GetInstanceAndInitIt<LootablePowerCardController, PowerCard>(powerCardItem, _powerCardPool);
			}
			else
			{
				return null;
			}
		}
		else if(item is PassiveCard)
		{
			PassiveCard		passiveCardItem = item as PassiveCard;
			int minimumCardStrength = CavemenSingleton.DifficultyManager.GetMinimumCardStrength();
			if(passiveCardItem.Strength >= minimumCardStrength)
			{
				return GetInstanceAndInitIt<LootablePassiveCardController, PassiveCard>(passiveCardItem, _passiveCardPool);
			}
			else
			{
				return null;
			}
		}
		else if(item is FoodToken)
		{
			FoodToken		foodTokenItem = item as FoodToken;
			
			return GetInstanceAndInitIt<LootableFoodTokenController, FoodToken>(foodTokenItem, _foodTokenPool);
		}
		else if(item is StoneCoinsToken)
		{
			StoneCoinsToken		stoneCoinsItem = item as StoneCoinsToken;
			
			Pool	choosenPool = _stoneCoinsTokenPoolSmall;
			if(stoneCoinsItem.StoneCoins >= _stoneCoinsBig)
			{
				choosenPool = _stoneCoinsTokenPoolBig;
			}
			else if(stoneCoinsItem.StoneCoins >= _stoneCoinsMedium)
			{
				choosenPool = _stoneCoinsTokenPoolMedium;
			}
			
			return GetInstanceAndInitIt<LootableStoneCoinsTokenController, StoneCoinsToken>(stoneCoinsItem, choosenPool);
		}
		else if(item is LongerPowerToken)
		{
			LongerPowerToken		longerPowerTokenItem = item as LongerPowerToken;
			
			return GetInstanceAndInitIt<LootableLongerPowerTokenController, LongerPowerToken>(longerPowerTokenItem, _longerPowerTokenPool);
		}
		
		
		
		return null;
	}
	
	
	/// <summary>
	/// Controllers are deactivated right after creation so that none shows before its
	/// LootListStarter turn.
	/// </summary>
	protected List<ILootableItemController> GetAllControllersFromTheLoot(List<LootItem> itemsToLoot)
	{
		List<ILootableItemController>	resultList = new List<ILootableItemController>(itemsToLoot.Count);
		
		foreach(LootItem loot in itemsToLoot)
		{
			ILootableItemController 	controller = GetControllerFromLoot(loot);
			
			if(controller != null)
			{
				controller.gameObject.SetActive(false);
				resultList.Add(controller);
			}
		}
		
		return resultList;
	}
	
	public void EnemyHasBeenSlained(GameObject character, Character.ECharacterEventType eEventType)
	{
		switch(eEventType)
		{
			case Character.ECharacterEventType.E_CHARACTER_EVENT_DIED:
			{
				Character		monster = character.GetComponent<Character>();
				
				if(monster == null) 
				{
					return;
				}
				
				LootTable		loot = monster.GetCharacterLootTable();
				
				if(loot == null) 
				{
					return;
				}
				
				List<LootItem>		itemsToLoot = loot.GenerateList();
				
				// Loot tables that yield nothing end here without a starter.
				if(itemsToLoot == null || (itemsToLoot.Count == 0)) 
				{
					break;
				}
				
				List<ILootableItemController>	lootControllers = GetAllControllersFromTheLoot(itemsToLoot);
				// An empty result means every item was filtered out or no pooled instance was
				// available.
				if(lootControllers.Count == 0)
				{
					Debug.LogWarning("[InGameLootManager] No controller available, pool should be empty !");
					break;
				}
				
				
				Vector3		lootCenter = monster.transform.position;
				// Flattening y puts the drop start and every ring slot on the ground plane.
				lootCenter.y = 0;
				
				LootListStarter		lootStarter = new LootListStarter(lootControllers, this, lootCenter);
				// A single item is started inside Start, which then returns false, so the starter
				// is only kept while items remain.
				if(lootStarter.Start())
				{
					_runningLootStarter.Add(lootStarter);
				}
				
				break;
			}
		}
	}
	
	/// <summary>
	/// Debug helper that prints the item count and then each item.
	/// </summary>
	private void LogLootContent(List<LootItem> itemsToLoot) 
	{
		Debug.Log("New Loot : " + itemsToLoot.Count);

		foreach(LootItem item in itemsToLoot)
		{
			Debug.Log(item);
		}
	}
}
