/*
 * Walk-related settings for a character: walk and hit animation names, stride length and teleport
 * animation names. Init must run before the animation getters are used. It splits the
 * comma-separated walk names into a list, picks a first walk clip and derives the time needed to
 * cover one meter from the character's scale.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class WalkProperties
{
    Character _character;

    /// <summary>
    /// Comma-separated list, split in Init.
    /// </summary>
    [SerializeField] string _walkAnimationNames = "Walk";
    List<string> _walkAnimationNamesList = new List<string>();

    [SerializeField] string _hitAnimationNames = "Resist_Bullet01";
    List<string> _hitAnimationNamesList = new List<string>();
    /// <summary>
    /// An entry here overrides the random pick for that effect type.
    /// </summary>
    Dictionary<PowerCard.EEffectType, string> _hitAnimationNamesDictionary = new Dictionary<PowerCard.EEffectType, string>();

    [SerializeField] float _distancePerFrame = 0.1875f;
    [HideInInspector]public float _timePerMeterFrame;

    [SerializeField]string _enterTeleportAnimationName = "Die_Fall";
    [SerializeField]string _leaveTeleportAnimationName = "Die_Fall";

    string _currentWalkAnimationName;

    public string WalkAnimationName
    {
        get
        {
            // The int overload of Random.Range excludes its upper bound, so each name has an equal
            // chance.
            return _walkAnimationNamesList[UnityEngine.Random.Range(0, _walkAnimationNamesList.Count)];
        }
    }

    public string HitAnimationName(PowerCard.EEffectType eAmmoType)
    {
        if (_hitAnimationNamesDictionary.ContainsKey(eAmmoType))
        {
            return _hitAnimationNamesDictionary[eAmmoType];
        }
        else
        {
            return _hitAnimationNamesList[UnityEngine.Random.Range(0, _hitAnimationNamesList.Count)];
        }
    }

    void InitHitAnimation()
    {
 
    }

    public float distancePerFrame
    {
        get
        {
            return _distancePerFrame;
        }
    }

    public float timePerMeterFrame
    {
        get
        {
            return _timePerMeterFrame;
        }
    }

    public string EnterTeleportAnimationName
    {
        get
        {
            return _enterTeleportAnimationName;
        }
    }

    public string LeaveTeleportAnimationName
    {
        get
        {
            return _leaveTeleportAnimationName;
        }
    }

    public string CurrentAnimationName
    {
        set
        {
        }
        get
        {
            return _currentWalkAnimationName;
        }
    }

    /// <summary>
    /// Called at the end of each walk cycle to pick a new random clip, which is stored and
    /// returned.
    /// </summary>
    public string HasFinishWalkCycle()
    {
        _currentWalkAnimationName = WalkAnimationName;
        return _currentWalkAnimationName;
    }

    public void Init(Character character)
    {
        _character = character;
        // String to list of strings
        _walkAnimationNamesList.AddRange(_walkAnimationNames.Split(','));
        //Hit Animations
        InitHitAnimation();

        _currentWalkAnimationName = WalkAnimationName;

        float scale = character.transform.localScale.z;
        float framePerSecond = 30.0f;
        // With 0.1875 per frame, scale 1 and 30 frames per second, the character covers 5.625
        // meters per second, so one meter takes about 0.178 seconds.
        _timePerMeterFrame = 1.0f / (distancePerFrame * scale * framePerSecond);
    }
}
