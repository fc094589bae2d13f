/*
 * Builds a Totem from three named stats, in the same way as TotemCardGen.
 */
using System;
using System.Collections.Generic;
using Valbezo.Game;
using UnityEngine;

[Serializable]
public class TotemGen : StatItemGen
{

    public TotemGen()
		:base()
    {
        
    }


    public override void CreateAllStats()
    {
        CreateStat<FixedStat<Totem.ETotemType>>("type");
        CreateStat<FixedStat<int>>("price");
        CreateStat<FixedStat<int>>("upgrade");
    }

    public override LootItem Generate()
    {
        return new Totem()
        {
            Type = ((ISingleStat<Totem.ETotemType>)GetStat("type")).GetValue(),
            Price = ((ISingleStat<int>)GetStat("price")).GetValue(),
            Upgrade = ((ISingleStat<int>)GetStat("upgrade")).GetValue(),
        };
    }

    /// <summary>
    /// Wraps one Generate result, so a LootTable that picks this generator during GenerateList gets
    /// exactly one totem per pick.
    /// </summary>
    public override List<LootItem> GenerateList()
    {
        return new List<LootItem>(1) { Generate() };
    }
};
