/*
 * Serializable data item for a totem built by TotemGen; it has the same fields as TotemCard but
 * its own type enum.
 */
using System;

[Serializable]
public class Totem : LootItem
{

    public enum ETotemType
    {
        STANDARD,
        STRONG,
        ULTRA,
    };

    public Totem()
    {

    }

    public Totem.ETotemType Type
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
