/*
 * Abstract ScriptableObject contract for loot generators that produce one item or a list per call.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class LootItemGen : ScriptableObject
{
    public abstract bool IsSpecific();

    public abstract LootItem Generate();

    public abstract List<LootItem> GenerateList();
};
