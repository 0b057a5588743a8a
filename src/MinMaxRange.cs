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
/// Marks a MinMaxRange field with the limits it may be set within in the inspector; nothing
/// reads them here.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class MinMaxRangeAttribute : PropertyAttribute
{
    public MinMaxRangeAttribute(float minLimit, float maxLimit)
    {
    }
}
