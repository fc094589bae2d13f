/*
 * Turns a passive boost card into a damage multiplier for one power effect. Init reads the boost
 * percentage from the card manager and maps the card's effect to fire, ice or piercing. Activate
 * and Desactivate add and remove that share in PowerController's static per-type factor and count
 * tables, then raise static events.
 */
using UnityEngine;

public class PassiveBoostController : PassiveCardController
{
    public delegate void PassiveBoostActivaltion(PowerCard.EEffectType effectToBoost);
    public static event PassiveBoostActivaltion OnActivate;
    public static event PassiveBoostActivaltion OnDeactivate;

    PowerCard.EEffectType _effectToBoost;
    float _boost;

    override public void Init()
    {
        base.Init();

        _boost = Manager.GetBoost(Card.PassiveEffect, Card.Strength, Card.Rarity);

        // Any effect other than the three boosts leaves _effectToBoost at its default enum value.
        switch (Card.PassiveEffect)
        {
            case PassiveCard.EPassiveEffect.BURNING_BOOST:
                _effectToBoost = PowerCard.EEffectType.FIRE;
                break;
            case PassiveCard.EPassiveEffect.ICE_BOOST:
                _effectToBoost = PowerCard.EEffectType.ICE;
                break;
            case PassiveCard.EPassiveEffect.PIERCING_BOOST:
                _effectToBoost = PowerCard.EEffectType.PIERCING;
                break;
        }
    }

    override public void Activate()
    {
        IncreaseDamageBoost(_boost);

        if (OnActivate != null)
            OnActivate(_effectToBoost);
    }

    override public void Desactivate()
    {
        DecreaseDamageBoost(_boost);

        if (OnDeactivate != null)
            OnDeactivate(_effectToBoost);
    }

    void IncreaseDamageBoost(float percent)
    {
        percent = Mathf.Clamp(percent, 0, 100f);

        // A 25 percent boost adds 0.25 to the type's factor; the clamp limits one card's
        // contribution to between 0 and +1.
        PowerController.BoostFactorsByType[_effectToBoost] += percent / 100;
        PowerController.BoostNumberByType[_effectToBoost]++;
    }

    void DecreaseDamageBoost(float percent)
    {
        PowerController.BoostFactorsByType[_effectToBoost] -= Mathf.Clamp(percent, 0, 100f) / 100;
        PowerController.BoostNumberByType[_effectToBoost]--;
        // Once no boost of the type remains, the factor is set back to exactly 1, which discards
        // any floating-point residue left by the subtractions.
        if (PowerController.BoostNumberByType[_effectToBoost] <= 0)
        {
            PowerController.BoostFactorsByType[_effectToBoost] = 1;
        }
    }
}
