/*
 * Builds a TotemCard from three stats that CreateAllStats registers by name. Generate reads each
 * back with the same name and type, so both methods must change together when a stat does.
 */
using System;
using Valbezo.Game;
using UnityEngine;

[Serializable]
public class TotemCardGen : StatItemGen
{

    public TotemCardGen()
		:base()
    {
        
    }


    public override void CreateAllStats()
    {
        CreateStat<FixedStat<TotemCard.ETotemType>>("type");
        CreateStat<FixedStat<int>>("price");
        CreateStat<FixedStat<int>>("upgrade");
    }

    public override LootItem Generate()
    {
        return new TotemCard()
        {
            Type = ((ISingleStat<TotemCard.ETotemType>)GetStat("type")).GetValue(),
            Price = ((ISingleStat<int>)GetStat("price")).GetValue(),
            Upgrade = ((ISingleStat<int>)GetStat("upgrade")).GetValue(),
        };
    }
};
