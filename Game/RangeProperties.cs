/*
 * Looks up a range distance by enum in the shared range table and tests plain or squared distances
 * against it.
 */
using UnityEngine;

[System.Serializable]
public class RangeProperties
{
    public RangeData.ERange eRange;

    public float range
    {
        get { return StaticGameData.ranges[(int) eRange].RangeDistance; }
    }

    public bool IsOutOfRange(float distance)
    {
        return distance > range;
    }

    public bool IsOutOfSqrRange(float sqrDistance)
    {
        float range = this.range;
        return sqrDistance > range * range;
    }
}
