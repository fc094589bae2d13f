/*
 * Builds a PassiveCard from four stats that CreateAllStats registers by name and Generate reads
 * back.
 */
using Valbezo.Game;
using UnityEngine;
using System;

[Serializable]
public class PassiveCardGen : StatItemGen
{

    public PassiveCardGen()
		:base()
    {
        
    }

    public override void CreateAllStats()
    {
        CreateStat<FixedStat<int>>("strength");
        CreateStat<FixedStat<PassiveCard.EPassiveEffect>>("passiveEffect");
        CreateStat<FixedStat<PowerCard.ERarity>>("rarity");
        CreateStat<FixedStat<bool>>("uniqueUse");
    }

    /// <summary>
    /// Each name and type argument here must match its registration in CreateAllStats, so renaming
    /// or retyping a stat means editing both methods. Unlike the token generators, this one never
    /// returns null.
    /// </summary>
    public override LootItem Generate()
    {
        return new PassiveCard()
        {
            Strength = ((ISingleStat<int>)GetStat("strength")).GetValue(),
            PassiveEffect = ((ISingleStat<PassiveCard.EPassiveEffect>)GetStat("passiveEffect")).GetValue(),
            Rarity = ((ISingleStat<PowerCard.ERarity>)GetStat("rarity")).GetValue(),
            UniqueUse = ((ISingleStat<bool>)GetStat("uniqueUse")).GetValue(),
        };
    }
};
