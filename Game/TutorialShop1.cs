/*
 * Gives 1000 of the shop's money item at start and waits for the results screen to become
 * available. It then shows the shop popup, points an arrow at the shop button, disables every
 * results button except the shop one and listens for shop clicks. A shop click stops the arrow,
 * reports completion, detaches both handlers and re-enables all buttons.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialShop1 : AbstractTuto
{
  private AbstractTuto.TutoEnded  _endCallback;

  [SerializeField] ArrowEffectData _arrowEffect;

  public override void Init() { }

  public override void StartTuto(TutoEnded callback)
  {
    _endCallback = callback;
    ResultsCavemenScreen.ScreenAvailableForPlayer += ResultScreenButtonAvailable;
    Valbezo.Shop.Instance.GetGameItem(Valbezo.Shop.Instance.MoneyName).Give(1000);
  }

  public void ResultScreenButtonAvailable()
  {
    CavemenSingleton.TutorielPopupManager.ShowPopupTuto("23a-Shop1", PopupClosed, true);
    _arrowEffect.Target = CavemenSingleton.ResultsCavemenScreenInstance.ShopButton.transform;

    List<ArrowEffectData> arrowList = new List<ArrowEffectData>();
    arrowList.Add(_arrowEffect);    
    CavemenSingleton.FeedbackArrowManager.StartEffect("TutorialShop1", arrowList);
    CavemenSingleton.ResultsCavemenScreenInstance.OnShopButtonClicked += ShopButtonClicked;
    // Shop button
    CavemenSingleton.ResultsCavemenScreenInstance.EnableAllButtonsExceptParam(false, "Button_Shop");
  }

  public override void PopupClosed()
  { }

  void ShopButtonClicked()
  {
    // Unsubscribed first so that the click is handled only once.
    CavemenSingleton.ResultsCavemenScreenInstance.OnShopButtonClicked -= ShopButtonClicked;
    CavemenSingleton.FeedbackArrowManager.StopEffect("TutorialShop1");
    if (_endCallback != null)
    {
      _endCallback(this);
    }

    ResultsCavemenScreen.ScreenAvailableForPlayer -= ResultScreenButtonAvailable;
    CavemenSingleton.ResultsCavemenScreenInstance.EnableAllButtons(true);
  }
}
