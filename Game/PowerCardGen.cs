/*
 * Builds a PowerCard from seven stats that CreateAllStats registers by name and type, and that
 * Generate reads back through ISingleStat casts.
 */
using Valbezo.Game;
using UnityEngine;
using System;

[Serializable]
public class PowerCardGen : StatItemGen
{

    public PowerCardGen()
		:base()
    {
        
    }

    public override void CreateAllStats()
    {
        CreateStat<FixedStat<PowerCard.ERarity>>("rarity");
        CreateStat<FixedStat<PowerCard.EProjectileType>>("projectileType");
        CreateStat<FixedStat<PowerCard.EEffectType>>("effectType");
        CreateStat<FixedStat<int>>("strength");
        CreateStat<FixedStat<int>>("damage");
        CreateStat<FixedStat<float>>("cooldownGlobal");
        CreateStat<FixedStat<bool>>("uniqueUse");
    }

    /// <summary>
    /// Each stat is read with the same name and type argument it was registered with. Renaming or
    /// retyping one means editing both methods, or the lookup and cast here no longer match. Every
    /// call returns a new card.
    /// </summary>
    public override LootItem Generate()
    {
        return new PowerCard()
        {
            Rarity = ((ISingleStat<PowerCard.ERarity>)GetStat("rarity")).GetValue(),
            ProjectileType = ((ISingleStat<PowerCard.EProjectileType>)GetStat("projectileType")).GetValue(),
            EffectType = ((ISingleStat<PowerCard.EEffectType>)GetStat("effectType")).GetValue(),
            Strength = ((ISingleStat<int>)GetStat("strength")).GetValue(),
            Damage = ((ISingleStat<int>)GetStat("damage")).GetValue(),
            CooldownGlobal = ((ISingleStat<float>)GetStat("cooldownGlobal")).GetValue(),
            UniqueUse = ((ISingleStat<bool>)GetStat("uniqueUse")).GetValue(),
        };
    }
};
