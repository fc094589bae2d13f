/*
 * Lets an effect be stopped with its own completion handler: StopFx(handler) stores it before
 * calling the subclass's StopFx. When the subclass raises the end, this stop handler runs first,
 * then the base start handler and fXEndEvent, so both handlers fire for the same end.
 * OnSceneWillExit clears both handlers.
 */
using System;
using UnityEngine;

public abstract class AbstractStoppableFx : AbstractFx
{
    private System.Action<GameObject> _endFxConvenienceAtStopDelegate = null;

    public abstract void StopFx();

    public void StopFx(System.Action <GameObject>handler)
    {
        this._endFxConvenienceAtStopDelegate = handler;
        this.StopFx();
    }
    
    protected override void OnSceneWillExit()
    {
        this._endFxConvenienceAtStopDelegate = null;
        base.OnSceneWillExit();
    }

    protected override void OnEndFxEvent()
    {
        this.RaiseConvenienceAtStopDelegate();
        base.OnEndFxEvent();
    }

    private void RaiseConvenienceAtStopDelegate()
    {
        if (this._endFxConvenienceAtStopDelegate != null)
        {
            Action < GameObject >   oAction                             = this._endFxConvenienceAtStopDelegate;
            this._endFxConvenienceAtStopDelegate = null;
            oAction(gameObject);
        }
    }
}
