/*
 * Base for effects that signal their end. StartFx(handler) stores a one-shot handler before
 * running the subclass's StartFx, and OnEndFxEvent, called by the subclass, runs that handler and
 * then notifies fXEndEvent subscribers. OnSceneWillExit drops a pending handler so it never fires.
 */
using System;
using UnityEngine;

public abstract class AbstractFx : MonoBehaviour
{
    private System.Action<GameObject> _endFxConvenienceAtStartDelegate = null;

    public abstract void StartFx();
    public event System.Action <GameObject>fXEndEvent;

    public void StartFx(System.Action <GameObject>handler)
    {
        this._endFxConvenienceAtStartDelegate = handler;
        this.StartFx();
    }

    protected virtual void OnSceneWillExit()
    {
        this._endFxConvenienceAtStartDelegate = null;
    }

    protected virtual void OnEndFxEvent()
    {
        this.RaiseConvenienceAtStartDelegate();
        this.RaiseEndFxEvent();
    }

    private void RaiseConvenienceAtStartDelegate()
    {
        if (this._endFxConvenienceAtStartDelegate != null)
        {
            Action<GameObject> oAction = this._endFxConvenienceAtStartDelegate;
            // Clearing the field before the call lets the handler start the effect again with a
            // new handler without that new one being wiped.
            this._endFxConvenienceAtStartDelegate = null;
            oAction(gameObject);
        }
    }

    private void RaiseEndFxEvent()
    {
        if (this.fXEndEvent != null)
        {
            this.fXEndEvent(gameObject);
        }
    }
}
