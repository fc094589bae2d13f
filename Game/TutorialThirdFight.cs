/*
 * Runs a timed fight tutorial step. A popup is shown first; closing it turns the wave manager back
 * on, makes powers consumable and starts a timer. Update drives a small state machine: once the
 * timer passes _tutorialDuration, StopWave halts wave updates and either ends at once when no
 * enemies are active or waits for the wave manager's notAnyoneLeft event. If a projectile rain is
 * still launching when the last enemy leaves, ending is deferred until Update sees Launching
 * become false.
 */
using UnityEngine;

public class TutorialThirdFight : AbstractTuto
{    
    private enum ThirdFightState
    {
        /// <summary>
        /// Default value, so Update does nothing until PopupClosed switches the state to InTimer.
        /// </summary>
        Disable,
        InTimer,
        WaitCharacters,
        WaitRain,
    }

    [SerializeField]
    private float _tutorialDuration;

    private TutoEnded _endCallback;

    private ThirdFightState _currentState;

    /// <summary>
    /// Starts at -1 and is set to 0 when the popup closes; it is only advanced and compared while
    /// in InTimer.
    /// </summary>
    private float _timer = -1;

    public override void Init()
    {
    }

    public override void StartTuto(TutoEnded callback)
    {
        _endCallback = callback;
        CavemenSingleton.TutorielPopupManager.ShowPopupTuto("18a-ThirdFight", PopupClosed);
    }

    public override void PopupClosed()
    {
        CavemenSingleton.WaveManagerInstance.WaveManagerRunning = true;
        CavemenSingleton.WaveManagerInstance.WaveManagerUpdateWave = true;
        PowerController.Consummable = true;
        _timer = 0;
        _currentState = ThirdFightState.InTimer;
    }

    private void Update()
    {
        if (CavemenSingleton.InGameFlow.Paused || _currentState == ThirdFightState.Disable)
        {
            return;
        }

        if (_currentState == ThirdFightState.InTimer)
        {            
            _timer += Time.deltaTime;
            if (_timer > _tutorialDuration)
            {
                // StopWave leaves InTimer on both of its paths, so it runs only once.
                StopWave();
            }
        }

        // Checked every unpaused frame, so the step ends on the first frame the rain is no longer
        // launching.
        if (_currentState == ThirdFightState.WaitRain && !CavemenSingleton.ProjectilesRainManager.Launching)
        {
            EndTuto();
        }
    }

    private void NotAnyoneLeft(Wave sender)
    {
        if (CavemenSingleton.ProjectilesRainManager.Launching)
        {
            _currentState = ThirdFightState.WaitRain;
        }
        else
        {
            EndTuto();
        }
    }

    private void StopWave()
    {
        CavemenSingleton.WaveManagerInstance.WaveManagerUpdateWave = false;

        if (CavemenSingleton.WaveManagerInstance.ActiveEnnemies.Count == 0)
        {
            EndTuto();
        }
        else
        {
            _currentState = ThirdFightState.WaitCharacters;
            CavemenSingleton.WaveManagerInstance.notAnyoneLeft += NotAnyoneLeft; 
        }
    }

    private void EndTuto()
    {
        _currentState = ThirdFightState.Disable;
        // Removing a handler that was never added is harmless, which covers the paths that end
        // without waiting for characters.
        CavemenSingleton.WaveManagerInstance.notAnyoneLeft -= NotAnyoneLeft;
        CavemenSingleton.TutorielPopupManager.PopupHasBeenDisplayed();

        if (_endCallback != null)
        {
            _endCallback(this);
        }
    }
}
