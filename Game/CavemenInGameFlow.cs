/*
 * Drives the in-game session as a single state machine over E_INGAME_STATE, starting in DISABLED
 * and reporting each real change through InGameFlowHasChangeState. A session runs Start to
 * STARTING, then StartingEnd to INGAME once the level manager has made the props appear. Tutorial,
 * pause, continue and game-over states branch off INGAME, and GoBackToMenu tries End before
 * StopInGame returns to DISABLED and runs the callback it stored. Most transitions check the
 * current state and do nothing when called from the wrong one. Update must be called each frame
 * for Timer and TimerWithPause to advance.
 */
using UnityEngine;
using System;

public class CavemenInGameFlow
{
   public enum E_INGAME_STATE
    {
        STARTING,
        PAUSE,
        TUTO,
        INGAME,
        CONTINUE,
        GAMEOVER,
        ENDING,
        DISABLED,
    };
    /// <summary>
    /// Handlers receive the new state while State still returns the old one, because the event is
    /// raised before _state is assigned.
    /// </summary>
    public delegate void InGameChangeStateCB(E_INGAME_STATE newState);
    public event InGameChangeStateCB InGameFlowHasChangeState;

    #region state

    /// <summary>
    /// Set by GoBackToMenu and run by StopInGame once the props have disappeared.
    /// </summary>
    System.Action InGameStopped;

    private float _inGameTimer;
    private float _inGameTimerWithPause;

    public E_INGAME_STATE State
    {
        get { return _state; }
        private set
        {
            if (_state != value)
            {
                if (InGameFlowHasChangeState != null)
                {
                    InGameFlowHasChangeState(value);
                }
                Debug.Log("[InGameFlow] Has change state from " + _state + " to " + value);
                _state = value;
            }
        }
    }

    private E_INGAME_STATE _state = E_INGAME_STATE.DISABLED;
    /// <summary>
    /// Remembers which state Pause interrupted so Resume can restore it; for example, a paused
    /// tutorial returns to TUTO instead of INGAME.
    /// </summary>
    private E_INGAME_STATE _lastStateBeforePause = E_INGAME_STATE.DISABLED;

    public bool Paused
    {
        get { return State == E_INGAME_STATE.PAUSE; }
        set
        {
            if (value)
            {
                Pause();
            }
            else
            {
                Resume();
            }
        }
    }

    public event System.Action PauseEvent;

    /// <summary>
    /// Does nothing when already paused, so a second Pause cannot overwrite the saved state with
    /// PAUSE itself. Any state, including DISABLED, can be paused.
    /// </summary>
    public void Pause()
    {
        if (Paused)
            return;

        _lastStateBeforePause = State;
        State = E_INGAME_STATE.PAUSE;

        if (PauseEvent != null)
        {
            PauseEvent();
        }
    }

    public event System.Action ResumeEvent;

    public void Resume()
    {
        if (!Paused)
            return;

        State = _lastStateBeforePause;

        if (ResumeEvent != null)
        {
            ResumeEvent();
        }
    }

    public bool Starting
    {
        get { return State == E_INGAME_STATE.STARTING; }
    }

    public void StartingEnd()
    {
        if (State != E_INGAME_STATE.STARTING)
        {
            return;
        }
        State = E_INGAME_STATE.INGAME;

        if (OnStartingEnd != null)
        {
            OnStartingEnd();
        }
    }

    public event System.Action OnStartingEnd;

    /// <summary>
    /// Only leaves DISABLED; calling it while a session is running is ignored.
    /// </summary>
    public void Start()
    {
        if (State != E_INGAME_STATE.DISABLED)
        {
            return;
        }
        State = E_INGAME_STATE.STARTING;

    }

    public bool InGameOver
    {
        get { return State == E_INGAME_STATE.GAMEOVER; }
    }

    /// <summary>
    /// Unlike most transitions it has no check, so it moves to GAMEOVER from any state, including
    /// DISABLED or PAUSE.
    /// </summary>
    public void GameOver()
    {
        State = E_INGAME_STATE.GAMEOVER;
        Debug.Log("GameOver");

        if (OnGameOver != null)
            OnGameOver();
    }

    public event System.Action OnGameOver;
    
    public bool InContinueMode
    {
        get { return State == E_INGAME_STATE.CONTINUE; }
    }

    /// <summary>
    /// Has no check and raises no dedicated event; only InGameFlowHasChangeState reports it.
    /// </summary>
    public void ContinueMode()
    {
        State = E_INGAME_STATE.CONTINUE;
    }

    /// <summary>
    /// Returns to INGAME from any state, not only from GAMEOVER or CONTINUE.
    /// </summary>
    public void ContinueAfterGameOver()
    {
        State = E_INGAME_STATE.INGAME; 

        if (OnContinue != null)
            OnContinue();
    }

    public event System.Action OnContinue;
    
    public bool InTuto
    {
        get { return State == E_INGAME_STATE.TUTO; }
    }

    /// <summary>
    /// Tutorials may only start from INGAME, so a tutorial requested while paused or after game
    /// over is dropped.
    /// </summary>
    public void StartTuto()
    {
        if (State != E_INGAME_STATE.INGAME)
            return;
        State = E_INGAME_STATE.TUTO;

        if (GoInTuto != null)
            GoInTuto();
    }

    public event System.Action GoInTuto;

    public void StopTuto()
    {
        if (State != E_INGAME_STATE.TUTO)
            return;
        State = E_INGAME_STATE.INGAME;

        if (EndTuto != null)
            EndTuto();
    }

    public event System.Action EndTuto;

    public bool InGame
    {
        get { return State == E_INGAME_STATE.INGAME; }
    }

    public bool Disable
    {
        get { return State == E_INGAME_STATE.DISABLED; }
    }

    public bool Ending
    {
        get { return State == E_INGAME_STATE.ENDING; }
    }

    /// <summary>
    /// Ending is allowed only from GAMEOVER or PAUSE; from INGAME or TUTO the call is ignored, and
    /// GoBackToMenu still goes on with the props teardown.
    /// </summary>
    public void End()
    {
        if (State != E_INGAME_STATE.GAMEOVER &&
            State != E_INGAME_STATE.PAUSE)
        {
            return;
        }
        State = E_INGAME_STATE.ENDING;

        if (OnEndingStart != null)
        {
            OnEndingStart();
        }
    }

    public event System.Action OnEndingStart;


    /// <summary>
    /// Skips every transition check and fires no specific event, but still raises
    /// InGameFlowHasChangeState when the value differs.
    /// </summary>
    public void SetInGameFlowState(E_INGAME_STATE state)
    {
        State = state;
    }

    #endregion

    #region management

    /// <summary>
    /// STARTING lasts until the level manager calls back; the callback runs StartingEnd, which
    /// enters INGAME and raises OnStartingEnd.
    /// </summary>
    public void StartInGame()
    {
        Start();
        CavemenSingleton.LevelManager.MakePropsAppear(StartingEnd);
    }
    /// <summary>
    /// The callback is stored before the props teardown so StopInGame finds it when the level
    /// manager calls back.
    /// </summary>
    public void GoBackToMenu(System.Action inGameStopped)
    {
        CavemenSingleton.ConditionalTutoManager.StopAllTuto();
        End(); 
        InGameStopped = inGameStopped;
        CavemenSingleton.LevelManager.MakePropsDisappear(StopInGame);
    }
    public void StopInGame()
    {
        Debug.Log(State);
        // Assigning DISABLED directly skips the checks, so the session ends from whatever state
        // End left it in.
        State = E_INGAME_STATE.DISABLED;
        Reset();
        if (InGameStopped != null)
        {
            InGameStopped();
        }
    }
    /// <summary>
    /// Goes through the menu flow so the level is unloaded before RestartLoad runs; by then the
    /// menu flow is back in IN_MENU, which StartSelectedLevel requires.
    /// </summary>
    public void RestartInGame()
    {
        CavemenSingleton.MenuFlow.GoBackToMenu(RestartLoad);
    }

    public void RestartLoad()
    {
        CavemenSingleton.MenuFlow.StartSelectedLevel();
    }

    /// <summary>
    /// Also drops every PauseEvent and ResumeEvent subscriber, so those listeners must subscribe
    /// again for each session; the other events keep theirs.
    /// </summary>
    public void Reset()
    {
        _inGameTimer = 0f;
        _inGameTimerWithPause = 0f;
        PauseEvent = null;
        ResumeEvent = null;
    }
    #endregion

    /// <summary>
    /// Timers stay frozen while DISABLED or STARTING, so the time the props take to appear is not
    /// counted as play time.
    /// </summary>
    public void Update()
    {
        if (!Disable && !Starting)
        {
            UpdateTimers();
        }
    }

    public float Timer
    {
        get
        {
            return _inGameTimer;
        }
    }

    public float TimerWithPause
    {
        get
        {
            return _inGameTimerWithPause;
        }
    }

    /// <summary>
    /// Timer counts only INGAME frames, while TimerWithPause counts every running state; for
    /// example, 10 s of play plus 3 s paused gives Timer 10 and TimerWithPause 13.
    /// </summary>
    private void UpdateTimers()
    {
        if (InGame)
        {
            _inGameTimer += Time.deltaTime;
        }
        _inGameTimerWithPause += Time.deltaTime;
    }
}
