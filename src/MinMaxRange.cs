using System;
using UnityEngine;

/// <summary>
/// A range of floats set in the inspector, within the limits its MinMaxRange attribute gives.
/// </summary>
[Serializable]
public class MinMaxRange
{
    public float rangeStart;
    public float rangeEnd;

    /// <summary>
    /// A random value between the range's ends.
    /// </summary>
    public float GetRandomValue()
    {
        return UnityEngine.Random.Range(rangeStart, rangeEnd);
    }
}

/// <summary>
/// The limits a MinMaxRange field may be set within.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class MinMaxRangeAttribute : PropertyAttribute
{
    public readonly float minLimit;
    public readonly float maxLimit;

    public MinMaxRangeAttribute(float minLimit, float maxLimit)
    {
        this.minLimit = minLimit;
        this.maxLimit = maxLimit;
    }
}
