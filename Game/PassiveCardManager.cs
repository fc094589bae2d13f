/*
 * Turns inspector-set tables into lookups by card strength and scales the results by rarity. Awake
 * builds a boost table per effect, a food regen table and a slow table, then registers the manager
 * in CavemenSingleton. GetBoost, GetFoodRegen and GetSlow look up a strength and apply a rarity
 * percentage taken from a separate list. A missing entry logs a warning and returns zeros instead
 * of throwing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PassiveCardManager : MonoBehaviour
{
    [SerializeField]
    List<BoostTypeAssociation> _passiveBoosts;
    [SerializeField]
    List<FoodRegenAssociation> _foodRegen;
    [SerializeField]
    List<SlowStrengthAssociation> _slow;

    /// <summary>
    /// Boost values keyed first by effect, then by strength.
    /// </summary>
    Dictionary<PassiveCard.EPassiveEffect, Dictionary<int, float>> _boostsByPassiveEffect;
    /// <summary>
    /// Per strength: heal amount as Key and interval as Value.
    /// </summary>
    Dictionary<int, KeyValuePair<int, float>> _foodRegensByStrength;
    /// <summary>
    /// Per strength: turns to lock as Key and chance percent as Value.
    /// </summary>
    Dictionary<int, KeyValuePair<int, int>> _slowByStrength;

    /// <summary>
    /// Percentages indexed by the rarity enum value; 100 leaves a value unchanged.
    /// </summary>
    [SerializeField]
    List<float> _rarityBoostPercentage;
    [SerializeField]
    List<float> _raritySlowPercentage;
    [SerializeField]
    List<float> _rarityFoodRegenPercentage;

    void Awake()
    {
        _boostsByPassiveEffect = new Dictionary<PassiveCard.EPassiveEffect, Dictionary<int, float>>();

        foreach (var bt in _passiveBoosts)
        {
            Dictionary<int, float> dict = new Dictionary<int, float>();

            foreach (var bl in bt.Boosts)
            {
                // Dictionary.Add throws on a repeated key, so each strength, and each effect in
                // the boost list, must appear only once in its inspector list.
                dict.Add(bl.Strength, bl.Boost);
            }

            _boostsByPassiveEffect.Add(bt.Effect, dict);
        }

        _foodRegensByStrength = new Dictionary<int, KeyValuePair<int, float>>();
        foreach (var fr in _foodRegen)
        {
            var value = new KeyValuePair<int, float>(fr.HPRegen, fr.DeltaTime);
            _foodRegensByStrength.Add(fr.Strength, value);
        }

        _slowByStrength = new Dictionary<int, KeyValuePair<int, int>>();
        foreach (var sl in _slow)
        {
            var value = new KeyValuePair<int, int>(sl.NbTurnsToLock, sl.PercentWeight);
            _slowByStrength.Add(sl.Strength, value);
        }

        // Registration comes after the tables are built, so callers reaching the manager through
        // the singleton find them complete.
        CavemenSingleton.PassiveCardManager = this;
    }

    float GetRarityModifier(PowerCard.ERarity rarity, List<float> list)
    {
        // An empty list means no rarity scaling.
        if (list.Count == 0)
            return 1;

        int index = (int)rarity;
        // Rarities past the end of the list reuse its last entry: with three entries, rarity index
        // 5 reads list[2].
        if (index >= list.Count) index = list.Count - 1;

        return list[index] / 100f;
    }

    public KeyValuePair<int, int> GetSlow(int strength, PowerCard.ERarity rarity)
    {
        if (!_slowByStrength.ContainsKey(strength))
        {
            Debug.LogWarning("[PassiveCardManager] There is not any slow configuration for the requested strength : " + strength);
            return new KeyValuePair<int, int>(0, 0);
        }

        float rarityModifier = GetRarityModifier(rarity, _raritySlowPercentage);
        KeyValuePair<int, int> baseSlow = _slowByStrength[strength];
        // Only the chance is scaled, then truncated: 30 percent with a 150 modifier gives 45. The
        // turn count is returned unchanged.
        int baseNbTurns = (int)(baseSlow.Value * rarityModifier);

        return new KeyValuePair<int, int>(baseSlow.Key, baseNbTurns);
    }

    public float GetBoost(PassiveCard.EPassiveEffect effect, int strength, PowerCard.ERarity rarity)
    {
        if (!_boostsByPassiveEffect.ContainsKey(effect) || !_boostsByPassiveEffect[effect].ContainsKey(strength))
        {
            Debug.LogWarning("[PassiveCardManager] There is no power effect boost for the effect " + effect + " or the strenght does not exists");
            return 0;
        }

        float rarityModifier = GetRarityModifier(rarity, _rarityBoostPercentage);

        // A boost of 20 with a 150 percent rarity entry returns 30.
        return _boostsByPassiveEffect[effect][strength] * rarityModifier;
    }

    public KeyValuePair<int, float> GetFoodRegen(int strength, PowerCard.ERarity rarity)
    {
        if (!_foodRegensByStrength.ContainsKey(strength))
        {
            Debug.LogWarning("[PassiveCardManager] There is no food regen configuration for the requested strength : " + strength);
            return new KeyValuePair<int, float>(0, 0);
        }

        float rarityModifier = GetRarityModifier(rarity, _rarityFoodRegenPercentage);
        KeyValuePair<int, float> baseFoodRegen = _foodRegensByStrength[strength];
        // The heal amount is scaled and truncated (15 at 110 percent gives 16), while the interval
        // is returned as configured.
        int finalHPRegen = (int)(baseFoodRegen.Key * rarityModifier);

        return new KeyValuePair<int, float>(finalHPRegen, baseFoodRegen.Value);
    }

    /// <summary>
    /// Inspector row holding one strength's heal amount and interval.
    /// </summary>
    [System.Serializable]
    public class FoodRegenAssociation
    {
        [SerializeField]
        float _deltaTime;
        [SerializeField]
        int _hpRegen;
        [SerializeField]
        int _strength;

        public float DeltaTime
        {
            get
            {
                return _deltaTime;
            }
        }

        public int HPRegen
        {
            get
            {
                return _hpRegen;
            }
        }

        public int Strength
        {
            get
            {
                return _strength;
            }
        }
    }

    /// <summary>
    /// Inspector row holding one strength's boost value.
    /// </summary>
    [System.Serializable]
    public class BoostLevelAssociation
    {
        [SerializeField]
        float _boost;
        [SerializeField]
        int _strength;

        public float Boost
        {
            get
            {
                return _boost;
            }
        }

        public int Strength
        {
            get
            {
                return _strength;
            }
        }
    }

    /// <summary>
    /// Inspector row grouping boost levels under one effect.
    /// </summary>
    [System.Serializable]
    public class BoostTypeAssociation
    {
        [SerializeField]
        List<BoostLevelAssociation> _boosts;
        [SerializeField]
        PassiveCard.EPassiveEffect _effect;
        
        public List<BoostLevelAssociation> Boosts
        {
            get
            {
                return _boosts;
            }
        }

        public PassiveCard.EPassiveEffect Effect
        {
            get
            {
                return _effect;
            }
        }
    }

    /// <summary>
    /// Inspector row holding one strength's lock turns and chance.
    /// </summary>
    [System.Serializable]
    public class SlowStrengthAssociation
    {
        [SerializeField]
        int _strength;
        [SerializeField]
        int _nbTurnsToLock;
        [SerializeField]
        int _percentWeight;

        public int Strength
        {
            get
            {
                return _strength;
            }
        }

        public int NbTurnsToLock
        {
            get
            {
                return _nbTurnsToLock;
            }
        }

        public int PercentWeight
        {
            get
            {
                return _percentWeight;
            }
        }
    }
}
