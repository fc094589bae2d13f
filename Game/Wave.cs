using System;
using UnityEngine;
using System.Collections.Generic;

/// Defines what a wave will be made of : a character template and a number of characters.
///  Wave objects are constructed based on a WaveConstructor object (a designer friendly MonoBehaviour
/// encapsulating the parameters of the wave), and comes with its spawning logic.
/// Once constructed the object must not be modified (apart from its state : Start and Update method)
/// in order to avoid synchronisation issues.
public class Wave {

	public enum ELootOverrideType {
		E_LOOT_OVERRIDE_TYPE_NONE,
		E_LOOT_OVERRIDE_TYPE_LAST_GUY,
		E_LOOT_OVERRIDE_TYPE_FIRST_GUY,
		E_LOOT_OVERRIDE_TYPE_RANDOM_GUY,
		E_LOOT_OVERRIDE_TYPE_ALL,
	}

	private ELootOverrideType _lootOverrideType = ELootOverrideType.E_LOOT_OVERRIDE_TYPE_NONE;
	private CratePattern _overridenLootPattern;
	private float _overridenLootChance;
	private LootProperties _overridenLootProperties;

	private float fTimeBetween = 0.5f;
	private int _totalNumberOfUnits = 10;
	private int numberOfCharInARank = 3;

	private Character.ECharacterType _characterType = Character.ECharacterType.E_HUMAN_STANDARD_MALE;
	
	public enum ENextWaveCondition {
		E_NEXT_WAVE_CONDITION_TIMER,
		E_NEXT_WAVE_CONDITION_FINISHED,
		E_NEXT_WAVE_CONDITION_NOT_ANYONE_LEFT,
		E_NEXT_WAVE_CONDITION_NOT_ANYONE_LEFT_FROM_THIS_WAVE,
		E_NEXT_WAVE_CONDITION_MANUAL,
	}
	
	private Wave.ENextWaveCondition _nextWaveCondition = ENextWaveCondition.E_NEXT_WAVE_CONDITION_TIMER;
	private Character.ECharacterClass _characterClass;
	private float fWaveTimerTrigger = 1f;

	private List<DestinationZone.EDestinationZoneType> _preferedSDestinationZoneOrder = new List<DestinationZone.EDestinationZoneType>();
	private List<SpawnPoint.ESpawnPointType> _preferedSpawnPointOrder = new List<SpawnPoint.ESpawnPointType>();
	
	/// Make a copy of given wave, but give it a new character type
	public Wave( Wave copy, SpawnAndDestinationTemplate template, Character.ECharacterType characterType ) {
		fTimeBetween = copy.fTimeBetween;
		_totalNumberOfUnits = copy._totalNumberOfUnits;
		numberOfCharInARank = copy.numberOfCharInARank;
		_nextWaveCondition = copy._nextWaveCondition;
		fWaveTimerTrigger = copy.fWaveTimerTrigger;
		
		_characterClass = copy._characterClass;
		_characterType = characterType;
		
		_preferedSDestinationZoneOrder = new List<DestinationZone.EDestinationZoneType>( template.preferedDestinationZoneOrder );
		completeOrderList( ref _preferedSDestinationZoneOrder );
		
		_preferedSpawnPointOrder = new List<SpawnPoint.ESpawnPointType>( template.preferedSpawnPointOrder );
		completeOrderList( ref _preferedSpawnPointOrder );
		
		_lootOverrideType = copy._lootOverrideType;
		_overridenLootPattern = copy._overridenLootPattern;
		_overridenLootChance = copy._overridenLootChance;
		
		_overridenLootProperties = new LootProperties( _overridenLootPattern, _overridenLootChance );
	}

	public ELootOverrideType lootOverrideType {
		get { return _lootOverrideType;}
	}
	
	public LootProperties OverridenLootProperties {
		get { return _overridenLootProperties;}
	}

	public int totalNumberOfUnits
	{
		get { return _totalNumberOfUnits;}
	}

	public Character.ECharacterType characterType
	{
		get { return _characterType;}
	}
	
	public Wave.ENextWaveCondition nextWaveCondition
	{
		get { return _nextWaveCondition;}
	}
	
	public Wave() {
		_lootOverrideType = ELootOverrideType.E_LOOT_OVERRIDE_TYPE_NONE;
		_overridenLootProperties = null;
	}
	
	
	public Character.ECharacterClass characterClass
	{
		get { return _characterClass;}
	}
	
	
	public List<DestinationZone.EDestinationZoneType> preferedDestinationZoneOrder
	{
		get { return _preferedSDestinationZoneOrder;}
	}
	
	
	public List<SpawnPoint.ESpawnPointType> preferedSpawnPointOrder
	{
		get { return _preferedSpawnPointOrder;}
	}

	public delegate void TriggerNextWaveCallback( Wave sender );
	public event TriggerNextWaveCallback TriggerEvent;
	public delegate void WaveEndCallback( Wave sender );
	public event WaveEndCallback WaveEndEvent;
	public delegate void WaveSpawnCallback( Wave sender,int nbChar );
	public event WaveSpawnCallback WaveSpawnEvent;
	
	private int virtualCurrentNumberOfSpawnedUnits;
	private float fNextSpawnTime;
	private float fWaveTimer;
	private int numberOfActiveEnemiesInThisWave;
	
	/// state checks
	/// a wave cannot be disposed of if it s still active and might do something in the future
	/// example : the WaveManager checks if a wave can be disposed of to free up memory
	private bool bFinished;
	private bool bTrigger;
	
	public bool CanBeDisposed {
		get{
			return bFinished && (
				bTrigger ||
				_nextWaveCondition == ENextWaveCondition.E_NEXT_WAVE_CONDITION_NOT_ANYONE_LEFT ||
				_nextWaveCondition == ENextWaveCondition.E_NEXT_WAVE_CONDITION_MANUAL );
		}
	}
	
	public bool Finished {
		get { return bFinished;}
	}
	
	public bool lastSpawn {
		get {
			return virtualCurrentNumberOfSpawnedUnits >= _totalNumberOfUnits;
		}
	}
	
	public bool firstSpawn {
		get {
			return virtualCurrentNumberOfSpawnedUnits <= numberOfCharInARank;
		}
	}
	
	public bool LastSpawnContainsIndex( int index ) {
		return (virtualCurrentNumberOfSpawnedUnits - numberOfCharInARank <= index) && 
			  (virtualCurrentNumberOfSpawnedUnits > index);
	}
	
	public void Start() {
		virtualCurrentNumberOfSpawnedUnits = 0;
		fWaveTimer = 0f;
		fNextSpawnTime = 0f;
		numberOfActiveEnemiesInThisWave = 0;
		bFinished = false;
		bTrigger = false;
	}
	
	public void Update() {
		
		fWaveTimer += Time.deltaTime;
		
		if( fWaveTimer >= fNextSpawnTime ) {
			
			if( virtualCurrentNumberOfSpawnedUnits >= _totalNumberOfUnits ) {
				if( !bFinished && WaveEndEvent != null ) {
					bFinished = true;
					WaveEndEvent( this );
					
					if( _nextWaveCondition == ENextWaveCondition.E_NEXT_WAVE_CONDITION_FINISHED || _nextWaveCondition == ENextWaveCondition.E_NEXT_WAVE_CONDITION_NOT_ANYONE_LEFT ) {
						FireTriggerNextWaveEvent();
					}
				}
			} else {
			
			int nextNumberOfChar = Mathf.Clamp( numberOfCharInARank, 1, _totalNumberOfUnits - virtualCurrentNumberOfSpawnedUnits );
			
			virtualCurrentNumberOfSpawnedUnits += numberOfCharInARank;
			fNextSpawnTime += fTimeBetween;
			
			if( WaveSpawnEvent != null )
				WaveSpawnEvent( this, nextNumberOfChar );
			}
			
		}
		
		if( _nextWaveCondition == ENextWaveCondition.E_NEXT_WAVE_CONDITION_TIMER && fWaveTimer >= fWaveTimerTrigger ||
			_nextWaveCondition == ENextWaveCondition.E_NEXT_WAVE_CONDITION_NOT_ANYONE_LEFT_FROM_THIS_WAVE &&
			numberOfActiveEnemiesInThisWave <= 0 &&
			virtualCurrentNumberOfSpawnedUnits >= _totalNumberOfUnits ) {
			FireTriggerNextWaveEvent();
		}
		
	}
	
	/// easier to monitor the wave is doing something from the outside rather than the inside...
	public void ActuallySpawnACharacter( Character ch ) {
		numberOfActiveEnemiesInThisWave ++;
		ch.SomethingHappenToThisCharacter += SomethingHappenedToACharacterOfThisWave;
	}
	
	/// This is ugly ...
	/// a helper method to convert a designer friendly WaveConstructor monobehaviour to a Wave object in the game.
	public static Wave FromWaveConstructor( WaveConstructor construct ) {
		Wave ret = new Wave();
		
		if( construct == null )
			Debug.LogError( "null" );
		if( construct.template == null )
			Debug.LogError( "null" );
		
		ret.fTimeBetween = construct.template.timeBetween;
		ret._totalNumberOfUnits = construct.template.totalNumberOfUnits;
		ret.numberOfCharInARank = construct.template.numberOfCharInARank;
		ret._characterClass = construct.template.characterClass;
		ret._nextWaveCondition = construct.nextWaveCondition;
		ret.fWaveTimerTrigger = construct.waveTimer;
		
		ret._lootOverrideType = construct.OverrideLootMethod;
		
		if( construct.OverrideLootMethod == ELootOverrideType.E_LOOT_OVERRIDE_TYPE_NONE ) {
			ret._overridenLootPattern = null;
		} else {
			ret._overridenLootPattern = (CratePattern) GameObject.Instantiate( construct.OverridenLootPattern );
		}
		
		ret._overridenLootChance = construct.OverridenLootChance;
		
		return ret;
	}
	
	public static Wave DefaultWave() {
		Wave ret = new Wave();
		
		completeOrderList( ref ret._preferedSDestinationZoneOrder );
		completeOrderList( ref ret._preferedSpawnPointOrder );
		
		return ret;
	}

	/// make sure all values of this enum are in the list by adding any missing elements to it
	private static void completeOrderList<EnumType>( ref List<EnumType> incompleteOrder ) {
		HashSet<EnumType> values = new HashSet<EnumType>();
		foreach( EnumType value in Enum.GetValues( typeof( EnumType ) ) ) {
			values.Add( value );
		}
		foreach( EnumType element in incompleteOrder  ) {
			values.Remove( element );
		}
		foreach( EnumType element in values ) {
			incompleteOrder.Add( element );
		}
	}
	
	/// There may be many things wrong with this implementation ...
	/// At some point we may want to return a "fake" character
	/// when dispatching events from the outside and give each wave its own list of
	/// stuffs happening to characters that were spawned by this wave
	///  Or at least check with WaveManager that data passed here is sane...
	void SomethingHappenedToACharacterOfThisWave( GameObject go, Character.ECharacterEventType eEventType ) {
		if( eEventType == Character.ECharacterEventType.E_CHARACTER_EVENT_REALLY_DIED || eEventType == Character.ECharacterEventType.E_CHARACTER_EVENT_HAS_ARRIVED_END ) {
			numberOfActiveEnemiesInThisWave--;
			go.GetComponent<Character>().SomethingHappenToThisCharacter -= SomethingHappenedToACharacterOfThisWave;
		}
	}

	private void FireTriggerNextWaveEvent() {
		if( !bTrigger &&
		   TriggerEvent != null ) {
			bTrigger = true;
			TriggerEvent( this );
		}
	}
	
	public override string ToString () {
		return "( Wave : has spawned " + virtualCurrentNumberOfSpawnedUnits + " units, bFinished " + bFinished + " bTriggered "  + bTrigger + " )";
	}
}
