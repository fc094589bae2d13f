/*
 * Popup offering ways to get more coins. Premium builds close it at once; other builds show the
 * current money, follow money changes until ExitPopup unsubscribes, and initialise the sibling
 * shop screen.
 */
using UnityEngine;
using Valbezo;
using System.Linq;

public class GetMoreCoinsCavemenPopup : AbstractValbezoPopup
{
    [SerializeField]
    private UILabel _labelMoney;

    private string _appear = "AppearInGoldMenu";

    public bool HasAtLeastOneOffer()
    {
        // True when any entry tagged "AppearInGoldMenu" has its dependencies met and is not a
        // non-consumable already owned.
        return Shop.Instance.GetShopEntriesWithTag(_appear).Any(shopEntry => !ShouldBeRemoved(shopEntry));
    }

    static bool ShouldBeRemoved(ShopEntry shopEntry)
    {
        return !shopEntry.DependenciesAreSatisfied() || shopEntry.NonConsumableAndOwned;
    }

    public void MoneyTotalHasChanged(int newMoney)
    {
        _labelMoney.text = newMoney.ToString();
    }

    public override void ShowPopup(object[] args)
    {
        if ((BuildConfigVariables.Instance!= null) && (BuildConfigVariables.Instance.GetVariable("valbezo.application.type") == "premium"))
        {
            OnFinish();
        }
        else
        {
            _labelMoney.text = Shop.Instance.CurrentMoney.ToString();
            // Each show subscribes once; ExitPopup, also reached through the back action, removes
            // the handler.
            Shop.Instance.moneyHasChangedEvent += MoneyTotalHasChanged;

            GetComponent<ShopItemCavemenScreen>().Init();
        }
    }

    public override void OnBackActionCalled()
    {
        ExitPopup();
    }

    public void ExitPopup()
    {
        Shop.Instance.moneyHasChangedEvent -= MoneyTotalHasChanged;
        OnFinish();
    }
}
