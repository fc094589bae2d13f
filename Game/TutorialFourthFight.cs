/*
 * Runs a timed wave after its popup closes: closing starts the wave manager, wave updates and card
 * consumption, and Update counts unpaused time. Once the timer passes _tutorialDuration, wave
 * updates stop. The tutorial then ends at once if no enemies remain, or otherwise waits for the
 * wave manager's notAnyoneLeft event. _currentState gates Update, so no time is counted before the
 * popup closes or after the end.
 */
using UnityEngine;

public class TutorialFourthFight : AbstractTuto
{ 
  [SerializeField] float                        _tutorialDuration;
  private AbstractTuto.TutoEnded                _endCallback;
  private TutorialFourthFight.FourthFightState  _currentState;
  /// <summary>
  /// Set to 0 when the popup closes; the -1 start value is never counted, because the state stays
  /// Disable until then.
  /// </summary>
  private float                                 _timer                = -1;

  private enum FourthFightState
  {
    Disable = 0,
    InTimer = 1,
    WaitCharacters = 2,
  }

  public override void Init() { }

  public override void StartTuto(TutoEnded callback)
  {
    _endCallback = callback;
    CavemenSingleton.TutorielPopupManager.ShowPopupTuto("19d-FourthFight", PopupClosed);
  }

  public override void PopupClosed()
  {
    CavemenSingleton.WaveManagerInstance.WaveManagerRunning = true;
    CavemenSingleton.WaveManagerInstance.WaveManagerUpdateWave = true;
    PowerController.Consummable = true;
    _timer = 0f;
    _currentState = FourthFightState.InTimer;    
  }

  void Update()
  {
    if (CavemenSingleton.InGameFlow.Paused || _currentState == FourthFightState.Disable)
      return;

    if (_currentState == FourthFightState.InTimer)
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
      _currentState = FourthFightState.WaitCharacters;
      CavemenSingleton.WaveManagerInstance.notAnyoneLeft += NotAnyoneLeft;
    }
  }

  void EndTuto()
  {
    _currentState = FourthFightState.Disable;
    CavemenSingleton.WaveManagerInstance.notAnyoneLeft -= NotAnyoneLeft;
    if (_endCallback != null)
    {
      _endCallback(this);
    }
  }
}
