/*
 * Serializable data item describing a power card, filled in by PowerCardGen. Its ERarity enum also
 * serves passive cards.
 */
using System;

[Serializable]
public class PowerCard : LootItem
{
    public enum ERarity
    {
        STANDARD_1,
        STANDARD_2,
        STANDARD_3,
        ELITE,
        E_NONE,
    }

    public enum EProjectileType
    {
        ROCK,
        CLUB,
    }

    public enum EEffectType
    {
        FIRE,
        ICE,
        PIERCING,
    }

    public PowerCard()
		:base()
    {
        
    }

    public PowerCard.ERarity Rarity
    {
        get;
        set;
    }

    public PowerCard.EProjectileType ProjectileType
    {
        get;
        set;
    }

    public PowerCard.EEffectType EffectType
    {
        get;
        set;
    }

    public int Strength
    {
        get;
        set;
    }

    public int Damage
    {
        get;
        set;
    }

    public float CooldownGlobal
    {
        get;
        set;
    }

    /// <summary>
    /// Unique-use cards are removed by PlayerCardManager's cleanup methods.
    /// </summary>
    public bool UniqueUse
    {
        get;
        set;
    }
};
