/*
 * Weighted loot table that is itself a generator, so a table can be an entry of another table.
 * Each entry pairs a generator with a weight. Before every pick, a list of running sums is rebuilt
 * from the entries. A random value between 0 and the total then selects the first entry whose
 * running sum reaches it, and that entry's generator makes the result. GenerateList repeats this
 * NumberOfDraws times, and each pick must first pass a roll against NoLootPercentage.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

public class LootTable : LootItemGen
{
    /// <summary>
    /// Serializable so Unity can store entries in the asset; weights are relative to the total, not
    /// percentages.
    /// </summary>
    [Serializable]
    public class LootTableEntry
    {
        [SerializeField]
        private LootItemGen _item;
        [SerializeField]
        private float _weight;
        public LootTableEntry(LootItemGen item, float weight)
        {
            Item = item;
            Weight = weight;
        }

        /// <summary>
        /// Copies the weight but shares the same generator reference.
        /// </summary>
        public LootTableEntry(LootTableEntry toCopy)
       {
            Item = toCopy.Item;
            Weight = toCopy.Weight;
        }

        public LootItemGen Item { get{ return _item; } set { _item = value; } }
        public float Weight { get { return _weight; } set { _weight = value; } }
    };

    public LootTable()
    {
        NoLootPercentage = 0f;
        NumberOfDraws = 1;
        _lootTable = new List<LootTableEntry>();
        _lootTableWeightSum = new List<float>();
    }

    public LootTable( float noLootPercentage, int numberOfDraw)
    {
        NoLootPercentage = noLootPercentage;
        NumberOfDraws = numberOfDraw;
        _lootTable = new List<LootTableEntry>();
        _lootTableWeightSum = new List<float>();
    }

    /// <summary>
    /// Keeps the caller's list itself, not a copy, and builds the running sums at once.
    /// </summary>
    public LootTable(List<LootTableEntry> lootTable, float noLootPercentage, int numberOfDraw)
    {
        NoLootPercentage = noLootPercentage;
        NumberOfDraws = numberOfDraw;
        _lootTable = lootTable;
        _lootTableWeightSum = new List<float>();
        RecomputeLootWeightVariables();
    }

    /// <summary>
    /// Entries are duplicated, so weight edits on the copy leave the original alone; the generators
    /// they point to stay shared.
    /// </summary>
    public LootTable(LootTable toCopy)
    {
        NoLootPercentage = toCopy.NoLootPercentage;
        NumberOfDraws = toCopy.NumberOfDraws;
        _lootTable = toCopy._lootTable.ConvertAll(entry => new LootTableEntry(entry));
        _lootTableWeightSum = new List<float>(toCopy._lootTableWeightSum);
        _totalEntryWeight = toCopy._totalEntryWeight;
    }

    // Number of addition generation
    [SerializeField]
    private int _numberOfDraws = 1;

    /// <summary>
    /// With 0, GenerateList makes no rolls and returns an empty list.
    /// </summary>
    public int NumberOfDraws
    {
        get
        {
            return _numberOfDraws;
        }
        set
        {
            _numberOfDraws = value;
        }
    }

    [SerializeField]
    private float _noLootPercentage;

    /// <summary>
    /// Uses the 0–100 scale of the roll in GenerateList: 0 lets almost every pick through, and 100
    /// or more blocks every pick. Only GenerateList applies it; Generate ignores it.
    /// </summary>
    public float NoLootPercentage
    {
        get
        {
            return _noLootPercentage;
        }
        set
        {
            _noLootPercentage = value;
        }
    }

    [SerializeField]
    protected List<LootTableEntry> _lootTable;


    /// <summary>
    /// Read-only view over the live list: it shows later changes, but entries cannot be added or
    /// removed through it.
    /// </summary>
    public ReadOnlyCollection<LootTable.LootTableEntry> LootTableContent
    {
        get
        {
            return _lootTable.AsReadOnly();
        }
    }

    public int Count
    {
        get
        {
            return _lootTable.Count;
        }
    }

    /// <summary>
    /// Sum of all weights and the upper bound of the random value in Draw; kept current by
    /// RecomputeLootWeightVariables and AddEntry.
    /// </summary>
    private float _totalEntryWeight;
    public float TotalEntryWeight
    {
        get
        {
            return _totalEntryWeight;
        }
    }

    /// <summary>
    /// Running sums of the weights, one per entry in the same order; weights 2, 3, 5 give 2, 5, 10.
    /// </summary>
    protected List<float> _lootTableWeightSum;

    /// <summary>
    /// AddEntry updates only the total and RemoveEntry updates neither, so call this after them
    /// before reading TotalEntryWeight or the sums outside a draw. Generate and GenerateList call
    /// it themselves.
    /// </summary>
    public void RecomputeLootWeightVariables()
    {
        _totalEntryWeight = 0f;
        _lootTableWeightSum.Clear();
        foreach (var entry in _lootTable)
        {
            _totalEntryWeight += entry.Weight;
            _lootTableWeightSum.Add(_totalEntryWeight);
        }
    }

    public void AddEntry(LootItemGen item, float weight)
    {
        LootTableEntry newEntry = new LootTableEntry(item, weight);
        _totalEntryWeight += weight;
        _lootTable.Add(newEntry);
    }

    /// <summary>
    /// Leaves the totals as they are; the next draw rebuilds them.
    /// </summary>
    public void RemoveEntry(int itemIndex)
    {
        _lootTable.RemoveAt(itemIndex);
    }

    /// <summary>
    /// GetItemIndex returns -1 for an absent item and RemoveAt(-1) throws, so the item must be in
    /// the table.
    /// </summary>
    public void RemoveEntry(LootItemGen item)
    {
        RemoveEntry(GetItemIndex(item));
    }

    public LootItemGen GetItem(int itemIndex )
    {
        return _lootTable[itemIndex].Item;
    }

    public int GetItemIndex( LootItemGen item )
    {
        // Matches the generator by reference; the first match wins, and -1 means absent.
        return _lootTable.FindIndex(x => x.Item == item);
    }

    public float GetItemWeight(int itemIndex)
    {
        return _lootTable[itemIndex].Weight;
    }

    /// <summary>
    /// Returns 0 for an absent item, the same value as a zero-weight entry.
    /// </summary>
    public float GetItemWeight(LootItemGen item)
    {
        LootTableEntry entry = _lootTable.Find(x => x.Item == item);
        if (entry != null)
        {
            return entry.Weight;
        }
        else
        {
            return 0f;
        }
    }

    public void SetItemWeight(int itemIndex, float newWeight)
    {
        _lootTable[itemIndex].Weight = newWeight;
        RecomputeLootWeightVariables();
    }

    /// <summary>
    /// An absent item is ignored without error.
    /// </summary>
    public void SetItemWeight(LootItemGen item, float newWeight)
    {
        int itemIndex = GetItemIndex(item);
        if (itemIndex >= 0)
        {
            _lootTable[itemIndex].Weight = newWeight;
            RecomputeLootWeightVariables();
        }
    }

    public void SetItem(int itemIndex, LootItemGen item)
    {
        _lootTable[itemIndex].Item = item;
    }

    /// <summary>
    /// Share of the total as a percentage: with weights 2, 3, 5, index 1 gives 3 / 10 × 100 = 30.
    /// Uses the stored total, which may be stale after RemoveEntry until the next recompute.
    /// </summary>
    public float GetItemDrawPercentage(int itemIndex)
    {
        // Avoids dividing by zero for an empty table or one whose weights are all zero.
        if (_totalEntryWeight == 0)
            return 0;

        float itemWeight = GetItemWeight(itemIndex);
        float percent = (itemWeight / _totalEntryWeight) * 100;
        return percent;
    }

    /// <summary>
    /// Results of all passing picks are joined. A pick whose entry yields null or nothing adds
    /// nothing, so the list may be empty but is never null.
    /// </summary>
    public override List<LootItem> GenerateList()
    {
        
        RecomputeLootWeightVariables();



        // NumberOfDraws is also the initial capacity, and List rejects a negative capacity.
        List<LootItem> itemGenerated = new List<LootItem>(NumberOfDraws);
        // Generate the loot content multiple_time
        for (int i = 0; i < NumberOfDraws; i++)
        {
            // Roll against the no-loot percentage
            bool generate = UnityEngine.Random.Range(0f, 100f) > NoLootPercentage;
            // With NoLootPercentage 30, a roll of 50 yields loot and a roll of 20 does not.
            if ( generate )
            {
                List<LootItem> draw = InternalGenerateList();
                if (draw != null && draw.Count > 0)
                {
                    itemGenerated.AddRange(draw);
                }
            }
        }

        return itemGenerated;
    }

    /// <summary>
    /// Makes one weighted pick and hands it to the chosen entry's own GenerateList, so a nested
    /// table runs its own draws and no-loot rolls.
    /// </summary>
    private List<LootItem> InternalGenerateList()
    {
        RecomputeLootWeightVariables();

        // Skips the pick when there is nothing to draw from; Draw would index -1 on an empty
        // table.
        if (_totalEntryWeight == 0 || _lootTable.Count == 0)
            return null;

        LootItemGen item = Draw();
        List<LootItem> itemGenerated = null;
        if (item != null)
        {
            itemGenerated = item.GenerateList();
        }

        return itemGenerated;
    }

    /// <summary>
    /// Single-item form of InternalGenerateList; it ignores NumberOfDraws and NoLootPercentage.
    /// </summary>
    public override LootItem Generate()
    {
        RecomputeLootWeightVariables();

        if (_totalEntryWeight == 0 || _lootTable.Count == 0)
            return null;

        LootItemGen item = Draw();
        LootItem itemGenerated = null;
        if (item != null)
        {
            itemGenerated = item.Generate();
        }

        return itemGenerated;
    }

    public override bool IsSpecific()
    {
        return false;
    }

    /// <summary>
    /// Random.Range on floats includes both ends, so randomWeight can equal the total; the last
    /// running sum equals the total, so a match is found. Example: with sums 2, 5, 10 and
    /// randomWeight 4.2, it picks index 1, the entry weighted 3.
    /// </summary>
    protected LootItemGen Draw()
    {
        float randomWeight = UnityEngine.Random.Range(0f, _totalEntryWeight);
        int index = _lootTableWeightSum.FindIndex(x => x >= randomWeight);
        return _lootTable[index].Item;
    }
};
