/*
 * Walking speed that combines a base value with two multipliers, and reports zero while frozen.
 */
using UnityEngine;
using System;

[Serializable]
public class SpeedProperties
{
    [SerializeField] float _speed = 20.0f;

    bool _frozen = false;
    public bool Frozen
    {
        get
        {
            return _frozen;
        }
        set
        {
            _frozen = value;
        }
    }

    float _landscapeModifier = 1.0f;
    public float LandscapeModifier
    {
        get
        {
            return _landscapeModifier;
        }
        set
        {
            _landscapeModifier = value;
        }
    }

    float _levelDesignModifier = 1.0f;

    public float Speed
    {
        get
        {
            // A base of 20 with a landscape modifier of 0.5 gives 10. _levelDesignModifier is
            // never reassigned here, so it stays 1.
            return _frozen ? 0 : _speed * _landscapeModifier * _levelDesignModifier;
        }
    }
}
