/*
 * Plays a piercing hit effect. It swaps the renderer's first material for a copy of an effect
 * material, spawns a pooled hit effect and runs through fade-in, hold and fade-out states. Update
 * advances one timer, which each state change resets to zero. The effect factor rises from 0 to 1
 * during fade-in, stays at 1 while held, and falls back toward 0 during fade-out. Reaching Idle,
 * at the end of fade-out or through Stop, puts back the material captured in Start.
 */
using UnityEngine;

public class CharacterPiercingHitFeedback : AbstractCharacterHitFeedback
{
    [SerializeField] private GameObject _hitSimpleFx;

    [SerializeField] private MeshRenderer _characterRenderer;
    private Material _characterMaterial;
    [SerializeField] private Material _effectMaterialPrefab;
    private Material _effectMaterial;

    [SerializeField] private float _fadeInDuration = 0.1f;
    [SerializeField] private float _maxEffectDuration = 0.3f;
    [SerializeField] private float _fadeOutDuration = 0.4f;

    private enum PiercingHitFeedbackState
    {
        /// <summary>
        /// Idle is the enum's default, so the effect stays inactive until the first hit.
        /// </summary>
        Idle,
        FadeIn,
        EffectMax,
        FadeOut,
    }

    private PiercingHitFeedbackState _currentState;
    private float _effectTimer;

    private void ChangeCharacterMaterial(Material mat)
    {
        if (_characterRenderer != null && mat != null)
        {
            var mats = _characterRenderer.materials;
            mats[0] = mat;
            _characterRenderer.materials = mats;
        }
    }

    private void SetEffect(float effectFactor)
    {
        if (_effectMaterial == null)
            return;

        // Lerp clamps the factor, so the shader value stays between 0 and 1.
        float alphaFactor = Mathf.Lerp(0, 1, effectFactor);

        _effectMaterial.SetFloat("_EffectFactor", alphaFactor);
    }

    private void Awake()
    {
        _effectMaterial = new Material(_effectMaterialPrefab);
    }

    private void Start()
    {
        if (_characterRenderer != null)
        {
            _characterMaterial = _characterRenderer.materials[0];
        }
        else
        {
            Debug.LogWarning("CharacterIceHitFeedback: no ice cover set for the feedback.");
        }
    }

    public override void Hit()
    {
        _effectTimer = 0;
        _currentState = PiercingHitFeedbackState.FadeIn;

        ChangeCharacterMaterial(_effectMaterial);
        SetEffect(0);

        GameObject instance = CavemenSingleton.FXManagerInstance.GetInstanceByPrefab(_hitSimpleFx);
        if (instance != null)
        {
            instance.transform.localPosition = transform.localPosition;
            var simpleFx = instance.GetComponent<SimpleFx>();
            simpleFx.StartFx(fx =>
            {
                // The completion callback returns the effect object to its pool.
                fx.GetComponent<AutoDisposablePooledObject>().AutoDispose();
            });
        }


    }

    public override void Stop()
    {
        // When already idle, nothing is reassigned, so the captured material is not set again
        // needlessly.
        if (_currentState != PiercingHitFeedbackState.Idle)
        {
            EndEffect();
        }
    }

    private void EndEffect()
    {
        _currentState = PiercingHitFeedbackState.Idle;
        ChangeCharacterMaterial(_characterMaterial);
    }

    private void Update()
    {
        if (!CavemenSingleton.InGameFlow.InGame)
        {
            return;
        }

        // The timer also runs while idle; Hit and each state change reset it to zero.
        _effectTimer += Time.deltaTime;

        bool isFeedbackOver = false;
        switch (_currentState)
        {
            case PiercingHitFeedbackState.FadeIn:
                isFeedbackOver = UpdateFade(true, _fadeInDuration);
                if (isFeedbackOver)
                {
                    _currentState = PiercingHitFeedbackState.EffectMax;
                    _effectTimer = 0;
                }
                break;
            case PiercingHitFeedbackState.FadeOut:
                isFeedbackOver = UpdateFade(false, _fadeOutDuration);
                if (isFeedbackOver)
                {
                    EndEffect();
                }
                break;
            case PiercingHitFeedbackState.EffectMax:
                // With the defaults, a hit lasts about 0.1 seconds of fade-in, 0.3 held and 0.4 of
                // fade-out before the material is restored.
                if (_effectTimer > _maxEffectDuration)
                {
                    _currentState = PiercingHitFeedbackState.FadeOut;
                    _effectTimer = 0;
                }
                break;
        }
    }

    private bool UpdateFade(bool fadeIn, float duration)
    {
        // Once the duration is reached the factor is set to 1 in either direction, and the caller
        // then changes state.
        if (_effectTimer >= duration)
        {
            SetEffect(1);
            return true;
        }

        float effectFactor = _effectTimer / duration;

        // Fade-out reverses the factor; 0.1 seconds into a 0.4 second fade gives 0.75.
        effectFactor = fadeIn ? effectFactor : 1 - effectFactor;
        SetEffect(effectFactor);
        return false;
    }
}
