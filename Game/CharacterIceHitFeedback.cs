/*
 * Shows a freeze effect on a hit character. A pooled ice cover mesh is placed on the character and
 * its opacity fades out over a set time, while the character's first material is tinted with the
 * power manager's frozen color. Hit rebuilds the cover through InitIce, ending any effect still
 * running. Update keeps the cover on the character and advances the fade while in game. Stop acts
 * at most once per hit: it returns the cover to its pool and restores the color read in Awake.
 */
using UnityEngine;

public class CharacterIceHitFeedback : AbstractCharacterHitFeedback
{
    [SerializeField] private GameObject _iceCoverPrefab;

    private MeshRenderer _iceCover;
    private Material _rendererMaterial;

    [SerializeField] private Renderer _enemyRenderer;
    private Material _enemyIceMaterial;
    /// <summary>
    /// White is used until Awake reads the material's own color.
    /// </summary>
    private Color _enemyBaseColor = Color.white;

    private float _effectTimer;
    private bool _inEffect;
    /// <summary>
    /// Cleared in InitIce and set by the first Stop, so later Stop calls for the same hit do
    /// nothing.
    /// </summary>
    private bool _hasAlreadyStop;

    [SerializeField] private float _hitMaterialAlpha = 0.4f;
    [SerializeField] private float _effectDuration = 0.5f;

    private bool CoverEnabled
    {
        // Without a cover the getter reports false and the setter does nothing.
        get { return _iceCover == null ? false : _iceCover.enabled; }
        set { if (_iceCover != null) _iceCover.enabled = value; }
    }

    private void SetEffect(float effectFactor)
    {
        if (_rendererMaterial == null)
            return;

        // Opacity runs from _hitMaterialAlpha at factor 0 down to 0 at factor 1; with 0.4, halfway
        // gives 0.2.
        float alphaFactor = Mathf.Lerp(0, _hitMaterialAlpha, 1 - effectFactor);

        _rendererMaterial.SetFloat("_Opacity", alphaFactor);
    }

    private void InitIce()
    {
        // A hit during a running effect ends the earlier cover first, so it goes back to the pool
        // before a new one is taken.
        if (_inEffect)
            Stop();
        _hasAlreadyStop = false;
        _iceCover = null;
        _rendererMaterial = null;
        var iceCover = CavemenSingleton.FXManagerInstance.GetInstanceByPrefab(_iceCoverPrefab);
        if (iceCover != null)
        {
            // Turns on the children of the pooled instance before its renderer is used.
            NGUITools.SetActiveChildren(iceCover, true);
            _iceCover = iceCover.GetComponent<MeshRenderer>();
            _iceCover.transform.position = transform.position;
        }
        if (_iceCover != null)
        {
            _rendererMaterial = _iceCover.material;
        }
        else
        {
            Debug.LogWarning("CharacterIceHitFeedback: no ice cover set for the feedback.");
        }
    }

    private void FinishIce()
    {
        if (_iceCover != null)
        {
            // The pooled object disposes of itself, back to its pool.
            _iceCover.gameObject.GetComponent<AutoDisposablePooledObject>().AutoDispose();
        }
    }

    private void SetIceColorOnEnemy()
    {
        if (_enemyRenderer == null || _enemyIceMaterial == null)
            return;

        Color frozenEnemyColor = CavemenSingleton.PowerManager.FrozenColor;

        _enemyIceMaterial.SetColor("_Color", frozenEnemyColor);
    }

    private void ResetColorOnEnemy()
    {
        if (_enemyRenderer == null || _enemyIceMaterial == null)
            return;

        _enemyIceMaterial.SetColor("_Color", _enemyBaseColor);
    }

    public override void Hit()
    {
       
        // InitIce runs before CoverEnabled, so the enable applies to the new cover rather than the
        // previous one.
        InitIce();

        _inEffect = true;
        _effectTimer = 0;

        CoverEnabled = true;
        SetEffect(0);

        SetIceColorOnEnemy();
    }

    public override void Stop()
    {
        if (!_hasAlreadyStop)
        {
            _hasAlreadyStop = true;
            CoverEnabled = false;
            _inEffect = false;

            FinishIce();

            ResetColorOnEnemy();
        }
    }

    private void Awake()
    {
        if (_enemyRenderer != null)
        {
            // Keeps the renderer's first material and its starting color, which ResetColorOnEnemy
            // restores after each freeze.
            _enemyIceMaterial = _enemyRenderer.materials[0];
            _enemyBaseColor = _enemyIceMaterial.GetColor("_Color");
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
            if (_iceCover != null)
            {
                // The cover is a separate object, so it is moved to the character every frame.
                _iceCover.transform.position = transform.position; 
            }
            _effectTimer += Time.deltaTime;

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
