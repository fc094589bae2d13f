/*
 * Abstract, serializable base of every item a generator returns; it holds no data.
 */
using Valbezo.Game;
using UnityEngine;
using System;


[Serializable]
public abstract class LootItem
{

    protected LootItem()
    {
        
    }
};
