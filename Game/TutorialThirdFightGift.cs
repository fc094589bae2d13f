/*
 * Grants reward cards at the start of a tutorial step. Each configured PowerCardGen generates one
 * LootItem; the items are added to the deck and hand, powers are made non-consumable, and the game
 * enters tutorial mode while a reward popup lists the items. Closing the popup reports completion
 * and then leaves tutorial mode.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialThirdFightGift : AbstractTuto
{
    [SerializeField]
    private List<PowerCardGen> _cardsToGive;

    private TutoEnded _endCallback;

    public override void Init()
    {
    }

    public override void StartTuto(TutoEnded callback)
    {
        _endCallback = callback;

        List<LootItem> lootItems = new List<LootItem>(_cardsToGive.Count);
        foreach (PowerCardGen gen in _cardsToGive)
        {
            LootItem lootItem = gen.Generate();
            lootItems.Add(lootItem);
        }

        CavemenSingleton.DeckManager.AddCardsToDeckAndFillHand(lootItems);
        PowerController.Consummable = false;
        CavemenSingleton.InGameFlow.StartTuto();
        CavemenSingleton.TutorielPopupManager.ShowPopupTuto("18b-ThirdFightReward", lootItems, PopupClosed);
    }

    public override void PopupClosed()
    {
        if (_endCallback != null)
        {
            _endCallback(this);
        }

        CavemenSingleton.InGameFlow.StopTuto();
    }
}
