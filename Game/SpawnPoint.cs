/*
 * Spawns characters for waves from one point; the first cell of the HexagonalPath on the same
 * GameObject is the entry cell. In Start the point registers with the WaveManager. SpawnWave binds
 * a Wave, after which the point spawns on each of that wave's spawn events. When the wave ends,
 * the point goes back to idle and announces it through a static event. Each spawn attempt checks a
 * destination zone, then the entry cell, then the character pool, and reports the failing cause to
 * the WaveManager.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SpawnPoint : MonoBehaviour
{
	public Character.ECharacterClass CharacterClass;

	public enum ESpawnPointType
	{
		E_SPAWN_POINT_TYPE_NONE = 0,
		E_SPAWN_POINT_TYPE_EASY,
		E_SPAWN_POINT_TYPE_MEDIUM,
		E_SPAWN_POINT_TYPE_HARD,
		E_SPAWN_POINT_TYPE_THROWER,
	};
	
	[SerializeField]
	private ESpawnPointType	_spawnPointType;
	public ESpawnPointType	SpawnPointType { get { return _spawnPointType; } }

	public enum ESpawnPointState
	{
		E_SPAWN_POINT_STATE_IDLE = 0,
		E_SPAWN_POINT_STATE_SPAWNING = 1,
	}

	/// <summary>
	/// Set to spawning by SpawnWave and set back to idle only when the bound wave ends.
	/// </summary>
	private ESpawnPointState _spawnPointState;
	public ESpawnPointState SpawnPointState { get { return _spawnPointState; } }

	public delegate void SpawnPointIsAvailable(SpawnPoint sp);
	/// <summary>
	/// Raised by WaveHasEnded after the point is idle and unbound, so a handler can bind a new wave
	/// right away; being static, one subscription covers every spawn point.
	/// </summary>
	public static event SpawnPointIsAvailable spawnPointIsAvailableEvent;

	private Wave currentWave;

	/// <summary>
	/// Both values are chosen in SpawnWave and together decide which spawned character is flagged
	/// as the random one.
	/// </summary>
	private int randomGuyIndex = -1;
	private int randomGuyInRank = 100;
	
	/// <summary>
	/// True while the handlers added in Awake are still attached; OnDestroy detaches them only if
	/// OnStartExitScene has not already done so.
	/// </summary>
	private bool _registeredOnExitScene = false;
	void OnDestroy()
	{
		if (_registeredOnExitScene)
		{
			OnStartExitScene();
		}
	}

	
	void Awake()
	{
		// Paired with the decrement at the end of Start, so the counter tells how many spawn
		// points and zones have woken but not yet started.
		++WaveManager.NbDestinationZoneAndSpawnPointAwakenButNotStarted;

		// Pre-creates an empty set for every class and zone type pair, so registerADestinationZone
		// can index directly without creating entries.
		foreach (Character.ECharacterClass ecc in (Character.ECharacterClass[])Enum.GetValues(typeof(Character.ECharacterClass)))
		{
			accessibleShootZones[ecc] = new Dictionary<DestinationZone.EDestinationZoneType, HashSet<DestinationZone>>();
			foreach (DestinationZone.EDestinationZoneType edzt in (DestinationZone.EDestinationZoneType[])Enum.GetValues(typeof(DestinationZone.EDestinationZoneType)))
			{
				accessibleShootZones[ecc][edzt] = new HashSet<DestinationZone>();
			}
		}

		ValbezoPath.APathHasBeenDestroyed += APathHasBeenDestroyed;
		InGameScene.StartExitInGameSceneEvent += OnStartExitScene;
		_registeredOnExitScene = true;
	}

	void OnStartExitScene()
	{
		InGameScene.StartExitInGameSceneEvent -= OnStartExitScene;
		_registeredOnExitScene = false;
		ValbezoPath.APathHasBeenDestroyed -= APathHasBeenDestroyed;
	}

	void Start()
	{
		WaveManager waveManager = CavemenSingleton.WaveManagerInstance;
		if (waveManager != null)
		{
			waveManager.registerASpawnPoint( this );
		}

		--WaveManager.NbDestinationZoneAndSpawnPointAwakenButNotStarted;
	}

	public void registerADestinationZone(DestinationZone dz)
	{
		// Keyed by the zone's own class and type; a zone added twice stays once in the set.
		accessibleShootZones[dz.CharacterClass][dz.ShootZoneType].Add(dz);
	}

	void APathHasBeenDestroyed(ValbezoPath destroyedPath)
	{
	}

	public void SpawnWave(Wave wave)
	{
		// Unity's integer Range excludes its upper bound, so randomGuyIndex is in
		// 0..totalNumberOfUnits-1 and randomGuyInRank in 0..41.
		randomGuyIndex = UnityEngine.Random.Range(0, wave.totalNumberOfUnits );
		randomGuyInRank = UnityEngine.Random.Range(0, 42 );
	
		_spawnPointState = ESpawnPointState.E_SPAWN_POINT_STATE_SPAWNING;
		currentWave = wave;
		
		// Handlers are attached to this wave only; WaveHasEnded removes both, so the point reacts
		// to a wave only while it is bound.
		currentWave.WaveEndEvent += WaveHasEnded;
		currentWave.WaveSpawnEvent += WaveWantsToSpawnCharacter;
	}
	
	void WaveHasEnded(Wave sender)
	{
		// State is reset and the wave unbound before spawnPointIsAvailableEvent is raised, so
		// listeners see an idle point with no wave.
		_spawnPointState = ESpawnPointState.E_SPAWN_POINT_STATE_IDLE;
		currentWave.WaveEndEvent -= WaveHasEnded;
		currentWave.WaveSpawnEvent -= WaveWantsToSpawnCharacter;
		currentWave = null;

		if (spawnPointIsAvailableEvent != null)
			spawnPointIsAvailableEvent(this);
	}

	void WaveWantsToSpawnCharacter(Wave sender, int nbChar)
	{
		// Arrays are sized by nbChar, but only slot 0 is filled below; acutallySpawned counts the
		// filled slots and bounds the spawning loop.
		GameObject[] characters = new GameObject[nbChar];
		DestinationZone[] destinationZones = new DestinationZone[nbChar];

		int acutallySpawned = 0;
		WaveManager wm = CavemenSingleton.WaveManagerInstance;
		
		// Checks run in the order shoot zone, entry cell, pool; each failure reports its own cause
		// and returns, and the pool is only drawn from once the first two checks pass.
		DestinationZone dz = GetAShootZone( currentWave.preferedDestinationZoneOrder, currentWave.characterClass );
		if ( dz == null )
		{
			CavemenSingleton.WaveManagerInstance.characterNotSpawned(
				this, 
				WaveManager.ENotSpawnedCause.E_NOT_SPAWNED_CAUSE_NO_SHOOTZONE);
			return;
		}

		// Peut on spawner dans le spawn point
		if ( this.GetComponent<HexagonalPath>().oCellsPath[0].CurrentCharacter != null )
		{
			CavemenSingleton.WaveManagerInstance.characterNotSpawned(
				this, 
				WaveManager.ENotSpawnedCause.E_NOT_SPAWNED_CAUSE_NO_SPAWNPOINT);
			return;
		}
			
		// On va chercher le personnage
		GameObject character = wm.GetACharacter(currentWave.characterType);
		
		// Si on a pas de perso, il faut juste arreter là
		if (character == null)
		{
			CavemenSingleton.WaveManagerInstance.characterNotSpawned(
				this, 
				WaveManager.ENotSpawnedCause.E_NOT_SPAWNED_CAUSE_EMPTY_POOL);
			return;
		}

		// Zones without the per-character limit reserve here; limited zones reserve later in
		// SpawnOneCharacter after checking AvailablePositionCount, so either path reserves once.
		if (!dz.LimitWithCharacterShootZoneReservation)
		{
			dz.ReserveASpot(character);
		}

		destinationZones[0] = dz;
		characters[0] = character;
		
		++acutallySpawned;
		
//		This algorithm can be used to determine the z axis offset of the character.
//		It will create nbChar characters, evenly distributed, for a width of fPathWidhtToFiilUp
		float fPathOffset = 0.0f;
		float offsetIncrement = 0.0f;
		float fPathWidhtToFiilUp = 1.5f;
		// With n characters the offsets run evenly from -0.75 to 0.75, e.g. for n = 3 they are
		// -0.75, 0 and 0.75; with a single character the offset stays 0.
		if (acutallySpawned > 1)
		{
			fPathOffset = -fPathWidhtToFiilUp*0.5f;
			offsetIncrement = fPathWidhtToFiilUp/(acutallySpawned-1);
		}

		// The random flag needs both the rank match and the wave's LastSpawnContainsIndex check;
		// e.g. randomGuyInRank 17 with one character gives 17 % 1 = 0, so that character matches
		// on rank.
		for (int i=0; i < acutallySpawned; i++)
		{
			SpawnOneCharacter(characters[i], 
			                  fPathOffset, 
			                  destinationZones[i], 
			                  i == 0 && sender.firstSpawn, 
			                  i == acutallySpawned-1 && sender.lastSpawn,
			                  i == (randomGuyInRank)%acutallySpawned && sender.LastSpawnContainsIndex(randomGuyIndex));

			fPathOffset += offsetIncrement;
		}
	}

	void SpawnOneCharacter(GameObject character, float fPathOffset, DestinationZone sz, bool bFirstCharOfTheWave, bool bLastCharOfTheWave, bool bIsTheRandomGuy)
	{
		// A full limited zone stops the spawn with the no-shoot-zone cause before the character is
		// configured or announced.
		if (sz.LimitWithCharacterShootZoneReservation)
		{
			if (sz.AvailablePositionCount > 0)
			{
				sz.ReserveASpot(character);
			}
			else
			{
				Debug.LogWarning("[SpawnPoint] Can't reserve a spot, so can't spawn a character !");

				CavemenSingleton.WaveManagerInstance.characterNotSpawned(
					this, 
					WaveManager.ENotSpawnedCause.E_NOT_SPAWNED_CAUSE_NO_SHOOTZONE);
				return;
			}
		}

        // Get the script
        Character charScript = character.GetComponent<Character>();

        currentWave.ActuallySpawnACharacter(charScript);

        // Every listed override type is a no-op here; only an unlisted value has an effect, a
        // warning.
        switch (currentWave.lootOverrideType)
        {
            case Wave.ELootOverrideType.E_LOOT_OVERRIDE_TYPE_FIRST_GUY:
                break;

            case Wave.ELootOverrideType.E_LOOT_OVERRIDE_TYPE_LAST_GUY:
                break;

            case Wave.ELootOverrideType.E_LOOT_OVERRIDE_TYPE_ALL:
                break;

            case Wave.ELootOverrideType.E_LOOT_OVERRIDE_TYPE_RANDOM_GUY:
                break;

            case Wave.ELootOverrideType.E_LOOT_OVERRIDE_TYPE_NONE:
                break;

            default:
                Debug.LogWarning("The loot override type " + currentWave.lootOverrideType + " is not known!");
                break;
        }

        // Setup order is collider on, path given to the walking controller, state set to walking,
        // spawn controller queued; characterIsSpawned is raised only after all of this.
        charScript.gameObject.collider.enabled = true;

		// Register it on the path
		CharacterControllerWalking charControllerWalking = charScript.GetComponent<CharacterControllerWalking>();

        charControllerWalking.AssociatedPath = this.GetComponent<HexagonalPath>();
        charScript.CharacterState = Character.ECharacterState.E_CHARACTER_STATE_WALKING;
        charScript.controller.SetNextController<CharacterControllerSpawn>();

		// Say that it is spawned
		if (characterIsSpawned != null)
			characterIsSpawned(this, charScript);
	}
	
	public static event Action<SpawnPoint, Character> characterIsSpawned;

	/// <summary>
	/// Returns the DestinationZone on this same GameObject, or null if there is none, which makes
	/// the caller report the no-shoot-zone cause.
	/// </summary>
	DestinationZone GetAShootZone( List<DestinationZone.EDestinationZoneType> shootZoneTypeOrder, Character.ECharacterClass charClass )
	{
		DestinationZone dz = GetComponent<DestinationZone>();
		return dz;
	}

	/// <summary>
	/// Class, then zone type, then the zones reachable from this point; filled by
	/// registerADestinationZone and read only by OnDrawGizmosSelected.
	/// </summary>
	private Dictionary<Character.ECharacterClass, Dictionary<DestinationZone.EDestinationZoneType, HashSet<DestinationZone>>> accessibleShootZones = 
		new Dictionary<Character.ECharacterClass, Dictionary<DestinationZone.EDestinationZoneType, HashSet<DestinationZone>>>();


	static UnityEngine.Color gizmoRayColor = new Color(0.5f, 1.5f, 0.0f, 1.0f);
	static UnityEngine.Color gizmoAccessibleRayColor = new Color(1.5f, 0.5f, 0.0f, 1.0f);
	static float gizmoSphereSize = 1.0f;

	/// <summary>
	/// When the point is selected in the editor, draws a line from it to every registered zone.
	/// </summary>
	void OnDrawGizmosSelected()
	{
		foreach (Dictionary<DestinationZone.EDestinationZoneType, HashSet<DestinationZone>> dictCharClass in accessibleShootZones.Values)
		{
			foreach (HashSet<DestinationZone> hashSetShootZoneType in dictCharClass.Values)
			{
				foreach (DestinationZone dz in hashSetShootZoneType)
				{
					Gizmos.color = gizmoAccessibleRayColor;
					Gizmos.DrawLine(this.transform.position, dz.transform.position);
				}
			}
		}
	}

	void OnDrawGizmos()
	{
		HexagonalPath path = this.GetComponent<HexagonalPath>();
		// Needs a path with at least one cell; the icon is drawn 0.5 above the entry cell.
		if (path != null && path.oCellsPath.Count >0)
		{
			Gizmos.DrawIcon(path.oCellsPath[0].transform.position + new Vector3(0.0f, 0.5f, 0.0f), "SpawnPoint.png", true);
		}
	}
}
