/*
 * Hits the target once with its damage properties and ignores the ratio.
 */
using UnityEngine;

public class PowerDamage : PowerGameplayEffect
{
    public override void DoEffect(Hittable objectToHit, float damageRatio)
    {
        objectToHit.Hit(damageProperties);
    }
}
