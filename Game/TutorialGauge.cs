/*
 * Points a feedback arrow at the hut life HUD element, shows the gauge popup and pauses the flow.
 * Closing the popup stops the arrow, resumes the flow and reports completion.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialGauge : AbstractTuto
{ 
  [SerializeField] ArrowEffectData    _arrowEffect;
  private AbstractTuto.TutoEnded      _endCallback;

  public override void Init() { }

  public override void StartTuto(TutoEnded callback)
  {
    ManageArrows();
    _endCallback = callback;
    CavemenSingleton.TutorielPopupManager.ShowPopupTuto("1b-Gauge", PopupClosed);
    CavemenSingleton.InGameFlow.StartTuto();
  }

  public override void PopupClosed()
  {
    // The effect key matches the one passed to StartEffect in ManageArrows.
    CavemenSingleton.FeedbackArrowManager.StopEffect("GaugeFeedback");
    CavemenSingleton.InGameFlow.StopTuto();

    if (_endCallback != null)
    {
      _endCallback(this);
    }    
  }

  void ManageArrows()
  {
    _arrowEffect.Target = CavemenSingleton.HUDInGameController._hutLifeController.transform;

    List<ArrowEffectData> data = new List<ArrowEffectData>();
    data.Add(_arrowEffect);

    CavemenSingleton.FeedbackArrowManager.StartEffect("GaugeFeedback", data);
  }
}
