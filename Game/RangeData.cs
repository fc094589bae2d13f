/*
 * Pairs a range category with its distance; both are set only by the constructor and read through
 * getters, and RangeFeedback reads the distance from StaticGameData.ranges.
 */
using UnityEngine;

public class RangeData
{
    public enum ERange
    {
        E_RANGE_SHORT = 0,
        E_RANGE_LONG,
        E_RANGE_INFINITY
    }

    private ERange _eRange;
    private float _rangeDistance = 100.0f;

    public RangeData(float distance, ERange eRange)
    {
        _rangeDistance  = distance;
        _eRange         = eRange;  
    }

    public float RangeDistance
    {
        get
        {
            return _rangeDistance;
        }
    }

    public ERange Range
    {
        get
        {
            return _eRange;
        }
    }
}
