/*
 * Tutorial triggered when a power or passive card of the configured rarity is looted. It shows the
 * popup with that card and points an arrow at the top-card button until the popup closes or the
 * tutorial is cancelled.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutoCardRarity : ConditionnalTuto
{
  [SerializeField]
  private PowerCard.ERarity _rarity;
  private LootItem _card;
  [SerializeField]
  private ArrowEffectData _arrowEffect;

  protected override void RegisterCallback()
  {
    LootablePowerCardController.OnLootedEvent += PowerCardLooted;
    LootablePassiveCardController.OnLootedEvent += PassiveCardLooted;
  }

  protected override void UnregisterCallback()
  {
    LootablePowerCardController.OnLootedEvent -= PowerCardLooted;
    LootablePassiveCardController.OnLootedEvent -= PassiveCardLooted;
  }

  protected override void SpecificStart()
  {
    StartArrowEffect();
    List<LootItem> list = new List<LootItem>() { _card };
    ShowPopUp( list ); ;
  }

  protected override void SpecificStop()
  {
    StopArrowEffect();
  }

  public void PowerCardLooted( LootablePowerCardController cardController )
  {
    if ( cardController.ItemToLoot.Rarity != _rarity )
      return;

    // Each matching loot overwrites _card, so if the start request waits in the queue, the last
    // matching card looted is the one shown.
    _card = cardController.ItemToLoot;

    AskStart();
  }

  public void PassiveCardLooted( LootablePassiveCardController cardController )
  {
    if ( cardController.ItemToLoot.Rarity != _rarity )
      return;

    _card = cardController.ItemToLoot;
    AskStart();
  }

  private void StartArrowEffect()
  {
    _arrowEffect.Target = CavemenSingleton.HUDInGameController._topCardButton.transform;
    List<ArrowEffectData> list = new List<ArrowEffectData> {
      _arrowEffect
    };
    // StopArrowEffect uses the same key to remove this arrow.
    CavemenSingleton.FeedbackArrowManager.StartEffect( "TutoCardUniqueUse", list );
  }

  private void StopArrowEffect()
  {
    CavemenSingleton.FeedbackArrowManager.StopEffect( "TutoCardUniqueUse" );
  }

  /// <summary>
  /// Removes the arrow and asks the popup manager to close the popup; this path does not write the
  /// save entry itself.
  /// </summary>
  public override void CancelTuto()
  {
    StopArrowEffect();
    ClosePopup();
  }
}
