/*
 * Holds a power's serialized damage settings: an effect type, a zone type that defaults to local,
 * and an inclusive damage range that Damage samples again on every read.
 */
using UnityEngine;

[System.Serializable]
public class DamageProperties
{
    [SerializeField]
    PowerCard.EEffectType _powerType;
    [SerializeField]
    PowerController.EPowerType _powerZoneType = PowerController.EPowerType.E_LOCAL;

    [SerializeField]
    int _damageMin = 40;
    [SerializeField]
    int _damageMax = 60;

    public int DamageMin
    {
        get { return _damageMin; }
        set { _damageMin = value; }
    }

    public int DamageMax
    {
        get { return _damageMax; }
        set { _damageMax = value; }
    }

    public int Damage
    {
        get
        {
            // Unity's integer Random.Range excludes its upper bound, so the +1 makes _damageMax
            // reachable; with 40 and 60 each read returns any value from 40 to 60, and two reads
            // can differ.
            return UnityEngine.Random.Range(_damageMin, _damageMax + 1);
}
    }

    public PowerCard.EEffectType PowerType
    {
        get { return _powerType; }
        set { _powerType = value; }
    }

    public PowerController.EPowerType PowerZoneType
    {
        get { return _powerZoneType; }
        set { _powerZoneType = value; }
    }
}
