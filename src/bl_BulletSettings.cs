using UnityEngine;
/// <summary>
/// Class that contain all setting required
/// for wordlrayInstanciate bullet with Photon.
/// </summary>
public class bl_BulletSettings
{
    public string WeaponName; //Name of weapon that fire
    public float Damage; //The damage to give
    public Vector3 Position; //Position for instanciate bullet
    public float ImpactForce; //The impact force to aply
    public float MaxSpread; //The max spread of the weapon
    public float Spread; //The actual Spread of weapon
    public float Speed; //The velocity of bullet
    /// <summary>
    /// Only LifeTime has a default. Every other field stays zero, null or false until the sender
    /// fills it in.
    /// </summary>
    public float LifeTime = 1.5f; //The life time of the bullet
    public int WeaponID; //ID to know from which weapon was hitted the player
    public bool isNetwork; //if this is a bullet of player network or not
    public bl_PlayerDamageManager PlayerHealth; //Reference to the health of player that get shot.
}
