/*
 * Shows the global attack intro popup, pauses the flow and sets a global cooldown of 1 on every
 * power card in the hand. It points an arrow at the duration timer of the first power card view.
 * Closing the popup resumes the flow, stops the arrow and reports completion.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialGlobalAttackIntro : AbstractTuto
{
  [SerializeField] ArrowEffectData _arrowEffect;

	private AbstractTuto.TutoEnded _endCallback;

  public override void Init() { }

  public override void StartTuto(TutoEnded callback)
	{
    CavemenSingleton.TutorielPopupManager.ShowPopupTuto("17a-GlobakAttack", PopupClosed);
    CavemenSingleton.InGameFlow.StartTuto();
		_endCallback = callback;
    
    List<LootItemController>    handCardsController = CavemenSingleton.DeckManager.PlayerHandControllers;
    foreach (LootItemController cardController in handCardsController)
    {
      // Only hand controllers that are PowerController get the cooldown; the others are left
      // unchanged.
      if (cardController is PowerController)
      {
        PowerController     powerController = cardController as PowerController;
        powerController.SetGlobalCooldown(1f);
      }
    }

    _arrowEffect.Target = CavemenSingleton.HUDInGameController._powerCardViews[0].GetComponent<HUDPowerControllerView>().DurationTimer.transform;

    List<ArrowEffectData> effectList = new List<ArrowEffectData>();
    effectList.Add(_arrowEffect);
    CavemenSingleton.FeedbackArrowManager.StartEffect("TutorialGlobalAttackIntro", effectList);
  }

  public override void PopupClosed()
  { 
    CavemenSingleton.InGameFlow.StopTuto();
    CavemenSingleton.FeedbackArrowManager.StopEffect("TutorialGlobalAttackIntro");

    if (_endCallback != null)
    {
      _endCallback(this);
    }
  }
}
