/*
 * Pauses the in-game flow with StartTuto and shows one popup. Closing it resumes the flow with
 * StopTuto, then invokes the end callback with this tutorial.
 */
using UnityEngine;

public class TutorialFinishedCard : AbstractTuto
{
  private AbstractTuto.TutoEnded  _endCallback;

  public override void Init() { }

  public override void StartTuto(TutoEnded callback)
  {
    _endCallback = callback;
    CavemenSingleton.InGameFlow.StartTuto(); 
    CavemenSingleton.TutorielPopupManager.ShowPopupTuto("6a-FinishedCard", PopupClosed);
  }

  public override void PopupClosed()
  {
    CavemenSingleton.InGameFlow.StopTuto();
    if (_endCallback != null)
    {
      _endCallback(this);
    }
  }
}
