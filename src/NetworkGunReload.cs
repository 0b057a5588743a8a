/*
 * Animator state behaviour that loops a reload sound on the networked gun's AudioSource for as
 * long as the reload state plays. The clip is m_clip if set; otherwise it is the local gun's
 * ReloadSound2 for split reloads, or else its ReloadSound. Pitch follows the state's speed
 * multiplier, so the sound keeps pace with the animation.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class NetworkGunReload : StateMachineBehaviour
{
    public AudioClip m_clip;
    private AudioSource _source;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        var gun = animator.GetComponentInChildren<bl_NetworkGun>();
        var localGun = gun.LocalGun;
        _source = gun.GetComponent<AudioSource>();
        var sounds = localGun.GetComponent<GunSounds>();
        AudioClip clip;
        if (m_clip)
        {
            clip = m_clip;
        }
        else
        {
            if (sounds.SplitReloadSound)
            {
                clip = sounds.ReloadSound2;
            }
            else
            {
                clip = sounds.ReloadSound;
            }
        }

        _source.pitch = stateInfo.speedMultiplier;
        _source.loop = true;
        _source.clip = clip;
        _source.Play();
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        _source.Stop();
        // Looping is switched back off so later one-shot sounds on the shared source do not
        // repeat.
        _source.loop = false;
        _source = null;
    }
}
