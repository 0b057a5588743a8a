using UnityEngine;

/// <summary>
/// The gun others see on a player's body; it plays the sounds and effects of the player's own
/// first-person gun.
/// </summary>
public class bl_NetworkGun : MonoBehaviour
{
    /// <summary>
    /// The first-person gun this one stands for (with its GunSounds and GunVfx).
    /// </summary>
    public GameObject LocalGun;
}
