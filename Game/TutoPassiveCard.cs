/*
 * Tutorial about a passive card whose effect is _concernedEffect. It can be triggered by looting
 * such a card, by a top-card change at the end of the timer, or on level load by the card in hand
 * slot 3. The trigger source sets _aimTopCard, which decides whether StartArrowEffect points at
 * the top-card button or at passive view 3. The top-card subscription is added on level load, and
 * UnregisterCallback removes it only if it was added.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutoPassiveCard : ConditionnalTuto
{
  private LootItem _card;

  [SerializeField]
  private PassiveCard.EPassiveEffect _concernedEffect = PassiveCard.EPassiveEffect.BURNING_BOOST;
  private bool _aimTopCard = true;
  private bool _topCardChangedRegistered = false;

  [SerializeField]
  private ArrowEffectData _arrowEffect;
  [SerializeField]
  private ArrowEffectData _arrowEffectInHand;

  protected override void RegisterCallback()
  {
    LootablePassiveCardController.OnLootedEvent += CardLooted;
    CavemenSingleton.LevelManager.OnLevelLoaded += LevelLoaded;
  }

  protected override void UnregisterCallback()
  {
    LootablePassiveCardController.OnLootedEvent -= CardLooted;
    CavemenSingleton.LevelManager.OnLevelLoaded -= LevelLoaded;
    if ( _topCardChangedRegistered == true )
    {
      CavemenSingleton.DeckManager.OnTopCardHasChangedAtEndTimer -= TopCardHasChanged;
    }
  }

  private void LevelLoaded()
  {
    CavemenSingleton.DeckManager.OnTopCardHasChangedAtEndTimer += TopCardHasChanged;
    _topCardChangedRegistered = true;
    // The top card is checked only when slot 3 holds no matching card, so each level load sends at
    // most one start request from here.
    bool hasCardInHand = CheckCardInHand();
    if ( hasCardInHand == false )
    {
      TopCardHasChanged( false );
    }
  }

  public bool CheckCardInHand()
  {
    // Hand slot 3 pairs with _passiveViews[3], which StartArrowEffect uses for the in-hand arrow.
    LootItem card = CavemenSingleton.DeckManager.PlayerHandCards[3];
    if ( card == null )
      return false;


    if ( card is PassiveCard == false )
      return false;

    return CheckAndLaunchTuto( card as PassiveCard, false );
  }

  public void TopCardHasChanged( bool hasPreviousTopCard )
  {
    LootItem card = CavemenSingleton.DeckManager.TopCard;
    if ( card is PassiveCard == false )
      return;

    CheckAndLaunchTuto( card as PassiveCard, true );
  }

  public void CardLooted( LootablePassiveCardController cardController  )
  {
    // A looted card is treated as the top card for the arrow target.
    CheckAndLaunchTuto( cardController.ItemToLoot, true );
  }

  private bool CheckAndLaunchTuto( PassiveCard card, bool onTopCard )
  {
    if ( card.PassiveEffect != _concernedEffect )
      return false;

    // Returns true whenever the effect matches, even if AskStart then ignores the request because
    // the tutorial is done.
    _aimTopCard = onTopCard;
    _card = card;
    AskStart();
    return true;
  }

  protected override void SpecificStart()
  {
    List<LootItem> list = new List<LootItem> { _card };
    ShowPopUp( list );
    StartArrowEffect();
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
    ArrowEffectData effectData = null;

    // _arrowEffect and _arrowEffectInHand are separate serialized settings, so the top-card and
    // in-hand arrows can use different offsets and sizes.
    if ( _aimTopCard == true )
    {
      _arrowEffect.Target = CavemenSingleton.HUDInGameController._topCardButton.transform;
      effectData = _arrowEffect;
    }
    else
    {
      _arrowEffectInHand.Target = CavemenSingleton.HUDInGameController._passiveViews[3].transform;
      effectData = _arrowEffectInHand;
    }
    List<ArrowEffectData> list = new List<ArrowEffectData> {
         effectData
    };

    CavemenSingleton.FeedbackArrowManager.StartEffect("TutoPassiveCard", list);
  }

  private void StopArrowEffect()
  {
    CavemenSingleton.FeedbackArrowManager.StopEffect("TutoPassiveCard");
  }
}
