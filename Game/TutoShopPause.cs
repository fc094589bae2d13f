/*
 * Tutorial that asks to start when the in-game flow raises its pause event, then shows its popup;
 * cancelling only asks the popup manager to close it.
 */
using UnityEngine;

public class TutoShopPause : ConditionnalTuto
{
  protected override void RegisterCallback()
  {
    CavemenSingleton.InGameFlow.PauseEvent += EnterPause;
  }

  protected override void UnregisterCallback()
  {
    CavemenSingleton.InGameFlow.PauseEvent -= EnterPause;
  }

  public void EnterPause()
  {
    AskStart();
  }

  protected override void SpecificStart()
  {
    ShowPopUp();
  }

  public override void CancelTuto()
  {
    ClosePopup();
  }

}
