/*
 * Lets the player buy the continues still missing after a lost wave. ShowPopup reads the needed
 * count, the in-game HUD panel and the result screen from its arguments. It subscribes to money
 * changes and to Continue count changes, and sets the promo tile quantity to the shortfall. When
 * the owned count reaches the need, the continues are spent and the wave resumes. Leaving any
 * other way surrenders the mission and shows the result screen.
 */
using System;
using UnityEngine;
using Valbezo;

public class BuyContinuesPopup : AbstractValbezoPopup {
    [SerializeField]
    private UIPanel _resultScreen;

    [SerializeField]
    private UIPanel _inGamePanel;

    [SerializeField]
    private UILabel _labelMoney;

    /// <summary>
    /// This is the total number of continues the wave requires, parsed from args[0].
    /// _nbContinuesNeedToBuy holds the shortfall; for example, a need of 3 with 1 owned gives 2.
    /// </summary>
    private int _nbContinuesNeeded;
    private int _nbContinuesNeedToBuy;
    private GameItem _shopItem;
    /// <summary>
    /// Set only once the continues are spent. ExitPopup reads it to choose between resuming and
    /// surrendering.
    /// </summary>
    private bool _hasBought;

    public override void ShowPopup(object[] args)
    {
        _hasBought = false;
        Shop.Instance.moneyHasChangedEvent += new Action<int>(MoneyTotalHasChanged);
        _labelMoney.text = Shop.Instance.CurrentMoney.ToString();
        // Arguments are positional: the count as a string, then the HUD panel to reactivate, then
        // the result screen to switch to.
        _inGamePanel = (UIPanel)args[1];
        _resultScreen = (UIPanel)args[2];
        int.TryParse((string)args[0], out _nbContinuesNeeded);
        _shopItem = Shop.Instance.GetGameItem("Continue");
        _nbContinuesNeedToBuy = _nbContinuesNeeded - _shopItem.OwnedCount;
        _shopItem.OwnedCountHasChanged += new GameItem.OwnedCountHasChangedEvent(HasBoughtContinues);

        PromoItem promoItem = GetComponentInChildren<PromoItem>();
        InitPromoInfo(_shopItem, promoItem);
    }

    private void InitPromoInfo (GameItem gameItem, PromoItem promoItem)
    {
        string name = gameItem.Name;

        PromoItem.PromoInfo info = new PromoItem.PromoInfo();
        info.shopEntryName = name;

        ShopEntry entry = Shop.Instance.GetShopEntry(gameItem.Name);
        float val;

        // A missing or unparsable font size tag yields -1 for that label. The label keys are the
        // item name plus _Title, _SubTitle or _Desc.
        if (!entry.HasTag("TitleFontSize") || !float.TryParse(entry.GetTagValue("TitleFontSize"), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out val))
        {
            val = -1f;
        }

        info.title = new PromoItem.LabelInfo(name + "_Title", val);

        if (!entry.HasTag("SubTitleFontSize") || !float.TryParse(entry.GetTagValue("SubTitleFontSize"), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out val))
        {
            val = -1f;
        }

        info.subtitle = new PromoItem.LabelInfo(name + "_SubTitle", val);

        if (!entry.HasTag("DescFontSize") || !float.TryParse(entry.GetTagValue("DescFontSize"), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out val))
        {
            val = -1f;
        }

        info.description = new PromoItem.LabelInfo(name + "_Desc", val);
        
        promoItem.Quantity = _nbContinuesNeedToBuy;
        promoItem.Init(0, 0, info);
    }
    

    private void HasBoughtContinues (GameItem item, int oldCount, int newValue)
    {
        // Reacts only once the owned count covers the whole need. The handler is detached before
        // the deduction changes the count again.
        if (newValue >= _nbContinuesNeeded)
        {
            _shopItem.OwnedCountHasChanged -= HasBoughtContinues;
            _shopItem.SetOwnedCount(_shopItem.OwnedCount - _nbContinuesNeeded);
            // Set before ExitPopup is called, so the exit path skips the surrender branch.
            _hasBought = true;
            CavemenSingleton.WaveManagerInstance.Continue();
            ViewPortManagement.ChangeManualHeightInGame();
            NGUITools.SetActiveSelf(_inGamePanel.gameObject, true);
            ExitPopup();
        }
    }

    public void MoneyTotalHasChanged(int newMoney)
    {
        _labelMoney.text = newMoney.ToString();
    }

    public override void OnBackActionCalled()
    {
        ExitPopup();
    }

    private void GetMoreCoins()
    {
        CoinsPopupManager.DisplayCoinsPopup();
    }

    private void ExitPopup()
    {
        if (!_hasBought)
        {
            _shopItem.OwnedCountHasChanged -= new GameItem.OwnedCountHasChangedEvent(HasBoughtContinues);

            CavemenSingleton.WaveManagerInstance.SurrenderMission();
            NavigationManager.LaunchSwitchStatic(null, _resultScreen, ETransitionType.Fade);
        }
        // The money handler is detached on every exit path, bought or not.
        Shop.Instance.moneyHasChangedEvent -= MoneyTotalHasChanged;
        this.OnFinish();
    }
}
