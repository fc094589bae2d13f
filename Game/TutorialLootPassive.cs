/*
 * Generates one passive card, adds it to the deck and hand, shows a popup listing it and pauses
 * the flow. Closing the popup reports completion and then resumes the flow with StopTuto.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialLootPassive : AbstractTuto
{
  [SerializeField]
  PassiveCardGen          _passiveCardGift;
  private AbstractTuto.TutoEnded  _endCallback;

  public override void Init() { }

  public override void StartTuto(TutoEnded callback)
  {
    _endCallback = callback;

    LootItem           card = _passiveCardGift.Generate();
    List<LootItem>     cardList = new List<LootItem>(1);
    cardList.Add(card);
    CavemenSingleton.DeckManager.AddCardsToDeckAndFillHand(cardList);

    CavemenSingleton.TutorielPopupManager.ShowPopupTuto("19e-LootPassive", cardList, PopupClosed);
    CavemenSingleton.InGameFlow.StartTuto();
  }

  public override void PopupClosed()
  {
    if (_endCallback != null)
    {
      _endCallback(this);
    }

    // Unlike most popup tutorials here, the callback runs before the flow is resumed.
    CavemenSingleton.InGameFlow.StopTuto();
  }
}
