/*
 * A mission that succeeds when the stone coins carried by collection events add up to NbCoins,
 * optionally within a time window. When UseDuration is set, Init builds a fresh timer. The first
 * coin event starts it, and Update ticks it while the game is in play and the mission is active.
 * If it runs out, the count drops back to zero and the window waits for the next coin. Listeners
 * on EventOnNewCollectCoin get the running total after each event.
 */
using System;
using UnityEngine;

public class CollectCoinsMission : Mission, IUpdatable
{
    private GameplayTimer _timer;
    private bool _timerStarted;

    private int _collectCount;

    public Action<CollectCoinsMission, int> EventOnNewCollectCoin;

    public CollectCoinsMission() : base()
    {
        _collectCount = 0;
    }

    public CollectCoinsMissionProperties CollectCoinsProperties { get { return Properties as CollectCoinsMissionProperties; } set { Properties = value; } }

    public int CollectCount { get { return _collectCount; } }

    public override void Init()
    {
        base.Init();
        _collectCount = 0;
        _timerStarted = false;

        // Without UseDuration no timer is created here, so Update and Check test UseDuration
        // before touching _timer.
        if (CollectCoinsProperties.UseDuration)
        {
            _timer = new GameplayTimer();
            _timer.TimerDuration = CollectCoinsProperties.Duration;
            _timer.timerEndedEvent += OnTimerEnd;
        }
    }

    public void Update()
    {
        if (!CavemenSingleton.InGameFlow.InGame) return;

        if (Activated && CollectCoinsProperties.UseDuration)
        {
            _timer.Update();
        }
    }

    protected override void Register()
    {
        EventManagerCaveman.Instance.RegisterCollectCoinsAnalizer(this);
    }

    protected override void Unregister()
    {
        EventManagerCaveman.Instance.UnregisterCollectCoinsAnalizer(this);
    }

    protected override bool Check(EventData ed)
    {
        var data = ed as CollectCoinEventData;

        if (!_timerStarted && CollectCoinsProperties.UseDuration)
        {
            _timerStarted = true;
            _timer.StartTimer();
        }

        // Totals accumulate across events. With NbCoins 10, events carrying 4 and 7 give 11 and
        // succeed.
        _collectCount += data.StoneCoins;

        if (EventOnNewCollectCoin != null)
        {
            EventOnNewCollectCoin(this, _collectCount);
        }

        bool hasSucceed = false;

        if (_collectCount >= CollectCoinsProperties.NbCoins)
        {
            hasSucceed = true;

            if (_timer != null)
            {
                // Unhooking the timer end keeps a later expiry from zeroing a count that has
                // already reached the goal.
                _timer.timerEndedEvent -= OnTimerEnd;
            }
        }

        return hasSucceed;
    }

    private void OnTimerEnd()
    {
        _collectCount = 0;
        _timerStarted = false;
        _timer.Stop();
    }


    public class CollectCoinsMissionProperties : MissionProperties
    {
        public float Duration;
        public bool UseDuration;

        public int NbCoins;
    }


}
