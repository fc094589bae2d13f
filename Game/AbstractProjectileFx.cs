/*
 * Adds a hit signal alongside the end signal: StartFx(endHandler, hitHandler) stores the one-shot
 * hit handler, then starts the effect through the base overload. OnHitFxEvent, called by the
 * subclass, runs and clears the hit handler before notifying fXHitEvent subscribers, while the end
 * path is left to AbstractFx.
 */
using System;
using UnityEngine;

public abstract class AbstractProjectileFx : AbstractFx
{
    private Action<GameObject>  _hitFxConvenienceAtStartDelegate = null;

    public event Action< GameObject > fXHitEvent;

    public void StartFx( Action< GameObject > handlerAtEnd, Action< GameObject > handlerAtHit )
    {
        // The hit handler is stored before starting, so a hit raised during StartFx itself still
        // finds it.
        _hitFxConvenienceAtStartDelegate = handlerAtHit;
        StartFx( handlerAtEnd );
    }

    protected override void OnSceneWillExit()
    {
        _hitFxConvenienceAtStartDelegate = null;

        base.OnSceneWillExit();
    }

    protected void OnHitFxEvent()
    {
        RaiseConvenienceAtStartDelegate();
        RaiseHitFxEvent();
    }

    private void RaiseConvenienceAtStartDelegate()
    {
        if( _hitFxConvenienceAtStartDelegate != null )
        {
            Action < GameObject >   oAction                     = _hitFxConvenienceAtStartDelegate;
            _hitFxConvenienceAtStartDelegate                    = null;
            oAction( gameObject );
        }
    }

    private void RaiseHitFxEvent()
    {
        if( fXHitEvent != null )
        {
            fXHitEvent( gameObject );
        }
    }
}
