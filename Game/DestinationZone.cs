/*
 * Manages a fixed set of positions, read from a sibling DestinationPathArray, that characters walk
 * to and occupy, one character per spot. A character first calls ReserveASpot, which subscribes
 * this zone to the character's event and, when LimitWithCharacterShootZoneReservation is set,
 * counts against AvailablePositionCount. On arrival, CharacterEntersTheDestinationZone consumes
 * that reservation and BlockAnEmptyPosition hands out a free spot index. When the character really
 * dies or reaches the end, the event handler gives back its spot or its reservation. Awake and
 * Start bracket a WaveManager counter, and ExtraAwake and ExtraStart let subclasses hook in; by
 * default the zone registers with WaveManager.
 */
using System.Collections.Generic;
using UnityEngine;

public class DestinationZone: MonoBehaviour
{
  /// <summary>
  /// One slot: its world position and the character occupying it, or null when free.
  /// </summary>
  protected struct ShootSpot
  {
    public Vector3 position;
    public GameObject character;
  }
  
  public enum EDestinationZoneType 
  {
    E_SHOOT_ZONE_TYPE_NONE = 0,
    E_SHOOT_ZONE_TYPE_EASY,
    E_SHOOT_ZONE_TYPE_MEDIUM,
    E_SHOOT_ZONE_TYPE_HARD,
    E_SHOOT_ZONE_TYPE_ENDLESS_HARD
  };
  
  [SerializeField]
  private EDestinationZoneType _shootZoneType;
  
  [SerializeField]
  private Character.ECharacterClass _characterClass;
  
  /// <summary>
  /// Indexed by spot number; a character's ShootProperties.shootSpot holds an index into this
  /// array.
  /// </summary>
  protected ShootSpot[] m_shootSpots;
  /// <summary>
  /// Indices of spots with no occupant. A reserved spot stays in this set until the character
  /// actually enters, which is why reservations are counted separately in ReservedPosition.
  /// </summary>
  protected HashSet<int> _availableShootSpots = new HashSet<int>();
  
  public bool LimitWithCharacterShootZoneReservation;
  
  protected int _reservedPosition = 0;
  protected int ReservedPosition
  {
    get
    {
      return _reservedPosition;
    }
    set
    {
      _reservedPosition = value;
      Debug.Log("Remaining Reserved Position");
    }
  }
  
  public EDestinationZoneType ShootZoneType { get { return _shootZoneType; } }
  /// <summary>
  /// Free spots minus outstanding reservations: 4 free spots with 1 reservation gives 3.
  /// </summary>
  public int AvailablePositionCount { get { return _availableShootSpots.Count - ReservedPosition; } }
  public Character.ECharacterClass CharacterClass { get { return _characterClass; } }
  
  private void Awake()
  {
    // Incremented here and decremented in Start, so the counter includes this zone from its Awake
    // until its Start.
    WaveManager.NbDestinationZoneAndSpawnPointAwakenButNotStarted++;
    
    var pointArray = GetComponent<DestinationPathArray>();
    // in case it was a pointArray and has children
    pointArray.GameObjectChildren = false;
    
    // Spot i gets the i-th point of the array and starts out free.
    m_shootSpots = new ShootSpot[pointArray.Count];
    int i = 0;
    foreach (Vector3 pos in pointArray) 
    {
      m_shootSpots[i].position = pos;
      m_shootSpots[i].character = null;
      _availableShootSpots.Add(i);
      ++i;
    }
    
    ExtraAwake();
  }
  
  void Start()
  {
    WaveManager.NbDestinationZoneAndSpawnPointAwakenButNotStarted--;
    
    ExtraStart();
  }
  
  protected virtual void ExtraAwake()
  {
  }
  
  protected virtual void ExtraStart()
  {
    WaveManager waveManager = CavemenSingleton.WaveManagerInstance;
    if (waveManager != null)
      waveManager.registerADestinationZone(this);
  }
  
  /// <summary>
  /// Picks no spot. It only counts a reservation, when the flag is set, and listens to the
  /// character so the reservation can be released if the character dies on the way. With no
  /// position left it logs an error and subscribes nothing.
  /// </summary>
  public void ReserveASpot(GameObject character)
  {
    if (AvailablePositionCount > 0)
    {
      if(LimitWithCharacterShootZoneReservation)
        ReservedPosition++;
      
      var characterScript = character.GetComponent<Character>();
      characterScript.SomethingHappenToThisCharacter += SomethingHappenedToACharacterInTheShootingZone;
    }
    else 
    {
      Debug.LogError("There is no available position in this shoot zone!");
    }
  }
  
  /// <summary>
  /// Undoes ReserveASpot by releasing the reservation count and no longer listening to the
  /// character.
  /// </summary>
  public void CancelSpotReservation(Character ch)
  {
    if(LimitWithCharacterShootZoneReservation)
        ReservedPosition--;
    
    ch.SomethingHappenToThisCharacter -= SomethingHappenedToACharacterInTheShootingZone;
    
    Debug.LogError(ch.GetHashCode() + ") [CANCEL] Character cancel a shoot zone. Still " + AvailablePositionCount + " available.");
  }
  
  /// <summary>
  /// A <c>Character</c> <c>character</c> with a shootDestination equal to this DestinationZone enters this DestinationZone.
  /// </summary>
  /// <param name="character">
  /// A <see cref="GameObject"/>
  /// </param>
  /// <returns>
  /// A <see cref="Vector3"/> which is the position of the character
  /// </returns>
  public virtual Vector3 CharacterEntersTheDestinationZone(GameObject character)
  {
    if (_availableShootSpots.Count > 0)
    {
      Character characterScript = character.GetComponent<Character>();
      
      // Entering consumes the reservation made earlier by ReserveASpot.
      if (LimitWithCharacterShootZoneReservation)
        // Empty this ShootZone Reservation
        ReservedPosition--;
      
      var p = BlockAnEmptyPosition(character);
      
      return p;
    }
    else 
    {
      // With every spot taken, the character gets spot 0's position but is given no spot index.
      return m_shootSpots[0].position;
    }
  }
  
  /// <summary>
  /// Only a real death or reaching the end matters. A shootSpot of -1 means the character reserved
  /// but never entered, so only the reservation is released. Otherwise the occupied spot returns to
  /// the free set and the character is marked as holding none.
  /// </summary>
  public void SomethingHappenedToACharacterInTheShootingZone(GameObject character, Character.ECharacterEventType eEventType)
  {
    if (eEventType == Character.ECharacterEventType.E_CHARACTER_EVENT_REALLY_DIED || 
        eEventType == Character.ECharacterEventType.E_CHARACTER_EVENT_HAS_ARRIVED_END) 
    {
      Character characterScript = character.GetComponent<Character>();
      characterScript.SomethingHappenToThisCharacter -= SomethingHappenedToACharacterInTheShootingZone;
      characterScript.Covered = false;
    
      if (characterScript.ShootProperties.shootSpot == -1)
      {
        if (LimitWithCharacterShootZoneReservation)
          _reservedPosition--;
      }
      else 
      {
        int shootSpot = characterScript.ShootProperties.shootSpot;
        
        m_shootSpots[shootSpot].character = null;
        _availableShootSpots.Add(shootSpot);
        characterScript.ShootProperties.shootSpot = -1;
      }
    }
  }
  
  /// <summary>
  /// Precondition: the free set is non-empty, which callers check first. Takes whichever index the
  /// HashSet enumerator yields first, not necessarily the lowest, records it on the character,
  /// removes it from the free set and stores the occupant.
  /// </summary>
  protected Vector3 BlockAnEmptyPosition(GameObject character)
  {
    IEnumerator<int> enumerator = _availableShootSpots.GetEnumerator();
    enumerator.MoveNext();
    int firstAvailableShootSpot = enumerator.Current;
    
    Character characterScript = character.GetComponent<Character>();
    characterScript.ShootProperties.shootSpot = firstAvailableShootSpot;
    
    _availableShootSpots.Remove(firstAvailableShootSpot);
    
    m_shootSpots[firstAvailableShootSpot].character = character;
    ShootSpot spot = m_shootSpots[firstAvailableShootSpot];
    
    return spot.position;
  }
}
