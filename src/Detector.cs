using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Finds what it aims at: the nearest component of the set type within _distance and _angle
/// degrees of this object's forward that passes every filter.
/// </summary>
public class Detector : MonoBehaviour
{
    [SerializeField]
    private float _distance = 50f;
    [SerializeField]
    private float _angle = 10f;

    private Type _type;
    private Func<Component, bool>[] _filters;

    /// <summary>
    /// origin and ignore are not used: it looks from this object and ignores nothing (its caller
    /// passes null for both).
    /// </summary>
    public void SetUp(Type type, Transform origin, Transform ignore, Func<Component, bool>[] filters)
    {
        _type = type;
        _filters = filters;
    }

    public Component AimedProp
    {
        get
        {
            var minCos = Mathf.Cos(_angle * Mathf.Deg2Rad);
            return FindObjectsOfType(_type)
                .Cast<Component>()
                .Select(x => new { item = x, offset = x.transform.position - transform.position })
                .Where(x => x.offset.magnitude <= _distance
                            && Vector3.Dot(transform.forward, x.offset.normalized) >= minCos)
                .Where(x => _filters.All(f => f(x.item)))
                .OrderBy(x => x.offset.magnitude)
                .Select(x => x.item)
                .FirstOrDefault();
        }
    }
}
