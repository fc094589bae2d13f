/*
 * Sequences the menu side of the game, one EMenuState per step: splash screen, menu, level
 * loading, play, and unloading back to the menu. Update must run every frame. The two transition
 * states wait two Update calls before asking the level manager to load or unload, and the two
 * waiting states hold until the frame rate recovers. Entering a level ends with
 * InGameFlow.StartInGame. Leaving goes through InGameFlow.GoBackToMenu, whose completion brings
 * this flow through TRANSITION_MENU and WAITING_UNLOADING back to IN_MENU.
 */
using UnityEngine;


public class CavemenMenuFlow {

	public enum EMenuState
    {
        START_SPLASH_SCREEN,
        SPLASH_SCREEN,
        NO_SPLASH_SCREEN,
        IN_MENU,
        TRANSITION_MENU,
        LOADING_IN_GAME,
        IN_GAME,
        WAITING_LOADING,
        WAITING_UNLOADING,
	}

    private EMenuState _currentState;
    private float _FPS;
    private float _timeWaitingFPS;
    /// <summary>
    /// Seconds after which WaitForFPS stops waiting for the frame rate and goes on anyway.
    /// </summary>
    private float _timeMaxWaitingFPS = 3;
    private int _nbFrames;
    /// <summary>
    /// Stored by GoBackToMenu and run once unloading finishes, when the state is already IN_MENU.
    /// </summary>
    private System.Action BackToMenuCallback;

    /// <summary>
    /// Handlers get the old and the new state, in that order, before the new one is stored.
    /// </summary>
    public event System.Action<EMenuState, EMenuState> switchingStateEvent;
    public event System.Action StartExitInGameSceneEvent;

    private EMenuState CurrentState
    {
        get
        {
            return _currentState;
        }
        set
        {
            if (value != _currentState)
            {
                if (switchingStateEvent != null)
                {
                    switchingStateEvent(_currentState, value);
                }
                Debug.Log("[MenuFlow] from " + _currentState + " to " + value);
                _currentState = value;
            }
        }
    }

    public bool InGame
    {
        get { return CurrentState == EMenuState.IN_GAME; }
    }

    public bool InMenu
    {
        get { return CurrentState == EMenuState.IN_MENU; }
    }

    public bool InMenuTransition
    {
        get { return CurrentState == EMenuState.TRANSITION_MENU; }
    }

	public CavemenMenuFlow()
    {
        // Starting in NO_SPLASH_SCREEN makes the first Update call SplashScreenEnded, which goes
        // straight to the menu.
        _currentState = EMenuState.NO_SPLASH_SCREEN;
	}

    public float FPS
    {
        set { _FPS = value; }
    }

	public void Update()
    {
        switch (CurrentState)
        {
            case EMenuState.NO_SPLASH_SCREEN :
                SplashScreenEnded();
                break;
            case EMenuState.START_SPLASH_SCREEN : 
                UpdateStartSplash();
                break;
            case EMenuState.SPLASH_SCREEN : 
                break;
            case EMenuState.IN_MENU : 
                break;
            case EMenuState.TRANSITION_MENU : 
                _nbFrames++;
                // _nbFrames is reset to 0 on entry, so the unload request fires on the second
                // Update in this state and only once, because the count then moves past 2.
                if (_nbFrames == 2)
                {
                    UnloadLevel();
                }
                break;
            case EMenuState.LOADING_IN_GAME :
                _nbFrames++;
                if (_nbFrames == 2)
                {
                    SelectedLevel();
                }
                break;
            case EMenuState.IN_GAME : 
                break;
            case EMenuState.WAITING_UNLOADING : 
                WaitForFPS(InGameUnloaded);
                break;
            case EMenuState.WAITING_LOADING :
                WaitForFPS(LevelEndLoaded);
                break;
            default :
                break;
        }
	}

    /// <summary>
    /// Goes on once the accumulated time exceeds _timeMaxWaitingFPS or the current frame rate
    /// reaches 80% of _FPS. With _FPS 30 and a 0.04 s frame, 1/0.04 = 25 is at least 24, so the
    /// callback runs. While _FPS is still 0 the second test always holds. The callbacks change the
    /// state, which ends the waiting.
    /// </summary>
    private void WaitForFPS(System.Action callback)
    {
        _timeWaitingFPS += Time.deltaTime;
        if (_timeWaitingFPS > _timeMaxWaitingFPS ||
            1 / Time.deltaTime >= 0.8 * _FPS)
        {
            callback();
            _timeWaitingFPS = 0;
        }
    }

    private void UpdateStartSplash()
    {
        SplashScreenController controller = CavemenSingleton.SplashScreenController;
        // The controller may not exist yet, so the state stays START_SPLASH_SCREEN and the check
        // repeats on the next frame.
        if (null == controller)
        {
            // wait splash screen controller instanciation
            return;
        }
        controller.StartSplash(SplashScreenEnded);
        Debug.Log("[FLOW] Start Splash Screen.");
        CurrentState = EMenuState.SPLASH_SCREEN;
    }

    public void SplashScreenEnded()
    {
        CurrentState = EMenuState.IN_MENU;
        CavemenSingleton.MainMenuCavemenScreen.EnableMenu(true);
    }

    /// <summary>
    /// The callback is stored first because InGameStopped eventually leads to InGameUnloaded, which
    /// runs it.
    /// </summary>
    public void GoBackToMenu(System.Action backToMenuCB)
    {
        BackToMenuCallback = backToMenuCB;
        CavemenSingleton.InGameFlow.GoBackToMenu(InGameStopped);
    }

    public void InGameStopped()
    {
        CurrentState = EMenuState.TRANSITION_MENU;
        _nbFrames = 0;
    }

    public void WaitUnloaded()
    {
        CurrentState = EMenuState.WAITING_UNLOADING;
    }

    public void InGameUnloaded()
    {
        CurrentState = EMenuState.IN_MENU;

        if (BackToMenuCallback != null)
        {
            BackToMenuCallback();
        }
    }

    /// <summary>
    /// Ignored unless the menu is idle, so a repeated request during loading does nothing.
    /// </summary>
    public void StartSelectedLevel()
    {
        if (CurrentState != EMenuState.IN_MENU)
            return;

        CurrentState = EMenuState.LOADING_IN_GAME;
        _nbFrames = 0;
    }

    private void SelectedLevel()
    {
        
        CavemenSingleton.LevelManager.LoadSelectedLevel(WaitLevelEndLoaded);
    }

    public void WaitLevelEndLoaded()
    {
        CurrentState = EMenuState.WAITING_LOADING;
    }

    /// <summary>
    /// The state becomes IN_GAME before the in-game flow starts, so InGame already reads true for
    /// anything reacting to that start.
    /// </summary>
    public void LevelEndLoaded()
    {
        CurrentState = EMenuState.IN_GAME;
        CavemenSingleton.InGameFlow.StartInGame();
    }


    private void UnloadLevel()
    {
        CavemenSingleton.LevelManager.UnloadCurrentLevel(WaitUnloaded);
    }
}
