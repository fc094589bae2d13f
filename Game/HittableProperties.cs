/*
 * Tracks a hittable object's current and maximum hit points and its armor type. The hit point
 * setter clamps into 0 through max, lowering the max pulls current down with it, and HitPointRatio
 * divides current by max, so 10 of 20 gives 0.5.
 */
using UnityEngine;

[System.Serializable]
public class HittableProperties
{
    [SerializeField] private int _maxHp = 20;
    [SerializeField] private int _currentHp = 20;
    [SerializeField] private HittableArmorType _armorType = HittableArmorType.E_ANIMAL_LIGHT;

    public int hitPoint 
    { 
        get
        {
            return _currentHp;
        }

        set
        {
            // With a max of 20, setting -5 stores 0 and setting 25 stores 20.
            _currentHp = Mathf.Clamp(value, 0, _maxHp);
        }
    }

    public int maxHitPoint 
    { 
        get
        {
            return _maxHp;
        }
        set 
        { 
            // Raising the max leaves current hit points as they are; only a lower max can change
            // them.
            _maxHp = value;
            if(_currentHp > _maxHp)
            {
                _currentHp = _maxHp;
            }
        }
    }

    public float HitPointRatio
    {
        get 
        { 
            return (float)_currentHp / (float)_maxHp; 
        }
    }

    public HittableArmorType armorType 
    { 
        get
        {
            return _armorType;
        }
    }

    public void ResetHitPoint()
    {
        // Restores full health at the current maximum.
        _currentHp = _maxHp;
    }
}
