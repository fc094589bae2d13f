/*
 * Stores hit effect prefabs and switches a character's visuals by its remaining health ratio. At
 * or below zero it stops the listed particle systems. At or below the threshold it shows the
 * destruction object and plays the particles, and above the threshold it shows the healthy object
 * and stops them. It also picks a death animation name, using one mapped to the effect type when
 * present and otherwise a random name from a list.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class HitProperties
{
    public GameObject hitPrefab;
    public GameObject fatalHitPrefab;

    //HP VISUAL STATE MANAGER
    [SerializeField] public GameObject _healthyState;
    [SerializeField] public GameObject _destructionState;
    [SerializeField] private string _deathAnimationNames = "Death_Bullet,[E_INCENDIARY]Death_Napal_Stand";
    private List<string> _deathAnimationNamesList = new List<string>();
    private Dictionary<PowerCard.EEffectType, string> _deathAnimationNamesDictionary = new Dictionary<PowerCard.EEffectType, string>();
    [SerializeField]
    private List<ParticleSystem> _particlesToLaunch = new List<ParticleSystem>();
    /// <summary>
    /// With 0.5, a ratio of exactly 0.5 counts as damaged and 0.51 as healthy.
    /// </summary>
    [SerializeField] private float _hitPointStateRatio = 0.5f;

    public void MatchState(float currentHitPointRatio)
    {
        // A zero ratio only stops particles; the healthy and destruction objects keep their
        // current state.
        if(currentHitPointRatio <= 0)
        {
            if(_particlesToLaunch.Count > 0)
            {
                foreach (var particleSystem in _particlesToLaunch)
                {
                    particleSystem.Stop();
                }
            }
        }else if (currentHitPointRatio <= _hitPointStateRatio)
        {
            // Both objects must be set before either is toggled.
            if (_healthyState != null && _destructionState != null)
            {
                _healthyState.SetActive(false);
                _destructionState.SetActive(true);
            }
            if (_particlesToLaunch.Count > 0)
            {
                foreach (var particleSystem in _particlesToLaunch)
                {
                    // Play is called each time the ratio is in the damaged band.
                    particleSystem.Play();
                }
            }
        }
        else
        {
            if (_healthyState != null && _destructionState != null)
            {
                _healthyState.SetActive(true);
                _destructionState.SetActive(false);
            }
            if (_particlesToLaunch.Count > 0)
            {
                foreach (var particleSystem in _particlesToLaunch)
                {
                    // An unset entry in the list is logged and skipped in this branch.
                    if (particleSystem == null)
                    {
                        Debug.LogWarning("[Char] ParticlesToLaunch is undefined ! " + ToString());
                        continue;
                    }
                    particleSystem.Stop();
                }
            }
        }
    }

    public string DeathAnimationName(PowerCard.EEffectType eAmmoType)
    {
        // An entry for the effect type takes priority over the random pick.
        if(_deathAnimationNamesDictionary.ContainsKey(eAmmoType))
        {
            return _deathAnimationNamesDictionary[eAmmoType];
        }

        return _deathAnimationNamesList[Random.Range(0, _deathAnimationNamesList.Count)];
    }

    public void Init()
    {

    }
}
