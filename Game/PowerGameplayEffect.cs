/*
 * Base for effects applied to a Hittable. It carries the damage properties that subclasses pass to
 * the hit.
 */
using UnityEngine;


public abstract class PowerGameplayEffect : MonoBehaviour
{
    public DamageProperties damageProperties;

    public abstract void DoEffect(Hittable objectToAffect, float effectRatio);
}
