using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Finds what its origin aims at: the nearest component of the set type within _distance and
/// _angle degrees of the origin's forward that passes every filter.
/// </summary>
public class Detector : MonoBehaviour
{
    [SerializeField]
    private float _distance = 50f;
    [SerializeField]
    private float _angle = 10f;

    private Type _type = typeof(Component);
    private Transform _origin;
    private Transform _ignore;
    private Func<Component, bool>[] _filters = new Func<Component, bool>[0];

    /// <summary>
    /// origin: where it looks from (this object when null); ignore: a hierarchy it never finds,
    /// such as the looking player's own.
    /// </summary>
    public void SetUp(Type type, Transform origin = null, Transform ignore = null, Func<Component, bool>[] filters = null)
    {
        _type = type;
        _origin = origin;
        _ignore = ignore;
        _filters = filters ?? new Func<Component, bool>[0];
    }

    public Component AimedProp
    {
        get
        {
            var origin = _origin != null ? _origin : transform;
            var minCos = Mathf.Cos(_angle * Mathf.Deg2Rad);
            return FindObjectsOfType(_type)
                .Cast<Component>()
                .Where(x => _ignore == null || !x.transform.IsChildOf(_ignore))
                .Select(x => new { item = x, offset = x.transform.position - origin.position })
                .Where(x => x.offset.magnitude <= _distance
                            && Vector3.Dot(origin.forward, x.offset.normalized) >= minCos)
                .Where(x => _filters.All(f => f(x.item)))
                .OrderBy(x => x.offset.magnitude)
                .Select(x => x.item)
                .FirstOrDefault();
        }
    }
}
