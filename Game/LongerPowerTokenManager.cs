/*
 * Names its shop entry for the shared float token logic and also runs a pause-aware block window.
 * BlockPowerTimer opens or restarts the window, and Update counts in-game time through it.
 * Listeners get one event when a block begins and one when it lapses.
 */
using UnityEngine;

public class LongerPowerTokenManager : TokenManagerFloat
{
    protected string _tokenLevelShopEntry = "LongerPowersTokenLevel";

    protected override string TokenLevelShopEntry
    {
        get { return _tokenLevelShopEntry; }
    }

    /// <summary>
    /// -1 means no active block; any other value is the time elapsed in the current block.
    /// </summary>
    private float _timer = -1f;
    private float _duration = 10.0f;

    public event System.Action OnPowerTimerBlocked;
    public event System.Action OnPowerTimerBlockEnd;

    void Awake()
    {
        // Setup the singleton reference
        CavemenSingleton.LongerPowerTokenManager = this;
    }

    void OnDestroy()
    {
        // Clear the singleton reference
        CavemenSingleton.LongerPowerTokenManager = null;
    }

    void FirePowerTimerBlocked()
    {
        if (OnPowerTimerBlocked != null)
        {
            OnPowerTimerBlocked();
        }
    }

    void FirePowerTimerEndBlock()
    {
        if (OnPowerTimerBlockEnd != null)
        {
            OnPowerTimerBlockEnd();
        }
    }

    public bool PowerTimerBlocked
    {
        get { return _timer != -1f; }
    }

    public void BlockPowerTimer(float duration)
    {
        // A call while a block is already running restarts the count with the new duration but
        // raises no second begin event.
        if (!PowerTimerBlocked)
        {
            FirePowerTimerBlocked();
        }

        _duration = duration;
        _timer = 0; // starts the timer
    }

    void Update()
    {
        // Outside the game flow, a block neither counts down nor ends.
        if (!CavemenSingleton.InGameFlow.InGame)
            return;

        if (PowerTimerBlocked)
        {
            _timer += Time.deltaTime;

            // The block ends on the first frame the elapsed time passes the duration: with 10 s it
            // lapses just after 10 s of in-game time.
            if (_timer > _duration)
            {
                _timer = -1f;

                FirePowerTimerEndBlock();
            }
        }
    }
}
