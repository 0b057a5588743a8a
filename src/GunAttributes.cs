using UnityEngine;
using System;

/// <summary>
/// A marker attribute with no members, usable only on fields.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class GunIDAttribute : PropertyAttribute
{
}

[Serializable]
public class bl_GunInfo
{
    [Header("Info")]
    public GunType Type = GunType.Machinegun;
    public string Name;
    [Header("Settings")]
    [Range(1, 100)] public int Damage; //Damage of weapon
    /// <summary>
    /// Range attributes only limit the Inspector slider. Values set from code are not clamped.
    /// </summary>
    [Range(0.01f, 4)]   public float FireRate = 0.1f; //Frequency of fire
    [Range(0.5f,10)]    public float ReloadTime = 2.5f; //Velocity of reload
    [Range(1,700)]      public int Range; //Max distance that can make any player damage
    [Range(0.01f,5)]    public int Accuracy; //Accuracy of this weapon
    [Header("References")]
    public Sprite GunIcon;
}
/// <summary>
/// Class to save on hashtable and send when apply damage on RPC.
/// </summary>
public class bl_OnDamageInfo
{
    public string mFrom = string.Empty;
    public string mWeapon = string.Empty;
    /// <summary>
    /// These defaults (10 damage, weapon ID 5) apply whenever the sender leaves the fields unset.
    /// </summary>
    public float mDamage = 10;
    public Vector3 mDirection = Vector3.zero;
    public int mWeaponID = 5;
    public bool mHeatShot = false;
    /// <summary>
    /// This stays null until assigned.
    /// </summary>
    public PhotonPlayer mActor;
}

/// <summary>
/// Data of a single entry of the kill feed.
/// </summary>
public class KillFeed
{
    public string Killer;
    public string Killed;
    public string HowKill;
    public bool HeatShot;
    public int GunID;
    /// <summary>
    /// If never assigned, both colors are transparent black.
    /// </summary>
    public Color KillerColor;
    public Color KilledColor;
    public float TimeToShow;
}
