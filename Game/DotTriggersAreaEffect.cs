/*
 * Applies the gameplay effect repeatedly to whatever stands in a trigger area for a set burning
 * time. StartAreaEffect fires the begin feedback, resets the burning timer and the FX timer, and
 * starts a looping timer. Each loop tick arms the detection area, and the area's callback applies
 * the effect to every Hittable inside and then disarms it. When the burning timer ends, the loop
 * stops and the end event fires; the FX timer fires the end feedback 3.5 seconds before that. All
 * three timers advance only in Update while the scene is not paused, so pausing freezes the
 * effect.
 */
using System.Collections.Generic;
using UnityEngine;

public class DotTriggersAreaEffect : PowerAreaEffect
{
    public TriggersAreaDetection areaDetection;

    private float _burningTime;
    private float _dotEffectInterval;

    private GameplayLoopTimer gameplayLoopTimer = new GameplayLoopTimer();
    private GameplayTimer gameplayTimer = new GameplayTimer();

    [HideInInspector]
    public GameplayTimer timerForFx = new GameplayTimer();

    private bool _registeredOnExitScene;

    public event FeedbackEventHandler beginFeedback;
    public event FeedbackEventHandler endFeedback;

    public delegate void FeedbackEventHandler(Vector3 vPos);

    /// <summary>
    /// If the object is destroyed before the scene exits, this removes its handlers from the static
    /// scene events so that they do not outlive it.
    /// </summary>
    private void OnDestroy()
    {
        if (_registeredOnExitScene)
        {
            OnStartExitScene();
        }
    }

    public float BurningTime
    {
        get
        {
            return _burningTime;
        }
        set
        {
            _burningTime = value;
        }
    }

    public float DotEffectInterval
    {
        get
        {
            return _dotEffectInterval;
        }
        set
        {
            _dotEffectInterval = value;
        }
    }

    void BeginFeedback(Vector3 vPos)
    {
        if (beginFeedback != null)
        {
            beginFeedback(vPos);
        }
    }

    void EndFeedback()
    {
        if (endFeedback != null)
        {
            endFeedback(transform.position);
        }
    }

    private void Start()
    {
        InGameScene.PauseEvent += OnPause;
        InGameScene.ResumeEvent += OnResume;
        InGameScene.StartExitInGameSceneEvent += OnStartExitScene;
        _registeredOnExitScene = true;
        gameplayTimer.timerEndedEvent += End;
        gameplayLoopTimer.timerEndedEvent += Tick;
        timerForFx.timerEndedEvent += EndFeedback;
        // Durations are copied into the timers here, so BurningTime and DotEffectInterval must be
        // set before Start runs. Later changes do not reach the timers.
        gameplayLoopTimer.TimerDuration = _dotEffectInterval;

        gameplayTimer.TimerDuration = _burningTime;
        // Example: a burning time of 10 gives the FX timer 6.5, so the end feedback plays 3.5
        // seconds before the effect ends.
        timerForFx.TimerDuration = _burningTime - 3.5f;
    }

    public override void StartAreaEffect()
    {
        if (areaDetection != null && gameplayEffect != null)
        {
            BeginFeedback(transform.position);
            gameplayTimer.ResetTimer();
            timerForFx.ResetTimer();
            gameplayLoopTimer.StartTimer();
        }
    }

    /// <summary>
    /// Stopping the loop prevents further ticks from re-arming the area after the effect has ended.
    /// </summary>
    private void End()
    {
        gameplayLoopTimer.Stop();
        EndEvent(gameObject); 
    }

    /// <summary>
    /// Each interval re-arms detection. The Detect callback arrives only after the area's
    /// configured number of physics steps.
    /// </summary>
    private void Tick()
    {
        areaDetection.StartTrigger(Detect);
    }

    /// <summary>
    /// Unlike the one-shot area effect, this does not raise the end event; only the burning timer
    /// ends the effect.
    /// </summary>
    protected virtual void Detect(TriggersAreaDetection sender)
    {
        List<Hittable> hittables = areaDetection.Detect();
        foreach (Hittable mo in hittables)
        {
            gameplayEffect.DoEffect(mo, 1.0f);
        }

        areaDetection.StopTrigger();
    }

    private void Update()
    {
        if (InGameScene.Paused)
            return;

        gameplayTimer.Update();
        gameplayLoopTimer.Update();
        timerForFx.Update();
    }

    /// <summary>
    /// Also reached from OnDestroy. The flag keeps the handlers from being removed twice.
    /// </summary>
    private void OnStartExitScene()
    {
        InGameScene.PauseEvent -= OnPause;
        InGameScene.ResumeEvent -= OnResume;
        InGameScene.StartExitInGameSceneEvent -= OnStartExitScene;
        _registeredOnExitScene = false;
    }

    public void OnPause()
    {

    }

    public void OnResume()
    {

    }
}
