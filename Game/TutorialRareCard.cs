/*
 * Enables looting and halts the wave manager, then waits for a power card to be looted. The looted
 * card is shown in a popup while the flow is paused. Closing the popup resumes the flow, reports
 * completion, unsubscribes the loot handler, lets loot disappear, and restarts the wave manager
 * and wave updates.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialRareCard : AbstractTuto
{
  private AbstractTuto.TutoEnded _endCallback;
  
  public override void Init() { }

  public override void StartTuto(TutoEnded callback)
  {
    InGameInputController.CanLootItem = true;
    _endCallback = callback;
    LootablePowerCardController.OnLootedEvent += PowerCardLooted;
    CavemenSingleton.WaveManagerInstance.WaveManagerRunning = false;
    CavemenSingleton.WaveManagerInstance.WaveManagerUpdateWave = false;
  }

  public override void PopupClosed()
  {
    CavemenSingleton.InGameFlow.StopTuto();
    if (_endCallback != null)
    {
      _endCallback(this);
      LootablePowerCardController.OnLootedEvent -= PowerCardLooted;
    }
    LootableItemController<PowerCard>.LootCanDisappear = true;
    CavemenSingleton.WaveManagerInstance.WaveManagerRunning = true;
    CavemenSingleton.WaveManagerInstance.WaveManagerUpdateWave = true;
  }

  public void PowerCardLooted(LootablePowerCardController cardController)
  {
    List<LootItem>      cardList = new List<LootItem>();

    // Only the looted card is listed; each loot that happens before the handler is removed opens
    // another popup.
    PowerCard           card = cardController.ItemToLoot;
    cardList.Add(card);
    CavemenSingleton.TutorielPopupManager.ShowPopupTuto("20b-RareCard", cardList, PopupClosed);
    CavemenSingleton.InGameFlow.StartTuto();
  }
}
