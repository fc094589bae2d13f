/*
 * Moves one dropped loot item through its life: StartDropping flies it along an arc to its landing
 * point, where it waits clickable with a looping idle animation until clicked or until its floor
 * time runs out. A disappear animation and an optional loot effect then play before End hands the
 * object back through the dispose callback and returns to Idle. Clips are borrowed from pooled
 * effect prefabs and copied onto this object's own Animation component, and one-shot callbacks are
 * queued and fired from Update once their clip stops. Init must run before StartDropping, because
 * it creates that queue. Subclasses add click, reset and per-frame behaviour through the protected
 * hooks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class LootableItemController<T> : ILootableItemController where T : LootItem
{
    protected enum ItemState
    {
        Idle,
        Dropping,
        Clickable,
        BeeingLooted,
        Disappear
    }
     /// <summary>
     /// Overwritten by every StartDropping call.
     /// </summary>
     private float _gravity = 9.81f;
     [SerializeField] private float _onFloorDuration = 10;

    protected ItemState _currentState;

    Pool.DisposeCallback _endCallback;
    /// <summary>
    /// Pending one-shot callbacks, keyed by the Animation they wait on; each anim field refers to
    /// the object's single Animation component, so that component is the key.
    /// </summary>
    Dictionary<Animation,Action> _animAndCallbackToDo;

    protected Vector3 _startPosition;
    protected Vector3 _endPosition;
    protected T _itemToLoot;
    protected float _droppingDuration;

     private float _verticalVelocity;
    private float _timer;
    

    [SerializeField] GameObject _droppingRotationAnimPrefab;
    Animation _droppingRotationAnim;
    
    [SerializeField] GameObject _idleAnimationPrefab;
    Animation _animIdle;

    [SerializeField] GameObject _disappearFxPrefab;
    Animation _disappearAnim;

    /// <summary>
    /// With _waitCodeFx, decides when a looted item ends: End runs from whichever of LastFxHasEnded
    /// and EndLootCodeFx comes second.
    /// </summary>
    bool _lastFxEnded;

    [SerializeField] GameObject _lootFxPrefab;
    SimpleFx _lootFx;

    protected bool _waitCodeFx;

    /// <summary>
    /// Static in a generic class, so each closed type LootableItemController&lt;T&gt; has its own
    /// flag, shared by all of its items.
    /// </summary>
    static bool _lootCanDisappear = true;


  

    /// <summary>
    /// Start the anim and put the anim prefab in the pool
    /// </summary>
    private void PlayAnimFromFxManager(GameObject prefab, ref Animation anim, WrapMode mode, Action callback)
    {
        // Nothing plays without an effect manager or a pooled instance. The pooled object only
        // supplies the clip, which is copied here before the instance returns to the pool; a
        // looping clip keeps playing, so it cannot carry a callback.
        if (CavemenSingleton.FXManagerInstance == null)
        {
            return;
        }
        GameObject anomation = CavemenSingleton.FXManagerInstance.GetInstanceByPrefab(prefab);
       
        if (anomation != null)
        {
            anim = gameObject.GetComponent<Animation>();
            if (anim == null)
            {
                
                Debug.LogError("[LootableItemContoller] Anim to copy is null ! "+ name);
                return;
            }
            if(anomation.GetComponent<Animation>() == null)
            {
                Debug.LogError("[LootableItemContoller] Copy Anim is null ! "+ anomation.name);
                return;
            }
            CopyAnimationComponent(anim,anomation.GetComponent<Animation>());
            anomation.GetComponent<AutoDisposablePooledObject>().AutoDispose();
            anim.wrapMode = mode;
            anim.Play(anim.clip.name);
    

            if (mode ==WrapMode.Loop && callback != null )
            {
                Debug.LogError("[LootableItemController] Can't have a callback and being loop ! ");
            }
            else if (callback != null )
            {
                _animAndCallbackToDo.Add(anim, callback);
            }
        }
    }

    /// <summary>
    /// The clip is also registered under its own name so Play and RemoveClip can find it by that
    /// name.
    /// </summary>
    private void CopyAnimationComponent(Animation newAnim, Animation copyAnim)
    {
        newAnim.clip = copyAnim.clip;
        newAnim.AddClip(copyAnim.clip,copyAnim.clip.name);


    }



    /// <summary>
    /// Places the pooled effect at the item and, when it ends, returns it to the pool before
    /// running the callback; the result tells whether an effect started.
    /// </summary>
    private bool StartFxFromFxManager(GameObject prefab, SimpleFx simpleFx, Action callback)
    {

        GameObject fx = CavemenSingleton.FXManagerInstance.GetInstanceByPrefab(prefab);
        if (fx != null && fx.GetComponent<SimpleFx>()!=null)
        {
            fx.transform.position = transform.position;
            simpleFx = fx.GetComponent<SimpleFx>();
            
           
            
            simpleFx.StartFx((GameObject OnFxEnded) =>
              {
                  OnFxEnded.GetComponent<AutoDisposablePooledObject>().AutoDispose();
                  if (callback != null)
                  {
                      callback();
                  }
               });
            return true;
        }

        return false;
    }
    

    public Vector3 GetPosition()
    {
        return _endPosition;
    }

    public void Init(T item, Pool.DisposeCallback disposeCallback)
    {
        _itemToLoot = item;
        _endCallback = disposeCallback;
        _animAndCallbackToDo = new Dictionary<Animation, Action>();
    }

    /// <summary>
    /// An initial upward speed of half gravity times duration brings the altitude back to zero at
    /// the end: with gravity 9.81 and 2 seconds the speed is 9.81, peaking near 4.9 after 1 second.
    /// A new Animation component is added for the borrowed clips, and End destroys it.
    /// </summary>
    public override void StartDropping(Vector3 startPosition, Vector3 endPosition, float duration, float gravity)
    {
        _startPosition = startPosition;
        _endPosition = endPosition;
        _droppingDuration = duration;
        _gravity = gravity;
        _verticalVelocity = 0.5f * _gravity * duration;
        _currentState = ItemState.Dropping;
        _timer = 0;
        gameObject.AddComponent("Animation");
       
        PlayAnimFromFxManager(_droppingRotationAnimPrefab, ref _droppingRotationAnim,WrapMode.Once,RemoveAnimDrop);
      
    }

    private void RemoveAnimDrop()
    {
        RemoveAnim(ref _droppingRotationAnim);
    }



    /// <summary>
    /// Also drops any queued callback and nulls the caller's field through ref.
    /// </summary>
    void RemoveAnim(ref Animation anim)
    {
        if (anim != null)
        {
            anim.RemoveClip(anim.clip.name);
            if (_animAndCallbackToDo.ContainsKey(anim))
            {
                _animAndCallbackToDo.Remove(anim);
            }
            anim = null;
        }
    }

    private float ComputeAltitude(float t)
    {
        return _verticalVelocity * t - 0.5f * _gravity * t * t;
    }

    /// <summary>
    /// Horizontal motion is a linear blend from start to end with the arc added to y; past the
    /// duration the item snaps to the landing point and becomes clickable.
    /// </summary>
    private void UpdateDropping()
    {
        _timer += Time.deltaTime;
        bool dropingDone = _timer > _droppingDuration;

        if (dropingDone)
        {
            transform.position = _endPosition;
            ToClickable();
        }
        else
        {
            Vector3 newPosition = Vector3.Lerp(_startPosition, _endPosition, _timer / _droppingDuration);
            
            float altitude = ComputeAltitude(_timer);
            newPosition.y += altitude;

            transform.position = newPosition;
        }
    }

    public float OnFloorDuration
    {
        get
        {
            return _onFloorDuration;
        }

     
    }

    protected virtual void ToClickable()
    {
        _currentState = ItemState.Clickable;
        PlayAnimFromFxManager(_idleAnimationPrefab, ref _animIdle,WrapMode.Loop, null);
        // Resetting here starts the floor countdown from landing.
        _timer = 0f;
    }

    public static bool LootCanDisappear
    {
        get { return _lootCanDisappear; }
        set { _lootCanDisappear = value; }
    }


    /// <summary>
    /// While the static flag is off the countdown pauses without resetting.
    /// </summary>
    private void UpdateClickable()
    {
        if (!_lootCanDisappear)
        {
            return;
        }

        _timer += Time.deltaTime;
        
        if ( _timer> _onFloorDuration) 
        {
            ToDisappear();
        }
	}
	
    public override void OnItemClicked()
    {
        // Clicks outside Clickable are ignored, so an item cannot be looted mid-drop or twice.
        if (_currentState != ItemState.Clickable)
        {
            return;
        }

        if (_animIdle != null)
        {
            _animIdle.Stop();
            RemoveAnim(ref _animIdle);
        }

        OnSpecificItemClicked();
        ToBeeingLooted();
    }

    protected abstract void OnSpecificItemClicked();



    public virtual void ToDisappear()
    {
        _currentState = ItemState.Disappear;
        if (_animIdle != null)
        {
            RemoveAnim(ref _animIdle);
        }

        PlayAnimFromFxManager(_disappearFxPrefab, ref _disappearAnim, WrapMode.Once, LastFxHasEnded);

    }

    public void LastFxHasEnded() 
    {
        // When a code-driven effect is still running, EndLootCodeFx calls End later instead.
        if (!_waitCodeFx) //end pour tout le monde, item détruit
        {
            End();
        }
        _lastFxEnded = true;
        
    }

    /// <summary>
    /// _lastFxEnded is set first and cleared only if the loot effect starts; with neither that
    /// effect nor a code effect, End runs at once, and its RemoveAnim drops the disappear
    /// animation's queued callback so it does not fire again.
    /// </summary>
    private void ToBeeingLooted()
    {
        _currentState = ItemState.BeeingLooted;
        _lastFxEnded = true;
        PlayAnimFromFxManager(_disappearFxPrefab, ref _disappearAnim, WrapMode.Once, LastFxHasEnded);
        
        if (StartFxFromFxManager(_lootFxPrefab, _lootFx, null))
        {
            _lastFxEnded = false;
        }
        else if (!_waitCodeFx) // Plus d'anim lancée
        {
            LastFxHasEnded();
        }
        
    }

    /// <summary>
    /// fin du code fx : si dernier fx déjà ended, on destroy sinon on attend
    /// </summary>
    public void EndLootCodeFx()
    {
        if (_lastFxEnded)
        {
            End();
        }
        _waitCodeFx = false;
    }

    public void StartCodeFx()
    {
        _waitCodeFx = true;
    }

    /// <summary>
    /// Clears animations and their callbacks, destroys the Animation component added in
    /// StartDropping and lets the subclass reset before the dispose callback receives the object.
    /// </summary>
    private void End()
    {
        if (_animIdle != null)
        {
            RemoveAnim(ref _animIdle);
        }
        if (_disappearAnim != null)
        {
            RemoveAnim(ref _disappearAnim);
        }
        Destroy(GetComponent<Animation>());
        SpecificReset();

        if (_endCallback!=null)
        {
            _endCallback(gameObject);
        }
        _currentState = ItemState.Idle;
    }

    protected virtual void SpecificReset()
    { }

    /// <summary>
    /// Puts the base material back on the glow renderer and destroys the coloured copy it replaces.
    /// </summary>
    protected void RestoreGlowMaterial(Renderer glowRenderer, Material baseMaterial)
    {
        // Reading sharedMaterial does not create a new material instance, unlike reading material.
        Material glowMaterial = glowRenderer.sharedMaterial;
        glowRenderer.material = baseMaterial;
        if (glowMaterial != null && glowMaterial != baseMaterial)
        {
            Destroy(glowMaterial);
        }
    }

    private void Update()
    {
        if (!CavemenSingleton.InGameFlow.InGame)
            return;

        switch (_currentState)
        {
            case ItemState.Dropping:
                UpdateDropping();
                break;
            case ItemState.Clickable:
                UpdateClickable();
                break;
            default:
                break;
        }
        if (_animAndCallbackToDo.Count != 0)
        {
            // Finished animations are gathered first because their callbacks can call RemoveAnim,
            // and changing _animAndCallbackToDo while enumerating it would throw; the later Remove
            // is harmless if the entry is already gone.
            Dictionary<Animation, Action> _animAndCallbackToRemove = new Dictionary<Animation, Action>();

            foreach (Animation item in _animAndCallbackToDo.Keys)
            {
                if (item != null && !item.IsPlaying(item.clip.name))
                {
                    _animAndCallbackToRemove.Add(item, _animAndCallbackToDo[item]);
                }
            }

            foreach (Animation anim in _animAndCallbackToRemove.Keys)
            {
                _animAndCallbackToRemove[anim]();
                _animAndCallbackToDo.Remove(anim);
            }
        }

        DoSpecificUpdate();
    }

    protected virtual void DoSpecificUpdate()
    { }
}
