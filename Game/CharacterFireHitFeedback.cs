/*
 * Shows a burn effect on a hit character. It swaps the renderer's first material for a copy of a
 * burn material, spawns a pooled fire effect at the character and fades the burn over a set
 * duration. Hit starts the timer, and Update advances it only while in game. Stop runs when the
 * timer runs out or when called from outside; it restores the material captured in Start and stops
 * the fire effect.
 */
using UnityEngine;

public class CharacterFireHitFeedback : AbstractCharacterHitFeedback
{
    [SerializeField] private UnityEngine.Material _burnMaterialPrefab;

    /// <summary>
    /// Made in Awake as a new Material from the prefab, so its effect factor is set on this
    /// instance only.
    /// </summary>
    private UnityEngine.Material _burnMaterial;
    private UnityEngine.Material _defaultMaterial;

    [SerializeField] private UnityEngine.Renderer _characterRenderer;
    [SerializeField] private GameObject _hitSimpleFx;

    [SerializeField] private float _burnEffectStartRatio = 0.6f;

    [SerializeField] private float _effectDuration = 0.5f;

    private SimpleFx _hitFire;
    private float _effectTimer;

    private bool _inEffect;

    private void SetEffect(float effectFactor)
    {
        if (_burnMaterial == null)
            return;

        // Factor 0 gives _burnEffectStartRatio and factor 1 gives 0; with the default 0.6, halfway
        // gives 0.3.
        float alphaFactor = Mathf.Lerp(0, _burnEffectStartRatio, 1 - effectFactor);

        _burnMaterial.SetFloat("_EffectFactor", alphaFactor);
    }

    private void ChangeCharacterMaterial(UnityEngine.Material mat)
    {
        if (_characterRenderer != null && mat != null)
        {
            // Renderer.materials hands back an array, so the changed array is assigned back for
            // the swap to take effect.
            var mats = _characterRenderer.materials;
            mats[0] = mat;
            _characterRenderer.materials = mats;
        }
    }

    private void Start()
    {
        if (_characterRenderer != null)
        {
            // Read in Start, so this is the material in place before any hit replaces it.
            _defaultMaterial = _characterRenderer.materials[0];
        }
    }

    private void Awake()
    {
        _burnMaterial = new UnityEngine.Material(_burnMaterialPrefab);
    }

    public override void Hit()
    {
        _inEffect = true;
        _effectTimer = 0;

        ChangeCharacterMaterial(_burnMaterial);
        SetEffect(0);

        // Cleared before spawning, so Stop only stops an effect started by the latest hit.
        _hitFire = null;
        GameObject instance = CavemenSingleton.FXManagerInstance.GetInstanceByPrefab(_hitSimpleFx);
        if (instance != null)
        {
            instance.transform.localPosition = transform.localPosition;
            _hitFire = instance.GetComponent<SimpleFx>();
            // The completion callback returns the effect object to its pool.
            _hitFire.StartFx(fx =>
            {
                fx.GetComponent<AutoDisposablePooledObject>().AutoDispose();
            });
        }


    }

    public override void Stop()
    {
        ChangeCharacterMaterial(_defaultMaterial);
        _inEffect = false;

        if (_hitFire != null)
        {
            _hitFire.StopFx();
        }
    }

    private void Update()
    {
        if (!CavemenSingleton.InGameFlow.InGame)
        {
            return;
        }

        if (_inEffect)
        {
            _effectTimer += Time.deltaTime;

            // With the default 0.5 second duration, at 0.25 seconds the factor is 0.5; from 0.5
            // seconds on, Stop restores the default material.
            bool isFinished = _effectTimer >= _effectDuration;
            if (isFinished)
            {
                Stop();
            }
            else
            {
                float effectFactor = _effectTimer / _effectDuration;
                SetEffect(effectFactor);
            }
        }
    }

}
