/*
 * Registered behaviours get their per-frame calls from one lazily created manager object that
 * survives scene loads; AddItem creates it, RemoveSpecificItem only removes.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Calls OnUpdate, OnFixedUpdate and OnLateUpdate of the registered behaviours each frame, in
/// place of Unity's messages.
/// </summary>
public class bl_UpdateManager : MonoBehaviour
{
    private static bl_UpdateManager _instance;
    private readonly List<bl_MonoBehaviour> _items = new List<bl_MonoBehaviour>();

    public static void AddItem(bl_MonoBehaviour behaviour)
    {
        if (_instance == null)
        {
            _instance = new GameObject("bl_UpdateManager").AddComponent<bl_UpdateManager>();
            DontDestroyOnLoad(_instance.gameObject);
        }
        // Nothing checks for duplicates, so a behaviour added twice gets each call twice per
        // frame.
        _instance._items.Add(behaviour);
    }

    public static void RemoveSpecificItem(bl_MonoBehaviour behaviour)
    {
        if (_instance != null)
        {
            _instance._items.Remove(behaviour);
        }
    }

    private void Update()
    {
        // Iterates a copy so behaviours can add or remove items during their own calls without
        // breaking the loop.
        _items.ToArray().Each(x => x.OnUpdate());
    }

    private void FixedUpdate()
    {
        _items.ToArray().Each(x => x.OnFixedUpdate());
    }

    private void LateUpdate()
    {
        _items.ToArray().Each(x => x.OnLateUpdate());
    }
}
