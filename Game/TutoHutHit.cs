/*
 * Tutorial triggered when the hut is hit. It points an arrow at the hut life display and shows its
 * popup, and removes the arrow when the popup closes or the tutorial is cancelled.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutoHutHit : ConditionnalTuto
{
  [SerializeField]
  private ArrowEffectData _arrowEffect;

  protected override void RegisterCallback()
  {
    Hut.OnHutHasBeenHit += HutHasBeenHit;
  }

  protected override void UnregisterCallback()
  {
    Hut.OnHutHasBeenHit -= HutHasBeenHit;
  }

  public void HutHasBeenHit()
  {
    // Every hit calls this; AskStart ignores it once the tutorial is done.
    AskStart();
  }

  protected override void SpecificStart()
  {
    StartArrowEffect();
    ShowPopUp();
  }

  protected override void SpecificStop()
  {
    StopArrowEffect();
  }

  public override void CancelTuto()
  {
    StopArrowEffect();
    ClosePopup();
  }

  private void StartArrowEffect()
  {
    _arrowEffect.Target = CavemenSingleton.HUDInGameController._hutLifeController.transform;

    List<ArrowEffectData> list = new List<ArrowEffectData>
    {
      _arrowEffect
    };

    CavemenSingleton.FeedbackArrowManager.StartEffect( "TutoHutHit", list );
  }

  private void StopArrowEffect()
  {
    CavemenSingleton.FeedbackArrowManager.StopEffect( "TutoHutHit" );
  }
}
