/*
 * Runs one timed burning effect at a position. A total timer bounds its life, while a looping
 * timer calls the supplied tick callback at each interval. The owner polls Update every frame
 * until it returns true.
 */
using UnityEngine;

public class FireEffect
{
    public delegate void FireEffectHandler(FireEffect sender);

    GameplayTimer _totalTimer = new GameplayTimer();
    GameplayLoopTimer _dotTimer = new GameplayLoopTimer();

    public SimpleFx fireFx;
    public Vector3 position;

    FireEffectHandler _tick;

    bool _finished = false;
    
    public FireEffect(SimpleFx fx, Pool fxPool, Vector3 position, float fireEffectDuration, float tickInterval, FireEffectHandler tick)
    {
        fireFx = fx;
        _tick = tick;
        this.position = position;

        _totalTimer.TimerDuration = fireEffectDuration;
        _dotTimer.TimerDuration = tickInterval;

        _totalTimer.timerEndedEvent += TotalTimerHasEnded;
        _dotTimer.timerEndedEvent += DotTimerHasLooped;

        if (fireFx)
        {
            fireFx.StartFx(delegate (GameObject fx1)
            {
                // The callback handed to StartFx gives the fx object back to fxPool.
                fxPool.DisposeInstance(fx1);
            });
            fireFx.transform.position = position;
        }

        _totalTimer.StartTimer();
        _dotTimer.StartTimer();
    }

    /// <summary>
    /// Updates this instance.
    /// </summary>
    /// <returns><c>true</c>, if fire is finished, <c>false</c> otherwise.</returns>
    public bool Update()
    {
        // The loop timer is advanced before the total timer, so a tick due on the final frame
        // still runs before the end handler unhooks it.
        _dotTimer.Update();
        _totalTimer.Update();

        return _finished;
    }

    void TotalTimerHasEnded()
    {
        // Once both handlers are removed, no further tick can reach the callback, and Update
        // reports the fire as finished from then on.
        _totalTimer.timerEndedEvent -= TotalTimerHasEnded;
        _dotTimer.timerEndedEvent -= DotTimerHasLooped;

        if (fireFx)
        {
            fireFx.StopFx();
        }

        _finished = true;
    }

    void DotTimerHasLooped()
    {
        _tick(this);
    }
}
