/*
 * Plays a weapon's sounds through one AudioSource: the take sound on each enable, the fire and
 * dry-fire clips, and reload clips timed by coroutines. Firing picks spread and pitch from the
 * inspector ranges. A reload either stretches one clip to the reload time or chains up to three
 * clips. A delayed-fire variant follows the shot with ReloadSound3. Pitch stays as the last call
 * set it, so calls that do not set it inherit it.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Script that handle the audioclips when you fire,reload...weapon
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class GunSounds : MonoBehaviour
{
    public bool SoundReloadByAnim = false;
    public bool SplitReloadSound = false;
    public AudioClip TakeSound;
    public AudioClip FireSound;
    public AudioClip DryFireSound;
    public AudioClip ReloadSound;
    public AudioClip ReloadSound2;
    public AudioClip ReloadSound3;
    public AudioSource DelaySource = null;

	[MinMaxRange(1.0f,1.5f)]
    public MinMaxRange spreadRange;
	[MinMaxRange(1.0f,1.05f)]
    public MinMaxRange pitchRange;
    AudioSource Source;
	void Awake ()
    {
        Source = GetComponent<AudioSource>();
	}
    void OnEnable()
    {
        // Each enable of the weapon replays its take sound.
        Source.clip = TakeSound;
        Source.Play();
    }
    public void OnSwitchFireType()
    {
        if(Source != null && Source.enabled)
        {
            Source.clip = ReloadSound;
            Source.Play();
        }
    }
    /// <summary>
    /// Play the firesounds
    /// </summary>
    public void OnFire(bool pitch = true)
    {
        if (FireSound)
        {
            Source.clip = FireSound;
            Source.spread = spreadRange.GetRandomValue();
            // Passing false plays the shot at normal pitch instead of a random one.
            Source.pitch = (pitch) ? pitchRange.GetRandomValue() : 1;
            Source.Play();
        }
    }
    public void OnCannotFire()
    {
        if(DryFireSound != null)
        {
            Source.clip = DryFireSound;
            Source.Play();
        }
    }
    public void OnReload(float t_time, int t_repeat = 0)
    {
        StartCoroutine(_ReloadSound(t_time, t_repeat));
    }

    IEnumerator _ReloadSound(float t_time,int t_repeat =0)
    {
        if (!SplitReloadSound)
        {
            if (ReloadSound != null)
            {
                Source.clip = ReloadSound;
                // Pitch stretches the clip to the reload time: a 2 s clip over a 1 s reload plays
                // at pitch 2.
                Source.pitch = ReloadSound.length / t_time;
                Source.Play();
                yield return new WaitForSeconds(t_time);
            }
        }
        else
        {
            if (ReloadSound != null)
            {
                // The first clip starts at once, at whatever pitch the previous sound left.
                Source.clip = ReloadSound;
                Source.Play();
            }
            if (ReloadSound2 != null)
            {
                if(t_repeat > 0)
                { 
                    for (int i = 0; i < t_repeat; i++)
                    {
                        // Shells are spaced evenly plus a small gap: t_time 1 with 4 repeats plays
                        // four clips 0.275 s apart, 1.1 s in all.
                        yield return new WaitForSeconds(t_time / t_repeat + 0.025f);
                        Source.clip = ReloadSound2;
                        Source.Play();
                    }
                }
                else
                {
                    yield return new WaitForSeconds(t_time);
                    Source.clip = ReloadSound2;
                    Source.Play();
                }
            }
            if (ReloadSound3 != null)
            {
                // The third clip waits a further full t_time after the second stage has finished.
                yield return new WaitForSeconds(t_time);
                Source.clip = ReloadSound3;
                Source.Play();
            }
            // The final wait delays the coroutine's end by 0.65 s.
            yield return new WaitForSeconds(0.65f);
        }
    }

    public void OnFireWithDelay(float delay)
    {
        StartCoroutine(_FireWithDelay(delay));
    }

    IEnumerator _FireWithDelay(float delay)
    {
        Source.clip = FireSound;
        // Mixing integer and float arguments selects the float overload, so spread is a random
        // float between 1 and 1.5.
        Source.spread = Random.Range(1,1.5f);
        Source.pitch = 1;
        Source.Play();
        yield return new WaitForSeconds(delay);
        // Without a separate DelaySource, the follow-up clip cuts off the fire sound on the main
        // source.
        if (DelaySource != null)
        {
            DelaySource.clip = ReloadSound3;
            DelaySource.Play();
        }
        else {
            Source.clip = ReloadSound3;
            Source.Play();
        }
    }
}
