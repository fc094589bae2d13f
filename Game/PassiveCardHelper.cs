/*
 * Sorts passive card effects into three groups: the fire, ice and piercing boosts, food
 * regeneration, and slow. Any other effect matches none of them.
 */
using UnityEngine;

public class PassiveCardHelper
{
    public static bool IsBoost(PassiveCard.EPassiveEffect effectType)
    {
        return effectType == PassiveCard.EPassiveEffect.BURNING_BOOST
            || effectType == PassiveCard.EPassiveEffect.ICE_BOOST
            || effectType == PassiveCard.EPassiveEffect.PIERCING_BOOST;
    }

    public static bool IsRegen(PassiveCard.EPassiveEffect effectType)
    {
        return effectType == PassiveCard.EPassiveEffect.FOOD_REGEN;
    }

    public static bool IsSlow(PassiveCard.EPassiveEffect effectType)
    {
        return effectType == PassiveCard.EPassiveEffect.SLOW;
    }
}
