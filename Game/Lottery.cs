/*
 * Draws an item from a loot table and hands it to the player. Stone coin tokens are credited to
 * the shop's money item, and other items go through card insertion. A failed insertion triggers a
 * bounded redraw, and so does any item that is not a unique-use card when in consumable-only mode.
 */
using Valbezo;
using UnityEngine;

/// <summary>
/// Everything in the lottery: Generate loot then Save it
/// </summary>
public class Lottery : MonoBehaviour
{
    [SerializeField]
    private LootTable _lootTable;

    [SerializeField]
    private bool _onlyConsumCard;

    /// <summary>
    /// MaxRedraws caps nested redraws; _redrawDepth counts the current nesting and is restored in
    /// Redraw's finally block.
    /// </summary>
    private const int MaxRedraws = 100;
    private int _redrawDepth;

    /// <summary>
    /// Draw a card only
    /// </summary>
    public bool OnlyConsumCard
    {
        set
        {
            _onlyConsumCard = value;
        }
    }

    /// <summary>
    /// Receive the loot
    /// </summary>
    /// <param name="lootTable">If configured, this loot table will be used. Else, default</param>
    /// <returns>The item won</returns>
    public LootItem ReceiveLottery(LootTable lootTable)
    {
        // A non-null table replaces the stored one and stays in use for later draws, including
        // redraws, which pass null.
        if (lootTable != null)
            _lootTable = lootTable;
        LootItem item = _lootTable.Generate();
        if (_onlyConsumCard)
        {
            if (item is PowerCard && (item as PowerCard).UniqueUse || item is PassiveCard && (item as PassiveCard).UniqueUse)
            {
                return ReceiveCard(item);
            }
            else
            {
                return Redraw();
            }
        }
        else
        {
            if (item is StoneCoinsToken)
            {
                Shop.Instance.GetGameItem(Shop.Instance.MoneyName).Give((item as StoneCoinsToken).StoneCoins);
                return item;
            }
            else
            {
                return ReceiveCard(item);
            }
        }
    }

    public LootItem ReceiveLottery()
    {
        return ReceiveLottery(null);
    }

    private LootItem Redraw()
    {
        // Past 100 nested redraws the draw gives up and returns null, so callers must accept a
        // null item.
        if (_redrawDepth >= MaxRedraws)
            return null;
        _redrawDepth++;
        try
        {
            return ReceiveLottery();
        }
        finally
        {
            _redrawDepth--;
        }
    }

    private LootItem ReceiveCard(LootItem item)
    {
        var list = new System.Collections.Generic.List<LootItem>();
        list.Add(item);

        var result = CavemenSingleton.PlayerCardAutoSelection.AddLootListInPlayerCards(list);
        PlayerCardAutoSelection.CardInsertionResult r;
        // The item counts as received only if the insertion result has an entry for it marked
        // Inserted.
        if (result.TryGetValue(item, out r) && r != null && r.Inserted)
        {
            return item;
        }
        Debug.Log("[Lottery] Card can not be add to deck. Try a new draw.");
        return Redraw();
    }
}
