/*
 * Gives the player one generated card and selects it in the hand when allowed. It scales power
 * durations so that card lasts the serialized duration instead of its rarity's base duration.
 * Consumption and the global power update are switched off, the flow is paused and a popup shows
 * the card; closing it resumes the flow and reports completion.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialFirstCardGift : AbstractTuto
{
  [SerializeField]
  PowerCardGen          _firstCardGift;
  private AbstractTuto.TutoEnded  _endCallback;

  private List<LootItem>  _cardList;

  [SerializeField]
  float                 _powerCardDuration    = 30f;

  public override void Init() { }

  public override void StartTuto(TutoEnded callback)
  {
    // Must run before the popup is shown, because the popup is given _cardList, which
    // ManageCardsAndPowers creates.
    ManageCardsAndPowers();
    _endCallback = callback;

    CavemenSingleton.TutorielPopupManager.ShowPopupTuto("3-FirstGift", _cardList, PopupClosed);
    CavemenSingleton.InGameFlow.StartTuto();    
  }

  public override void PopupClosed()
  {
    CavemenSingleton.InGameFlow.StopTuto();
    if (_endCallback != null)
    {
      _endCallback(this);
    }
  }

  void ManageCardsAndPowers()
  {
    float       powerDurationModifier = GetPowerModifierFromDuration();
    PowerController.PowerDurationModifier = powerDurationModifier;

    LootItem card = _firstCardGift.Generate();
    _cardList = new List<LootItem>(1);
    _cardList.Add(card);
    CavemenSingleton.DeckManager.AddCardsToDeckAndFillHand(_cardList);

    if (CavemenSingleton.DeckManager.CanCardBeSelected(0))
      CavemenSingleton.DeckManager.SelectHandCard(0);

    PowerController.Consummable = false;
    PowerController.GlobalUpdateEnabled = false;
  }

  float GetPowerModifierFromDuration()
  {
    PowerCard.ERarity       rarity = PowerCard.ERarity.STANDARD_1;
    float                   powerBaseDuration = CavemenSingleton.PowerManager.Infos.PowerRarityDuration.Find((PowerManager.PowerRarityFloatAssociation assoc) => { return (assoc.Rarity == rarity); }).FloatValue;
    // Ratio of wanted duration to base duration: 30 over a STANDARD_1 base of 15 gives a modifier
    // of 2.
    return (_powerCardDuration / powerBaseDuration);
  }
}
