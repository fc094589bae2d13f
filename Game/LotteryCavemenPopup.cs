/*
 * Runs a lottery popup. Showing it hides the reward panel and can switch the Lottery to
 * consumable-only draws. Accepting disables the button, picks a loot table tier from the player's
 * deck scores, draws through the Lottery, and adds a card or coin display matching the drawn item
 * under the reward panel.
 */
using Valbezo;
using UnityEngine;

/// <summary>
/// lottery popup
/// </summary>
public class LotteryCavemenPopup : AbstractValbezoPopup
{
    [SerializeField]
    private UILabel _title;
    [SerializeField]
    private UIPanel _receive;
    [SerializeField]
    private UIButton _button;
    [SerializeField]
    private Lottery _lottery;
    [SerializeField]
    private GameObject _passiveCardPrefab;
    [SerializeField]
    private GameObject _powerCardPrefab;
    [SerializeField]
    private GameObject _coinsPrefab;
    [SerializeField]
    private LootTable[] _lootTables = new LootTable[8];

    public override void ShowPopup(object[] args)
    {
        // Only the exact string "OnlyConsumCard" as first argument enables consumable-only mode;
        // otherwise the Lottery keeps its current setting.
        if (args != null && args[0] is string && args[0] as string == "OnlyConsumCard")
        {
            _lottery.OnlyConsumCard = true;
            _title.GetComponent<UILabelValbezo>().KeyLoc = "Lottery_Title_OnlyCard";
        }
        NavigationManager.SetActiveState(_receive.transform, false);
    }

    public override void OnBackActionCalled()
    {
        ExitPopup();
    }

    public void ExitPopup()
    {
        base.OnFinish();
    }

    public void OnAccept()
    {
        // Disabling the collider and sprite keeps the accept button from being pressed again.
        _button.collider.enabled = false;
        _button.GetComponentInChildren<UISprite>().enabled = false;
        NavigationManager.SetActiveState(_receive.transform, true);
        
        LootTable lootTable = GetLootItemDependingOnDeck();

        LootItem item = _lottery.ReceiveLottery(lootTable);

        // A null item, returned when redraws run out, matches no branch and shows nothing.
        if (item is PassiveCard)
        {
            HUDPassiveCardBoostPack card = NGUITools.AddChild(_receive.gameObject, _passiveCardPrefab.gameObject).GetComponent<HUDPassiveCardBoostPack>();
            card.SetCard(item as PassiveCard);
            card.HandleAddToDeck(true);
        }
        else if (item is PowerCard)
        {
            HUDPowerCardBoostPack card = NGUITools.AddChild(_receive.gameObject, _powerCardPrefab.gameObject).GetComponent<HUDPowerCardBoostPack>();
            card.SetCard(item as PowerCard);
            card.HandleAddToDeck(true);
        }
        else if (item is StoneCoinsToken)
        {
            UILabel label = NGUITools.AddChild(_receive.gameObject, _coinsPrefab.gameObject).GetComponentInChildren<UILabel>();
            label.text = (item as StoneCoinsToken).StoneCoins.ToString();
        }
    }

    private LootTable GetLootItemDependingOnDeck()
    {
        int cards = CavemenSingleton.PlayerCardAutoSelection.GetPassiveCardsScore() + CavemenSingleton.PlayerCardAutoSelection.GetPowerCardsScore();
        
        int maxScore = CavemenSingleton.PlayerCardAutoSelection.GetPowerCardsMaxScore() + CavemenSingleton.PlayerCardAutoSelection.GetPassiveCardsMaxScore();
        // Scores are split into equal-width tiers at least 1 wide. With a max score of 80 and 8
        // tables each tier is 10, so a score of 37 picks table 3, and any score of 70 or more
        // picks the last table.
        int eachTierNumber = Mathf.Max(1, maxScore / _lootTables.Length);

        return _lootTables[Mathf.Min(cards / eachTierNumber, _lootTables.Length - 1)];
    }
}
