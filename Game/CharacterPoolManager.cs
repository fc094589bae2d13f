/*
 * Builds one pool entry for each Character.ECharacterType from the serialized Pool list, keyed by
 * the characterType of each prefab's Character component. Types with no pool of their own get a
 * fallback entry that reuses the last valid pool and is flagged as not good, so GetPool logs an
 * error when it is asked for one. The pools start only after both Start has run and
 * AddOverridableCharacterAttributes has been called, in either order. Each pool starts with its
 * mission attributes' initializer and getter, plus a disposer that resets the Character before
 * deactivating it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class CharacterPoolManager : MonoBehaviour
{
    [Serializable]
    class CharacterPool
    {
        public WaveManager.OverridableCharacterAttributes overridableAttributes = new WaveManager.OverridableCharacterAttributes();
        /// <summary>
        /// False only on the fallback entries made in Awake for types with no pool of their own.
        /// </summary>
        [HideInInspector]public bool isGood = true;
        public Pool characterPool = new Pool();
    }

    [SerializeField] List<Pool> _characterPools = new List<Pool>();
    
    /// <summary>
    /// Holds types in list order, one per valid pool, so a type shared by two prefabs appears
    /// twice.
    /// </summary>
    List<Character.ECharacterType> _poolsToStart = new List<Character.ECharacterType>();
    Dictionary <Character.ECharacterType, CharacterPool> Pools = new Dictionary<Character.ECharacterType, CharacterPool>();

    bool _started = false;
    bool _attribSet = false;

	void Awake () 
    {
        // Filling in the list of pools to start.
        int index = -1;
        int i = 0;
        foreach (Pool toCheck in _characterPools) 
        {
            if (toCheck == null || toCheck.Prefab == null) {
                Debug.LogError("[WaveManager] One of the character pool does not define a prefab.");
                i++;
                continue;
            }

            // Remembers the position of the last valid pool, or -1 when there is none, for the
            // fallback entries below.
            index = i;
            // Looks the type of the prefab.
            Character.ECharacterType type = toCheck.Prefab.GetComponent<Character>().characterType;
            if (Pools.ContainsKey(type))
            {
                Debug.LogError("[WaveManager] There is multiple character pool with the type " + type + ". The prefabs are : " + toCheck.Prefab.name + " and " + Pools[type].characterPool.Prefab.name + ". Ignoring the last one.");
            }
            CharacterPool charPool = new CharacterPool();
            charPool.characterPool = toCheck;
            Pools[type] = charPool;
            _poolsToStart.Add(type);
            i++;
        }

        // Be sure that we have a pool for each character type we can use. 
        foreach (Character.ECharacterType type in Enum.GetValues(typeof(Character.ECharacterType)))
		{
            if (!Pools.ContainsKey(type))
            {
                Debug.LogWarning("[WaveManager] There is no pool associated with the character type " + type + ". defaulting to an existing pool.");
                CharacterPool secureResult = new CharacterPool();
                // When no pool was valid (index -1), the fallback keeps its own new, empty Pool.
                if (index >= 0) { secureResult.characterPool = _characterPools[index]; }
                secureResult.isGood = false;
                Pools[type] = secureResult;
                
            }
		}
	}

    void Start()
    {
        _started = true;
        // Whichever of Start or AddOverridableCharacterAttributes runs second starts the pools.
        if (_attribSet) {
            StartThePools();
        }
    }

    void StartThePools() 
    {
        // Distinct starts a shared type once; fallback types are not in the list, so their
        // borrowed pool is not started again for them.
        foreach (Character.ECharacterType pool in _poolsToStart.Distinct().ToList())
        {
            CharacterPool charPool = Pools[pool];
            charPool.characterPool.Start(this.gameObject, new Pool.Initializer(charPool.overridableAttributes.PoolInitializerFunction), new Pool.Initializer(charPool.overridableAttributes.PoolGetterFunction), new Pool.Initializer(DeactivateCharacter));
        }
    }

    void DeactivateCharacter(GameObject go)
    {
        go.GetComponent<Character>().Reset();
        Pool.DeactivateBasicFunction(go);
    }

    public void AddOverridableCharacterAttributes(List<WaveManager.OverridableCharacterAttributes> overridenAttributes, WaveManager.EMission eMission)
    {
        foreach(WaveManager.OverridableCharacterAttributes attrib in overridenAttributes)
        {
            if (attrib != null && attrib.overrideForMission == eMission)
            {
                // Awake gave every enum value an entry, so this works from then on; attributes for
                // other missions are skipped, and a later match for the same type replaces an
                // earlier one.
                Pools[attrib.eCharacterType].overridableAttributes = attrib;
            }
        }

        _attribSet = true;
        if (_started)
        {
            StartThePools();
        }
    }

    public Pool GetPool(Character.ECharacterType eType)
    {
        CharacterPool charPool = Pools[eType];
        // The fallback pool is still returned after the error is logged.
        if (!charPool.isGood) { Debug.LogError("[WaveManager] You are trying to access a missing pool!!! " + eType); }
        return charPool.characterPool;
    }
}
