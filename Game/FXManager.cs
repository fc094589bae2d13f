/*
 * Hands out pooled effect instances, looked up either by prefab or by the kind of target hit and
 * the weapon used. Awake registers the component as the shared FXManagerInstance, starts every
 * configured pool under this object and indexes each pool by its prefab. It then builds a full
 * target-by-weapon table from the TypeToPrefab entries. Both lookups end in the same
 * prefab-to-pool dictionary, so an association only yields instances when a pool in FXPoolList
 * uses the same prefab.
 */
using UnityEngine;
using System;

public class FXManager : MonoBehaviour {

    [System.Serializable]
    public class Assoc
    {
        [SerializeField]
        public GameObject prefab;
        [SerializeField]
        public hittableType targetType;
        [SerializeField]
        public powerType powerType;
    }

    /// <summary>
    /// Every pool is started in Awake; pools without a prefab are started but never indexed, so
    /// they cannot be reached through this class.
    /// </summary>
    [SerializeField]
    private System.Collections.Generic.List<Pool> FXPoolList = new System.Collections.Generic.List<Pool>();

    [SerializeField]
    public System.Collections.Generic.List<Assoc> TypeToPrefab = new System.Collections.Generic.List<Assoc>();


    /// <summary>
    /// Filled in Awake; when two pools share a prefab, the first is kept and the later one is
    /// logged as an error.
    /// </summary>
    private System.Collections.Generic.Dictionary<GameObject, Pool> poolByPrefab
    = new System.Collections.Generic.Dictionary<GameObject, Pool>();

    private System.Collections.Generic.Dictionary<hittableType, System.Collections.Generic.Dictionary<powerType, GameObject>> prefabByEnum
    = new System.Collections.Generic.Dictionary<hittableType, System.Collections.Generic.Dictionary<powerType, GameObject>>();


    public enum hittableType
    {
        E_CHARACTER = 0,
        E_TANK = 1,
        E_BRIDGE = 2,
        E_GROUND = 3,
    }

    public enum powerType
    {
        E_NAPALM = 0,
        E_MACHINEGUN = 1,
        E_SIMPLERIFLE = 2,
        E_MORTAR = 3,
    }





    void OnDestroy()
    {
        // Clears the shared reference when this manager is destroyed.
        CavemenSingleton.FXManagerInstance = null;
    }


    private void Awake()
    {
        CavemenSingleton.FXManagerInstance = this;

        foreach (Pool a_pool in FXPoolList)
        {
            if (a_pool.AutoDisposablePool == false)
            {
                Debug.LogWarning("Pool in FXManager should really be AutoGrowable !");
            }
            a_pool.Start(gameObject, Pool.DeactivateBasicFunction, Pool.ActivateBasicFunction, Pool.DeactivateBasicFunction);
            
            if (a_pool.Prefab != null)
            {
                if (!poolByPrefab.ContainsKey(a_pool.Prefab))
                {
                    poolByPrefab.Add(a_pool.Prefab, a_pool);
                }
                else
                {
                    Debug.LogError("[FXManager] Duplicate prefab : " + poolByPrefab[a_pool.Prefab].Prefab.name + " and " + a_pool.Prefab.name);
                }
            }
        }

        // Every target and weapon pair is first set to null, so GetInstanceByType can index the
        // table for any enum value without a missing-key exception.
        foreach (hittableType type in Enum.GetValues(typeof(hittableType)))
        {
            prefabByEnum[type] = new System.Collections.Generic.Dictionary<powerType, GameObject>();
            foreach (powerType ptype in Enum.GetValues(typeof(powerType)))
            {
                prefabByEnum[type][ptype] = null;
            }
        }


        // A later entry for the same pair overwrites an earlier one.
        foreach (Assoc assoc in TypeToPrefab)
        {
            prefabByEnum[assoc.targetType][assoc.powerType] = assoc.prefab;
        }
    }


    public GameObject GetInstanceByPrefab(GameObject prefab)
    {
        if (prefab == null)
        {
            Debug.LogWarning("The asked prefab is null!");
            return null;
        }

        if (poolByPrefab.ContainsKey(prefab))
        {
            Pool aPool = poolByPrefab[prefab];
            GameObject go = aPool.GetInstance();
            return go;
        }

        Debug.LogError("This prefab ( " + prefab.name + " ) does NOT exists in the FXPool");
        return null;
    }

    /// <summary>
    /// Returns null silently when no prefab is associated with the pair, but logs an error when the
    /// prefab has no matching pool.
    /// </summary>
    public GameObject GetInstanceByType(hittableType hittableType, powerType powerType)
    {
        GameObject prefab = prefabByEnum[hittableType][powerType];
        if (prefab == null)
        {
            return null;
        }
        if (poolByPrefab.ContainsKey(prefab))
        {
            Pool aPool = poolByPrefab[prefab];
            GameObject go = aPool.GetInstance();
            return go;
        }

        Debug.LogError("No pool for this prefab...");
        return null;
    }

    void OnDrawGizmos()
    {
        Gizmos.DrawIcon(transform.position, "explosion.png", false);
    }
}
