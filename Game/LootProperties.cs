/*
 * Pairs a crate pattern with a loot chance percentage; the empty constructor leaves the pattern
 * null and the chance at zero.
 */
using UnityEngine;

[System.Serializable]
public class LootProperties
{
    public CratePattern cratePattern;
    public float lootChancePercentage;

    public LootProperties(CratePattern cratePattern, float lootChancePercentage)
    {
        this.cratePattern = cratePattern;
        this.lootChancePercentage = lootChancePercentage;
    }

    public LootProperties()
    {
    }
}
