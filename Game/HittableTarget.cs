/*
 * A hittable target whose animation can be started on demand and follows the game's pause state.
 * Awake resets hit points and subscribes to InGameScene's pause, resume and exit events.
 * OnStartExitScene unsubscribes, and OnDestroy calls it if that has not already happened. While
 * the animation plays, pausing sets every animation state's speed to 0 and resuming restores a
 * speed chosen at random on activation. Death disables the collider, hides the visuals and plays
 * an effect.
 */
using UnityEngine;

public class HittableTarget : Hittable
{
    private bool _registeredOnExitScene = false;

    #region public API
    public void Activate()
    {
        // Each activation picks a speed between 0.7 and 1.3, which is reused on every resume.
        _randomAnimationSpeed = Random.Range(0.7f, 1.3f);

        var anim = _objectWithAnimation.GetComponent<Animation>();
        anim.Play();

        _animating = true;

        // Applies the current pause state at once, so a target activated during a pause stays
        // frozen.
        if (InGameScene.Paused)
            OnPause();
        else
            OnResume();
    }
    #endregion

    [SerializeField]
    private GameObject _objectWithAnimation;

    [SerializeField]
    private GameObject _shadowObject;

    [SerializeField]
    private SimpleFx _deathFx;

    private bool _animating = false;
    private float _randomAnimationSpeed = 1f;

    protected void OnDestroy()
    {
        if (_registeredOnExitScene)
            OnStartExitScene();
    }

    public void Awake()
    {
        hitPointProperties.ResetHitPoint();

        InGameScene.PauseEvent += new InGameScene.func(OnPause);
        InGameScene.ResumeEvent += new InGameScene.func(OnResume);
        InGameScene.StartExitInGameSceneEvent += new InGameScene.func(OnStartExitScene);

        _registeredOnExitScene = true;
    }

    public void OnStartExitScene()
    {
        InGameScene.PauseEvent -= OnPause;
        InGameScene.ResumeEvent -= OnResume;
        InGameScene.StartExitInGameSceneEvent -= OnStartExitScene;

        _registeredOnExitScene = false;
    }

    public override void SpecificDeath(DamageProperties info)
    {
        collider.enabled = false;

        if (_objectWithAnimation != null)
            _objectWithAnimation.SetActive(false);

        if (_shadowObject != null)
            _shadowObject.SetActive(false);

        _deathFx.StartFx();
    }

    private void Update()
    {
        // Clears the flag once the animation ends, so later pause and resume events leave it
        // alone.
        if (_animating && !_objectWithAnimation.GetComponent<Animation>().isPlaying)
        {
            _animating = false;
        }
    }

    private void OnPause()
    {
        if (_animating)
        {
            foreach (AnimationState animationState in _objectWithAnimation.GetComponent<Animation>())
            {
                animationState.speed = 0;
            }
        }
    }

    private void OnResume()
    {
        if (_animating)
        {
            foreach (AnimationState animationState in _objectWithAnimation.GetComponent<Animation>())
            {
                animationState.speed = _randomAnimationSpeed;
            }
        }
    }
}
