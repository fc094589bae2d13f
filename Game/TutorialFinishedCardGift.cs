/*
 * Generates a card from each serialized generator and adds them all to the deck and hand. It turns
 * off power consumption, pauses the flow and shows a popup listing the new cards. Closing the
 * popup resumes the flow and reports completion.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialFinishedCardGift : AbstractTuto
{
  [SerializeField]
  List<PowerCardGen>        _cardsToGive;
  private AbstractTuto.TutoEnded  _endCallback;

  public override void Init() { }

  public override void StartTuto(TutoEnded callback)
  {
    _endCallback = callback;

    List<LootItem>    cardList = new List<LootItem>(_cardsToGive.Count);
    foreach (PowerCardGen p in _cardsToGive)
    {
      LootItem card = p.Generate();
      cardList.Add(card);
    }

    CavemenSingleton.DeckManager.AddCardsToDeckAndFillHand(cardList);
    // Nothing in this class sets Consummable back to true.
    PowerController.Consummable = false;
    CavemenSingleton.InGameFlow.StartTuto();    
    CavemenSingleton.TutorielPopupManager.ShowPopupTuto("6b-FinishedCardGift", cardList, PopupClosed);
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
