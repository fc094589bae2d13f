/*
 * Hittable prop that swaps from a healthy model to a damaged one once its hit points fall below a
 * fraction of the maximum. Awake picks the starting model from the current hit points and
 * subscribes to the scene's pause, resume and exit events. On death, Destroy plays the destruction
 * effect and, once only, raises HasBeenDestroyedEvent, destroys the attached path and plays the
 * named animation. The animation is frozen or restarted by the pause and resume handlers.
 */
using UnityEngine;


public class DestroyableObjects : Hittable
{
    public delegate void HasBeenDestroyedCallback(DestroyableObjects sender);
    public ValbezoPath _attachedPath;

    public bool _destroyed;

    public GameObject HealthyObject;
    public GameObject DestroyedObject;
    public GameObject AnimationObject;

    /// <summary>
    /// Fraction of maximum hit points below which the damaged model is shown.
    /// </summary>
    [SerializeField]private float _destructionRatio=0.5f;
    [SerializeField]private SimpleFx _hitFx;
    [SerializeField]private SimpleFx _destructionFx;
    /// <summary>
    /// Guards the one-time death actions in Destroy.
    /// </summary>
    private bool _eventDestroyedSent = false;

    public string AnimationName="DS01";

    public event HasBeenDestroyedCallback HasBeenDestroyedEvent; 

    private bool _registeredOnExitScene = false;

    private void OnDestroy()
    {
        if(_registeredOnExitScene)
        {
            OnStartExitScene();
        }
    }

    void Awake()
    {
        InGameScene.PauseEvent += OnPause;
        InGameScene.ResumeEvent += OnResume;
        InGameScene.StartExitInGameSceneEvent += OnStartExitScene;
        _registeredOnExitScene = true;

        // With 100 maximum hit points and a ratio of 0.5, a prop at 60 starts healthy, while one
        // at 50 starts damaged.
        if (hitPointProperties.hitPoint > (hitPointProperties.maxHitPoint * _destructionRatio))
        {
            if (!HealthyObject)
            {
                DebugConsole.ShowDebugPopup("ERROR on HealthyObject on "+this.name + " must be corrected right now");
            }
            HealthyObject.SetActive(true);
            
			if(DestroyedObject != null)
			{
            	DestroyedObject.SetActive(false);
			}
        }
        else
        {
			// Without a damaged model, the healthy model stays visible whatever the hit points.
			if(DestroyedObject != null)
			{
				HealthyObject.SetActive(false);
				DestroyedObject.SetActive(true);
			}
			else
			{
				HealthyObject.SetActive(true);
			}
        }
    }

    public override void SpecificHit(DamageProperties info)
    {

        // Here the swap needs hit points strictly below the threshold: at ratio 0.5 and 100
        // maximum, 49 swaps and 50 does not.
        if (DestroyedObject != null && (hitPointProperties.hitPoint < (hitPointProperties.maxHitPoint * _destructionRatio)))
        {
            HealthyObject.SetActive(false);
            DestroyedObject.SetActive(true);
        }
        if (_hitFx != null)
        {
            _hitFx.StartFx();
        }
    }

    public override void SpecificDeath(DamageProperties info)
    {
        // Death forces the damaged model even if the last hit never crossed the threshold.
        if (DestroyedObject != null && HealthyObject.activeInHierarchy)
        {
            HealthyObject.SetActive(false);
            DestroyedObject.SetActive(true);
        }
        Destroy();
    }

    

    void Destroy()
    {
        
        if (_destructionFx != null)
        {
            _destructionFx.StartFx(); 
        }
        // The event, path removal and animation run once, while the destruction effect plays on
        // every call.
        if (!_eventDestroyedSent)
        {
            

            if (HasBeenDestroyedEvent != null)
            {
                HasBeenDestroyedEvent(this);
            }
            if (_attachedPath)
            {
                _attachedPath.DestroyThisPath();
            }
            if (AnimationObject != null)
            {
                AnimationObject.animation.Play(AnimationName);
            }

            _destroyed = true;
            _eventDestroyedSent = true;

        }
    }

    void OnStartExitScene()
    {

        InGameScene.PauseEvent -= OnPause;
        InGameScene.ResumeEvent -= OnResume;
        InGameScene.StartExitInGameSceneEvent -= OnStartExitScene;
        _registeredOnExitScene = false;
    }

    public void OnPause()
    {
        // Speed zero freezes the destruction animation in place, and OnResume sets it back to 1.
        if(AnimationObject!=null && AnimationName!=null)
            AnimationObject.animation[AnimationName].speed = 0;
    }

    public void OnResume()
    {
        if (AnimationObject != null && AnimationName != null)
            AnimationObject.animation[AnimationName].speed = 1;
    }
}
