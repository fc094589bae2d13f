/*
 * Tutorial that asks to start on each level load until it is done, then shows its popup with no
 * arrow or camera move.
 */
using UnityEngine;

public class TutoMultiplier : ConditionnalTuto
{
  protected override void RegisterCallback()
  {
    CavemenSingleton.LevelManager.OnLevelLoaded += LevelLoaded;
  }

  protected override void UnregisterCallback()
  {
    CavemenSingleton.LevelManager.OnLevelLoaded -= LevelLoaded;
  }

  public void LevelLoaded()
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
