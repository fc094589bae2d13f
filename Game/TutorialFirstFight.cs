/*
 * Shows the first-fight popup, pauses the flow, starts the wave manager and allows cards to be
 * consumed. When the deck manager first reports a card unusable, the handler unsubscribes and
 * resets the power duration modifier to 1. It then kills every active enemy with piercing damage,
 * stops the wave manager and reports completion. Closing the popup only resumes the flow.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialFirstFight : AbstractTuto
{
  private AbstractTuto.TutoEnded _endCallback;

  public override void Init() { }

  public override void StartTuto(TutoEnded callback)
  {
    _endCallback = callback;
    CavemenSingleton.TutorielPopupManager.ShowPopupTuto("5-FirstFight", PopupClosed);
    CavemenSingleton.InGameFlow.StartTuto();
    CavemenSingleton.WaveManagerInstance.WaveManagerRunning = true;
    PowerController.Consummable = true;
    CavemenSingleton.DeckManager.OnCardUnusable +=  FirstCardConsumed;
  }

  public void FirstCardConsumed(int index)
  {
    CavemenSingleton.DeckManager.OnCardUnusable -= FirstCardConsumed;
    PowerController.PowerDurationModifier = 1f;
    KillEverybody();
    CavemenSingleton.WaveManagerInstance.WaveManagerRunning = false;
    if (_endCallback != null)
    {
      _endCallback(this);
    }
  }

  void KillEverybody()
  {
    // Copies the list so the loop does not enumerate ActiveEnnemies itself while characters are
    // being killed.
    List<GameObject> toBeClean = new List<GameObject>(CavemenSingleton.WaveManagerInstance.ActiveEnnemies);
    foreach (GameObject toClean in toBeClean)
    {
      Character     character = toClean.GetComponent<Character>();
      DamageProperties dmg = new DamageProperties();
      dmg.PowerType = PowerCard.EEffectType.PIERCING;
      character.Kill(dmg);
    }
  }

  public override void PopupClosed()
  {
    CavemenSingleton.InGameFlow.StopTuto();
  }
}
