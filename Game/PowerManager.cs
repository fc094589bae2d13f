/*
 * Builds and serves fixed-size object pools for power visuals, keyed by the inspector lists. Awake
 * registers the manager globally and turns each list into a dictionary: particle FX pools per
 * effect type, mesh pools per effect and projectile type, camera shake pools per projectile type,
 * a card-loot particle pool and plain hit prefabs. GetPowerEffect takes a mesh and, except for
 * PIERCING, an FX from the pools, parents the FX under the mesh and scales it by strength.
 * ReleasePowerEffect undoes that scaling and returns both objects to their pools. The colour
 * helpers map rarity to a list entry.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// Manage the pools of power effects and their feedback.
/// </summary>
public class PowerManager : MonoBehaviour
{
    #region Serialized fields
    /// <summary>
    /// Inspector tuning for launched powers, read through Infos; the list properties return the
    /// serialized lists themselves, so callers share and can change them.
    /// </summary>
    [System.Serializable]
    public class PowerEffectsInformations
    {
        [SerializeField]
        private PowerController.ELaunchSource _powerSource;
        [SerializeField]
        private List<PowerTypeFloatAssociation> _powerCooldowns;
        [SerializeField]
        private List<PowerRarityFloatAssociation> _powerDurationByRarity;
        [SerializeField]
        private int _projectileHeight = 20;
        [SerializeField]
        private float _projectileSpeed = 15;

        public int ProjectileHeight { get { return _projectileHeight; } }
        public float ProjectileSpeed { get { return _projectileSpeed; } }
        public PowerController.ELaunchSource PowerSource { get { return _powerSource; } }
        public List<PowerTypeFloatAssociation> PowerCooldowns { get { return _powerCooldowns; } }
        public List<PowerRarityFloatAssociation> PowerRarityDuration { get { return _powerDurationByRarity; } }
    }
    [SerializeField]
    private List<Color> _powerFeedbackColorByRarity;
    [SerializeField]
    private ParticleSystem _cardLootedPrefab;
    private Pool _cardLootedParticlesFX;
    [SerializeField]
    private List<SimpleFXGameObjectsAssociation> _fxPrefabs;
    [SerializeField]
    private List<PowerEffectsMeshAssociation> _powerEffectsMeshes;
    [SerializeField]
    private List<PowerHitEffectsAssociation> _powerHitEffects;
    [SerializeField]
    private PowerEffectsInformations _powerEffectsInfos;
    [SerializeField]
    private List<CameraShakeFxProjectileAssociation> _cameraFXPrefabs;
    /// <summary>
    /// Hit prefabs are stored directly rather than pooled; GetHitEffectByType hands out the prefab
    /// itself.
    /// </summary>
    private Dictionary<PowerCard.EEffectType, GameObject> _gameObjectHitByEffectType;
    private Dictionary<PowerCard.EEffectType, Pool> _fxPoolsByEffectType;
    /// <summary>
    /// Two-level lookup: effect type first, then projectile type, each leaf being one mesh pool.
    /// </summary>
    private Dictionary<PowerCard.EEffectType, Dictionary<PowerCard.EProjectileType, Pool>> _prefabPoolByProjectileType;
    private Dictionary<PowerCard.EProjectileType, Pool> _cameraFXPoolsByProjectileType;
    #endregion

    #region Properties
    [SerializeField]
    private AnimationCurve _scaleFromStrength = AnimationCurve.Linear(0, 0, 1, 1);
    /// <summary>
    /// Indexed by strength - 1 and read only for strengths above 2, so entries 0 and 1 are never
    /// used here; its length caps the usable strength, 8 with the default size.
    /// </summary>
    [SerializeField]
    private float[] _scaleFxFromStrength = new float[8];
    [SerializeField]
    private Color _frozenColor = Color.white;
    public AnimationCurve ScaleFromStrength { get { return _scaleFromStrength; } }
    public Color FrozenColor { get { return _frozenColor; } }
    public PowerEffectsInformations Infos { get { return _powerEffectsInfos; } }
    #endregion
    #region Public Methods

    /// <summary>
    /// The association classes below are inspector rows pairing an enum key with a value; the ones
    /// read in Awake become dictionary entries, so each key may appear only once per list.
    /// </summary>
    [System.Serializable]
    public class PowerTypeFloatAssociation
    {
        [SerializeField]
        private PowerCard.EProjectileType _type;
        [SerializeField]
        private float _value;

        public PowerCard.EProjectileType Type { get { return _type; } }
        public float FloatValue { get { return _value; } }
    }
    [System.Serializable]
    public class PowerRarityFloatAssociation
    {
        [SerializeField]
        private PowerCard.ERarity _rarity;
        [SerializeField]
        private float _value;

        public PowerCard.ERarity Rarity { get { return _rarity; } }
        public float FloatValue { get { return _value; } }
    }
    [System.Serializable]
    public class CameraShakeFxProjectileAssociation
    {
        [SerializeField]
        private GameObject _prefab;
        [SerializeField]
        private PowerCard.EProjectileType _projectileType;
        public GameObject Prefab { get { return _prefab; } }
        public PowerCard.EProjectileType ProjectileType { get { return _projectileType; } }
    }
    [System.Serializable]
    public class PowerHitEffectsAssociation
    {
        [SerializeField]
        private PowerCard.EEffectType _effectType;
        [SerializeField]
        private GameObject _prefabHitEffectsType;

        public GameObject PrefabHitModelByType { get { return _prefabHitEffectsType; } }
        public PowerCard.EEffectType EffectType { get { return _effectType; } }
    }
    [System.Serializable]
    public class PowerEffectsMeshAssociation
    {
        [SerializeField]
        private PowerCard.EEffectType _effectType;
        [SerializeField]
        private List<PowerEffectsTypeMeshAssociation> _prefabMeshEffectsType;

        public List<PowerEffectsTypeMeshAssociation> PrefabMeshModelByType { get { return _prefabMeshEffectsType; } }
        public PowerCard.EEffectType EffectType { get { return _effectType; } }
    }
    [System.Serializable]
    public class PowerEffectsTypeMeshAssociation
    {
        [SerializeField]
        private PowerCard.EProjectileType _type;
        [SerializeField]
        private GameObject _prefabMeshModel;

        public PowerCard.EProjectileType Type { get { return _type; } }
        public GameObject PrefabMeshModel { get { return _prefabMeshModel; } }
    }

    [System.Serializable]
    public class SimpleFXGameObjectsAssociation
    {
        [SerializeField]
        private PowerCard.EEffectType _effectType;
        [SerializeField]
        private SimpleFxStrengthAssociation _prefabFXModel;

        public PowerCard.EEffectType EffectType { get { return _effectType; } }
        public SimpleFxStrengthAssociation PrefabFXModel { get { return _prefabFXModel; } }
    }
    [System.Serializable]
    public class SimpleFxStrengthAssociation
    {
        [SerializeField]
        private GameObject _prefabFXModel;
        public GameObject PrefabFXModel { get { return _prefabFXModel; } }
    }

    private void Awake()
    {
        // Registered first, so other components can reach the manager through CavemenSingleton as
        // soon as Awake runs.
        CavemenSingleton.PowerManager = this;

        _prefabPoolByProjectileType = new Dictionary<PowerCard.EEffectType, Dictionary<PowerCard.EProjectileType, Pool>>();
        _fxPoolsByEffectType = new Dictionary<PowerCard.EEffectType, Pool>();
        _cameraFXPoolsByProjectileType = new Dictionary<PowerCard.EProjectileType, Pool>();
        _gameObjectHitByEffectType = new Dictionary<PowerCard.EEffectType, GameObject>();

        // Dictionary.Add throws ArgumentException on a repeated effect type, which stops Awake
        // before the later lists are built.
        foreach (var association in _fxPrefabs)
        {
            var effectModel = association.PrefabFXModel;
            // A missing SimpleFx is only logged; the pool is still created, but ReleasePowerEffect
            // later calls StopImmediate on that component.
            if (effectModel.PrefabFXModel.GetComponent<SimpleFx>() == null)
            {
                Debug.LogError("[Power Manager] The prefab contained in power effect association should contain a simple fx component");
            }
            _fxPoolsByEffectType.Add(association.EffectType, InitPoolForPrefab(effectModel.PrefabFXModel, 15));
        }

        foreach (var association in _powerEffectsMeshes)
        {
            Dictionary<PowerCard.EProjectileType, Pool> meshPoolsByType = new Dictionary<PowerCard.EProjectileType, Pool>();

            foreach (var meshAssociation in association.PrefabMeshModelByType)
            {
                if (meshAssociation.PrefabMeshModel.GetComponent<SimpleFx>() == null)
                {
                    // Mesh prefabs pass either with a SimpleFx or with both a MeshRenderer and a
                    // MeshFilter; the error fires only when both checks fail.
                    if (meshAssociation.PrefabMeshModel.GetComponent<MeshRenderer>() == null || meshAssociation.PrefabMeshModel.GetComponent<MeshFilter>() == null)
                    {
                        Debug.LogError("[Power Manager] The prefab contained in power effect association should contain a simple fx component");
                    }
                }
                meshPoolsByType.Add(meshAssociation.Type, InitPoolForPrefab(meshAssociation.PrefabMeshModel, 15));
            }
            _prefabPoolByProjectileType.Add(association.EffectType, meshPoolsByType);
        }
        foreach (var association in _cameraFXPrefabs)
        {
            if (association.Prefab.GetComponent<SimpleFx>() == null)
            {
                Debug.LogError("[Power Manager] The prefab contained in the camera shake fx association should contain simple fx component");
            }
            // Camera shake pools hold just two instances each, so a third concurrent request gets
            // null from GetCameraShakeFx.
            _cameraFXPoolsByProjectileType.Add(association.ProjectileType, InitPoolForPrefab(association.Prefab, 2));
        }

        // The card-loot pool is optional; GetPowerCollectFxToDeck returns null while it is absent.
        if (_cardLootedPrefab != null)
        {
            _cardLootedParticlesFX = InitPoolForPrefab(_cardLootedPrefab.gameObject, 5);
        }

        foreach (PowerHitEffectsAssociation association in _powerHitEffects)
        {
            _gameObjectHitByEffectType.Add(association.EffectType, association.PrefabHitModelByType);
        }
    }
    public GameObject GetHitEffectByType(PowerCard.EEffectType effect)
    {
        // The indexer throws KeyNotFoundException for an effect type with no entry in
        // _powerHitEffects.
        return _gameObjectHitByEffectType[effect];
    }

    /// <summary>
    /// Init a Pool of projectile effect on the table.
    /// </summary>
    /// <param name="prefab">The prefab wanted to create the pool</param>
    /// <returns>The new Pool.</returns>
    private Pool InitPoolForPrefab(GameObject prefab)
    {
        // Forwards with a default size of 30.
        return InitPoolForPrefab(prefab, 30);
    }
    private Pool InitPoolForPrefab(GameObject prefab, int size)
    {
        Pool newPool = new Pool();
        // Fixed size with auto-grow off, so callers must handle a null instance once all are in
        // use.
        newPool.PoolSize = size;
        newPool.AutoGrowablePool = false;
        newPool.Prefab = prefab;
        newPool.Start(gameObject, Pool.DeactivateBasicFunction, Pool.ActivateBasicFunction, Pool.DeactivateBasicFunction);

        return newPool;
    }

    /// <summary>
    /// Release a power effect
    /// </summary>
    /// <param name="gameObject">Gameobject to release. its child must be the power associated to the projectile</param>
    /// <param name="effectType">The type of the effect</param>
    public void ReleasePowerEffect(GameObject gameObject, PowerCard.EEffectType effectType, int strength, PowerCard.EProjectileType projectileType)
    {
        // A non-PIERCING projectile must still carry its FX as child 0; without it the method logs
        // and returns before any disposal.
        if (gameObject.transform.childCount == 0 && effectType != PowerCard.EEffectType.PIERCING)
        {
            Debug.LogError("[PowerManager] No child for the power !");
            return;
        }
        if (effectType != PowerCard.EEffectType.PIERCING)
        {
            // Only child 0 is treated as the FX; DetachChildren then frees every child of the mesh
            // before the mesh goes back to its pool.
            GameObject powerEffect = gameObject.transform.GetChild(0).gameObject;
            powerEffect.GetComponent<SimpleFx>().StopImmediate();
            gameObject.transform.DetachChildren();

            // The FX is moved back under the mesh's parent with unit local scale before it is
            // returned to its pool.
            powerEffect.transform.parent = gameObject.transform.parent;
            powerEffect.transform.localScale = Vector3.one;

            if (strength > 2)
            {
                // Reverses the multiply done in GetPowerEffect; e.g. with strength 4 and entry [3]
                // = 1.5, a start size of 2 becomes 3 on get and 2 again here, so pooled FX do not
                // keep growing.
                powerEffect.GetComponent<ParticleSystem>().startSize /= _scaleFxFromStrength[strength - 1];
            }

            GetPowerPool(effectType).DisposeInstance(powerEffect);
        }
        
        // Runs for every effect type; PIERCING projectiles have no FX child and only the mesh is
        // returned.
        GetMeshPool(effectType, projectileType).DisposeInstance(gameObject);

       
    }
    /// <summary>
    /// Get a power effect from the pools.
    /// </summary>
    /// <param name="effectType">The type of the effect</param>
    /// <param name="projectileType">The type of the projectile</param>
    /// <returns>The new game object projectile effect.</returns>
    public GameObject GetPowerEffect(PowerCard.EProjectileType projectileType, PowerCard.EEffectType effectType, int strength, Vector3 size)
    {
        Pool powerEffectPool = null;
        // PIERCING projectiles carry no particle effect, so a missing FX pool is an error only for
        // other types.
        if ((powerEffectPool = GetPowerPool(effectType)) == null && effectType != PowerCard.EEffectType.PIERCING)
        {
            Debug.LogError("[PowerManager] No pool for fx prefab found for the effect type " + effectType);
            return null;
        }
        Pool powerMeshPool = null;
        // A mesh pool is required for every effect type, including PIERCING.
        if ((powerMeshPool = GetMeshPool(effectType, projectileType)) == null)
        {
            Debug.LogError("[PowerManager] No pool for prefab found for the projectile type " + projectileType);
            return null;
        }
        GameObject powerEffect = null;
        if (effectType != PowerCard.EEffectType.PIERCING)
        {
            powerEffect = powerEffectPool.GetInstance();
        }
        GameObject powerMesh = powerMeshPool.GetInstance();
        // A null instance means nothing could be taken; whichever part was obtained goes back to
        // its pool before returning null, so no half-built effect stays checked out.
        if (powerMesh == null || (powerEffect == null && effectType != PowerCard.EEffectType.PIERCING))
        {
            if (powerEffect != null)
            {
                powerEffectPool.DisposeInstance(powerEffect);
            }
            if (powerMesh != null)
            {
                powerMeshPool.DisposeInstance(powerMesh);
            }
            return null;
        }
        // The mesh scale comes straight from the caller; strength affects only the particle start
        // size below.
        powerMesh.transform.localScale = size;
        if (effectType != PowerCard.EEffectType.PIERCING)
        {
            if (strength > 2)
            {
                // Only strengths above 2 change the particle size; e.g. strength 3 multiplies
                // startSize by entry [2].
                powerEffect.GetComponent<ParticleSystem>().startSize *= _scaleFxFromStrength[strength-1];
            }
            powerEffect.transform.parent = powerMesh.transform;
            powerEffect.transform.position = Vector3.zero;
            // Parenting under the mesh and zeroing the local position puts the FX at the mesh's
            // origin, so it travels with the projectile.
            powerEffect.transform.localPosition = Vector3.zero;
        }
        return powerMesh;
    }
    /// <summary>
    /// Get a camera shake fx for the associated projectile type
    /// </summary>
    /// <param name="projectileType">The projectile type</param>
    /// <returns>If a camera shake fx is associated with the projectile type the camera shake fx. Null otherwise.</returns>
    public GameObject GetCameraShakeFx(PowerCard.EProjectileType projectileType)
    {
        // Projectile types without a camera shake entry simply get no shake.
        if (!_cameraFXPoolsByProjectileType.ContainsKey(projectileType))
        {
            return null;
        }
        GameObject cameraShakeFx = _cameraFXPoolsByProjectileType[projectileType].GetInstance();
        if (cameraShakeFx == null)
        {
            return null;
        }
        // Parented to the manager, which keeps the shake out of the projectile's hierarchy.
        cameraShakeFx.transform.parent = gameObject.transform;

        return cameraShakeFx;
    }
    /// <summary>
    /// Release a camera shake fx associated with the projectile type
    /// </summary>
    /// <param name="fx">The camera shake fx to release</param>
    /// <param name="projectileType">The projectile type</param>
    public void ReleaseCameraShakeFx(GameObject fx, PowerCard.EProjectileType projectileType)
    {
        // The indexer throws KeyNotFoundException for a projectile type with no camera pool, so
        // release only fx obtained from GetCameraShakeFx; fx the pool does not list as active are
        // skipped.
        if (_cameraFXPoolsByProjectileType[projectileType].ActiveInstances.Contains(fx))
        {
            _cameraFXPoolsByProjectileType[projectileType].DisposeInstance(fx);
        }
    }
    /// <summary>
    /// Get the fx pool for a effect type
    /// </summary>
    /// <param name="effectType">The effect type</param>
    /// <returns>The pool if an effect is associated with the effect type. Null otherwise</returns>
    public Pool GetPowerPool(PowerCard.EEffectType effectType)
    {
        if (_fxPoolsByEffectType.ContainsKey(effectType))
        {
            Pool powerfxPool = null;
            powerfxPool = _fxPoolsByEffectType[effectType];
            return powerfxPool;
        }
        return null;
    }
    /// <summary>
    /// Get the mesh pool from effect type and projectile type
    /// </summary>
    /// <param name="effectType">The effect type</param>
    /// <param name="projectileType">The projectile type</param>
    /// <returns>The pool of the mesh if both of them were found. Null otherwise.</returns>
    public Pool GetMeshPool(PowerCard.EEffectType effectType, PowerCard.EProjectileType projectileType)
    {
        if (_prefabPoolByProjectileType.ContainsKey(effectType))
        {
            Pool powerMeshPool = null;
            // TryGetValue sets powerMeshPool to null when the projectile type is missing, so both
            // kinds of miss return null.
            bool sucess = _prefabPoolByProjectileType[effectType].TryGetValue(projectileType, out powerMeshPool);
            return powerMeshPool;
        }
        return null;
    }
    /// <summary>
    /// Get the color associated with a rarity
    /// </summary>
    /// <param name="rarity">The rarity</param>
    /// <returns>If a color is associated with the rarity, this color. Magenta otherwise</returns>
    public Color GetPowerRarityColor(PowerCard.ERarity rarity)
    {
        // An empty colour list yields magenta instead of an index error.
        if (_powerFeedbackColorByRarity.Count == 0)
        {
            return Color.magenta;
        }
        int rarityInt = (int)rarity;
        // Out-of-range rarities clamp to the nearest entry; e.g. with 3 colours, rarity 5 uses
        // index 2 and a negative value uses index 0.
        rarityInt = Mathf.Clamp(rarityInt, 0, _powerFeedbackColorByRarity.Count - 1);
        return _powerFeedbackColorByRarity[rarityInt];
    }
    /// <summary>
    /// Get the particle system associated with a rarity for the card collect feedback.
    /// </summary>
    /// <param name="rarity">The rarity of the card</param>
    /// <param name="startPosition">The start position of the card</param>
    /// <returns>The transform of the played particle system. Null if none is available.</returns>
    public Transform GetPowerCollectFxToDeck(PowerCard.ERarity rarity, Vector3 startPosition)
    {
        // Returns null when no card-loot pool exists, when the pool gives no instance, or when the
        // instance lacks a ParticleSystem.
        GameObject obj = _cardLootedParticlesFX != null ? _cardLootedParticlesFX.GetInstance() : null;
        if (obj == null)
        {
            return null;
        }
        ParticleSystem ps = obj.GetComponent<ParticleSystem>();
        if (ps == null)
        {
            return null;
        }
        Color fxColor = GetPowerRarityColor(rarity);
        // Alpha is forced to 1 so the loot particles are opaque whatever alpha the rarity colour
        // has.
        fxColor.a = 1f;
        ps.startColor = fxColor;
        ps.Play();

        return ps.transform;
    }
    #endregion
}
