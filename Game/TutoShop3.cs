/*
 * Tutorial that asks to start whenever the shop screen switches tab, and shows its popup with the
 * blocking flag set to true.
 */
using UnityEngine;

public class TutoShop3 : ConditionnalTuto
{
  protected override void RegisterCallback()
  {
    ShopItemCavemenScreen.OnSwitchShopTab += EnterShop;
  }

  protected override void UnregisterCallback()
  {
    ShopItemCavemenScreen.OnSwitchShopTab -= EnterShop;
  }

  public void EnterShop()
  {
    AskStart();
  }

  protected override void SpecificStart()
  {
    ShowPopUp( true );
  }

  public override void CancelTuto()
  {
    ClosePopup();
  }
}
