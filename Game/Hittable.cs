/*
 * Base for anything that can take damage. It holds hit points through HittableProperties and turns
 * an incoming DamageProperties into a hit point loss, scaled by cover, armor type and, for
 * characters, forest terrain. Hit, Heal, Resurect and Kill each change hit points, call the
 * matching virtual Specific hook that subclasses override, then raise HitPointHasChanged. Deaths
 * also raise a static event shared by all hittables and a per-instance one. Being alive simply
 * means having hit points above zero.
 */
using UnityEngine;
using System;

public abstract class Hittable : MonoBehaviour
{

    [Serializable]
    public class ScoreProperties
    {
        public bool participateInScore = true;
        public int numberOfPoint = 10;
    }

    private bool _covered = false;

    public HittableProperties hitPointProperties;
    public ScoreProperties scoreProperties;
    [SerializeField]
    protected int _forestPercentageDamageMalus = 0;

    [HideInInspector]
    public bool takesDamage = true;

    private void Awake()
    {
        hitPointProperties.ResetHitPoint();
    }


    /// <summary>
    /// Cover scales damage by StaticGameData.coverDamageRatio except for fire, which ignores cover;
    /// with no info the cover ratio still applies.
    /// </summary>
    protected float CoverRatio(DamageProperties info)
    {
        if (_covered)
        {
            if (info == null || info.PowerType != PowerCard.EEffectType.FIRE)
            {
                return StaticGameData.coverDamageRatio;
            }
        }
        return 1;
    }

    protected float ArmorDamageTypeRatio(DamageProperties info)
    {
        if (info == null)
        {
            Debug.LogError("Hittable : null HitterInfo!");
            return 1.0f;
        }
        // The table is indexed by the target's armor type, then the attack's effect type, both
        // cast to int, so the order of the enums must match the table layout.
        return StaticGameData.damageRatioPerArmorDamageType[ (int)hitPointProperties.armorType , (int) info.PowerType];
    }

    public delegate void onHitPointChangedCallback(Hittable obj);
    public event onHitPointChangedCallback HitPointHasChanged;

    public static event Action<Hittable> onHittableDiedGlobalEvent;
    public event Action<Hittable> onHittableDiedEvent;

    /// <summary>
    /// Dead targets are ignored on entry, so a death reached through Hit raises the died event
    /// once.
    /// </summary>
    public void Hit(DamageProperties info)
    {
        if(!IsAlive)
        {
            return;
        }
        // When takesDamage is false, the hit still reaches SpecificHit and HitPointHasChanged,
        // only without any hit point loss.
        if (takesDamage)
        {

            int damage = info.Damage;
            // Damage is truncated to int after both ratios: 50 damage with a cover ratio of 0.5
            // and an armor ratio of 1.2 gives 30.
            damage = (int)(damage * CoverRatio(info) * ArmorDamageTypeRatio(info));

            if (this is Character)
            {
                Character c = this as Character;
                if (c.CurrentGridCell != null
                    && c.CurrentGridCell.CellTerrainType == Assets.CavemanWars.Scripts.TowerDefence.Player.Grid.TerrainType.eForest)
                {
                    // Integer math: 30 damage with a 20 percent malus removes 600 / 100 = 6,
                    // leaving 24.
                    damage -= (damage * _forestPercentageDamageMalus) / 100; // reduce damage
                    c.InForest = true;
                }
            }

            hitPointProperties.hitPoint -= damage;
        }

        // Checked again because the subtraction above may have taken hit points to zero or below.
        if (!IsAlive)  // ISA changed after hit point decrease
        {
            RaiseOnHittableDiedEvent();

            SpecificDeath(info);
        }
        else
        {
            SpecificHit(info);
        }

        if(HitPointHasChanged != null)
        {
            HitPointHasChanged(this);
        }
    }

    public void Heal(int amount)
    {
        if (!IsAlive)
        {
            return;
        }

        // The amount is added as given; nothing here limits it to maxHitPoint.
        hitPointProperties.hitPoint += amount;

        SpecificHeal();

        if (HitPointHasChanged != null)
        {
            HitPointHasChanged(this);
        }
    }

    /// <summary>
    /// Only dead hittables can be resurrected. Hit points may be below zero, so -5 plus 3 leaves -2
    /// and the target stays dead, while SpecificResurrect still runs.
    /// </summary>
    public void Resurect(int amount)
    {
        if (IsAlive)
        {
            Debug.LogError("Attempt to resurect an alive hittable.");
            return;
        }
        hitPointProperties.hitPoint += amount;

        SpecificResurrect();

        if (HitPointHasChanged != null)
        {
            HitPointHasChanged(this);
        }
    }

    /// <summary>
    /// The ratio applies to maxHitPoint: 200 with 0.25 adds 50 to whatever hit points remain at or
    /// below 0.
    /// </summary>
    public void ResurectWithRatio(float maxHpRatio)
    {
        Resurect((int)(hitPointProperties.maxHitPoint * maxHpRatio));
    }


    /// <summary>
    /// Has no alive check, so the died events and SpecificDeath run on every call.
    /// </summary>
    public void Kill(DamageProperties info)
    {
        hitPointProperties.hitPoint = 0;

        RaiseOnHittableDiedEvent();

        SpecificDeath(info);


        if (HitPointHasChanged != null)
        {
            HitPointHasChanged(this);
        }
    }

    public bool IsAlive
    {
        get
        {
            return (hitPointProperties.hitPoint > 0);
        }
    }

    public bool Covered
    {
        get { return _covered; }
        set { _covered = value; }
    }

    public virtual void SpecificHit(DamageProperties info)
    {
    }

    public virtual void SpecificDeath(DamageProperties info)
    {
    }

    public virtual void SpecificHeal()
    {
    }

    public virtual void SpecificResurrect()
    {
    }

    /// <summary>
    /// Global listeners run before the instance's own listeners.
    /// </summary>
    private void RaiseOnHittableDiedEvent()
    {
        if (onHittableDiedGlobalEvent != null)
        {
            onHittableDiedGlobalEvent(this);
        }

        if (onHittableDiedEvent != null)
        {
            onHittableDiedEvent(this);
        }
    }
}
