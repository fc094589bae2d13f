/*
 * Serializable totem card built by TotemCardGen. This is the totem type PlayerCardManager stores,
 * and its enum values carry an E_ prefix, unlike Totem's.
 */
using System;

[Serializable]
public class TotemCard : LootItem
{

    public enum ETotemType
    {
        E_STANDARD,
        E_STRONG,
        E_ULTRA,
    };

    public TotemCard()
		:base()
    {
        
    }

    public TotemCard.ETotemType Type
    {
        get;
        set;
    }

    public int Price
    {
        get;
        set;
    }

    public int Upgrade
    {
        get;
        set;
    }
};
