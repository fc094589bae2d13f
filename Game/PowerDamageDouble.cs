/*
 * Hits the target twice, first with the base damage properties and then with the second set. The
 * ratio is unused.
 */
using UnityEngine;

public class PowerDamageDouble : PowerGameplayEffect
{
    public DamageProperties damageProperties2;

    public override void DoEffect(Hittable objectToHit, float damageRatio)
    {
        objectToHit.Hit(damageProperties);
        objectToHit.Hit(damageProperties2);
    }
}
