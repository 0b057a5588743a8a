/*
 * Animator state behaviour that, on entering its state, calls OnFire on the GunVfx of the local
 * gun linked to the networked gun found under the animator.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class NetworkGunShotVfx : StateMachineBehaviour
{
    public AudioClip m_clip;
    private AudioSource _source;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        var gun = animator.GetComponentInChildren<bl_NetworkGun>();
        var localGun = gun.LocalGun;
        var vfx = localGun.GetComponent<GunVfx>();
        vfx.OnFire();
    }
}
