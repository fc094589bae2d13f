/*
 * Runs a timed wave once its popup closes: closing starts the wave manager, wave updates and
 * consumption, and Update adds unpaused frame time to the timer. After _tutorialDuration is
 * passed, wave updates stop. The tutorial ends immediately if there are no active enemies, or
 * otherwise when the wave manager raises notAnyoneLeft. The end marks the popup as displayed and
 * reports completion.
 */
using UnityEngine;

public class TutorialSecondFight : AbstractTuto
{
  [SerializeField] float                          _tutorialDuration;
  private AbstractTuto.TutoEnded                  _endCallback;
  private TutorialSecondFight.SecondFightState    _currentState;
  private float                                   _timer            = -1;

  private enum SecondFightState
  {
    Disable = 0,
    InTimer = 1,
    WaitCharacters = 2,
  }

  public override void Init() { }

  public override void StartTuto(TutoEnded callback)
  {
    _endCallback = callback;
    CavemenSingleton.TutorielPopupManager.ShowPopupTuto("16-SecondFight", PopupClosed);
  }

  public override void PopupClosed()
  {
    CavemenSingleton.WaveManagerInstance.WaveManagerRunning = true;
    CavemenSingleton.WaveManagerInstance.WaveManagerUpdateWave = true;
    PowerController.Consummable = true;
    _timer = 0f;
    _currentState = SecondFightState.InTimer;
  }

  void Update()
  {
    // Disable is the enum's default value, so Update does nothing until PopupClosed sets InTimer.
    if (CavemenSingleton.InGameFlow.Paused || _currentState == SecondFightState.Disable)
      return;

    if (_currentState == SecondFightState.InTimer)
    {
      _timer += Time.deltaTime;
      if (_timer > _tutorialDuration)
        StopWave();
    }
  }

  void NotAnyoneLeft(Wave sender)
  {    
    EndTuto();
  }

  void StopWave()
  {
    CavemenSingleton.WaveManagerInstance.WaveManagerUpdateWave = false;
    if (CavemenSingleton.WaveManagerInstance.ActiveEnnemies.Count == 0)
      EndTuto();
    else
    {
      _currentState = SecondFightState.WaitCharacters;
      CavemenSingleton.WaveManagerInstance.notAnyoneLeft += NotAnyoneLeft;
    }
  }

  void EndTuto()
  {
    _currentState = SecondFightState.Disable;
    // Removing a handler that was never added, as on the no-enemies path, leaves the event
    // unchanged.
    CavemenSingleton.WaveManagerInstance.notAnyoneLeft -= NotAnyoneLeft;
    CavemenSingleton.TutorielPopupManager.PopupHasBeenDisplayed();
    if (_endCallback != null)
    {
      _endCallback(this);
    }
  }
}
