using System;

/// <summary>
/// Implements individual missions reached by beating n ennemies of a defined type.
/// </summary>
public class BeatMission : Mission, IUpdatable
{
    /// <summary>
    /// The define properties passed by missions template
    /// </summary>
    public class BeatMissionProperties : MissionProperties
    {
        public int BeatNumber;

        public bool TrackEffectType;
        public PowerCard.EEffectType EffectType;

        public bool TrackCharacterType;
        public int CharacterTypeMask;

        public bool TrackPowerType;
        public PowerController.EPowerType PowerType;

        public bool UseDuration;
        /// <summary>
        /// The duration for this missiond finish, if no ennemy of the good type is killed in the delay the missios is restared
        /// </summary>
        public float Duration;

    }

    /// <summary>
    /// The Current number of beats reached.
    /// </summary>
    private int _beatCount;

    public event Action<BeatMission, int> EventOnNewBeat;

    public BeatMissionProperties BeatProperties { get { return Properties as BeatMissionProperties; } set { Properties = value; } }

    public int BeatCount { get { return _beatCount; } }

    private int _globalCdt;

    /// <summary>
    /// Timer for completion in a define duration
    /// </summary>
    private GameplayTimer _timer;
    private bool _timerStarted;

    public BeatMission()
        : base()
    {
        _beatCount = 0;
        _timer = new GameplayTimer();
    }

    private void InitCdtBit()
    {
        _beatCount = 0;
        int pos = 0;

        int trackEffectType = BeatProperties.TrackEffectType ? 1 << pos : 0;
        ++pos;
        int trackPowerType = BeatProperties.TrackPowerType ? 1 << pos : 0;
        ++pos;
        int trackCharacType = BeatProperties.TrackCharacterType ? 1 << pos : 0;

        _globalCdt = trackEffectType | trackCharacType | trackPowerType;
    }


    /// <summary>
    /// Called every Update, must test if duration is over.
    /// </summary>
    public void Update()
    {
        //If game is paused, we do not update
        if (!CavemenSingleton.InGameFlow.InGame)
            return;

        if (Activated && BeatProperties.UseDuration)
        {
            _timer.Update();
        }
    }

    public override void Init()
    {
        base.Init();

        InitCdtBit();

        if (BeatProperties.UseDuration)
        {
            _timer.TimerDuration        = BeatProperties.Duration;
            _timerStarted               = false;
            _timer.timerEndedEvent      += OnTimerEnd;

        }
    }

    protected override void Register()
    {
        EventManagerCaveman.Instance.RegisterEnemyKillAnalizer(this);
    }

    protected override void Unregister()
    {
        EventManagerCaveman.Instance.UnregisterEnemyKillAnalizer(this);
    }

    /// <summary>
    /// Specific condition to increment the BeatCount and complete the mission
    /// </summary>
    protected override bool Check(EventData ed)
    {
        PowerKillEventData PKed = ed as PowerKillEventData;

        if (!_timerStarted && BeatProperties.UseDuration)
        {
            _timerStarted = true;
            _timer.StartTimer();
        }

        //Assemble the cdt to check (sorry...)
        //Trust us... Sorry
        int pos = 0;
        int characTypePos = (int)PKed.CharacType;

        int characTypeBit = 1 << characTypePos;
        bool characTypeTest = (characTypeBit & BeatProperties.CharacterTypeMask) != 0;

        int effectTypeBit = (PKed.EffectType == BeatProperties.EffectType && BeatProperties.TrackEffectType) ? 1 << pos : 0;
        ++pos;

        int powerTypeBit = (PKed.PowerType == BeatProperties.PowerType && BeatProperties.TrackPowerType) ? 1 << pos : 0;
        ++pos;

        int characTypePartialBit = (characTypeTest && BeatProperties.TrackCharacterType) ? 1 << pos : 0;

        int resultCdt = effectTypeBit | characTypePartialBit | powerTypeBit;
        if (resultCdt == _globalCdt)
        {
            ++_beatCount;

            if (EventOnNewBeat != null) EventOnNewBeat(this, _beatCount);

        }

        bool finished = false;
        if (_beatCount >= BeatProperties.BeatNumber)
        {
            finished = true;
            _timer.timerEndedEvent      -= OnTimerEnd;
        }

        return finished;
    }


    private void OnTimerEnd()
    {
        _beatCount          = 0;

        _timerStarted       = false;
        _timer.Stop();
    }
}
