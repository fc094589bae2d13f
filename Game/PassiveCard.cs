/*
 * Serializable data item for a passive card made by PassiveCardGen; it reuses PowerCard's rarity
 * enum rather than declaring its own.
 */
using System;

[Serializable]
public class PassiveCard : LootItem
{

    public enum EPassiveEffect
    {
        FOOD_REGEN,
        BURNING_BOOST,
        ICE_BOOST,
        PIERCING_BOOST,
        SLOW,
    };

    public PassiveCard()
		:base()
    {
        
    }

    public int Strength
    {
        get;
        set;
    }

    public PassiveCard.EPassiveEffect PassiveEffect
    {
        get;
        set;
    }

    public PowerCard.ERarity Rarity
    {
        get;
        set;
    }

    /// <summary>
    /// Cards with this flag are removed by PlayerCardManager's unique-use cleanup methods.
    /// </summary>
    public bool UniqueUse
    {
        get;
        set;
    }
};
