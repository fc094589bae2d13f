/*
 * A mission that succeeds after the hut goes a full Duration without a damaging hit. The first hut
 * event starts the timer, and a damaging event restarts it. Update ticks it whenever the game is
 * in play. OnTimerEnd sets the flag that Check returns, so success is reported only on the hut
 * event that follows the timer's end.
 */
using UnityEngine;

public class HutMission : Mission, IUpdatable
{
    public HutMission()
        : base ()
    {
        _timer = new GameplayTimer();
        _noDamage = false;
    }

    public HutMissionProperties HutProperties { get { return Properties as HutMissionProperties; } set { Properties = value; } }
    private GameplayTimer _timer;
    public GameplayTimer Timer { get { return _timer; } }

    private bool _timerStarted;
    private bool _noDamage;

    public override void Init()
    {
        base.Init();

        _timer.TimerDuration = HutProperties.Duration;
        _timer.timerEndedEvent += OnTimerEnd;
    }

    public void Update()
    {
        if (!CavemenSingleton.InGameFlow.InGame) return;

        _timer.Update();
    }

    protected override void Register()
    {
        EventManagerCaveman.Instance.RegisterHutHitAnalizer(this);
    }

    protected override void Unregister()
    {
        EventManagerCaveman.Instance.UnregisterHutHitAnalizer(this);
    }

    protected override bool Check(EventData ed)
    {
        var data = ed as HutEventData;

        // Stopping and clearing the flag lets the next block restart the window from zero. A hit
        // without damage leaves a running timer alone.
        if (_timerStarted && data.TookDamage)
        {
            _timerStarted = false;
            _timer.Stop();
        }

        if (!_timerStarted)
        {
            _timerStarted = true;
            _timer.StartTimer();
        }

        return _noDamage;
    }

    private void OnTimerEnd()
    {
        _noDamage = true;
        _timerStarted = false;
        // Reset timer just in case it has ticked.
        _timer.TimerDuration = HutProperties.Duration;
    }

    public class HutMissionProperties : MissionProperties
    {
        public float Duration;
    }
}
