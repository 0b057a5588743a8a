using UnityEngine;

/// <summary>
/// The visual effects of a gun.
/// </summary>
public class GunVfx : MonoBehaviour
{
    /// <summary>
    /// The effect of a shot (the muzzle flash).
    /// </summary>
    public ParticleSystem fireEffect;

    /// <summary>
    /// Plays the shot's effect.
    /// </summary>
    public void OnFire()
    {
        fireEffect.Play();
    }
}
