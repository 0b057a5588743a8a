/*
 * Plays a looping clip on a separately created object and removes that object when this component
 * is disabled, including after a fade.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PropHunt.Bonuses.Effects
{
    public class AudioEffect : MonoBehaviour
    {
        public AudioClip effectSound;

        private AudioSource _audio;

        public void Play() {
            Debug.Log("effect enabled");
            GameObject avgo = new GameObject("audio effect");
            _audio = avgo.AddComponent<AudioSource>();
            _audio.clip = effectSound;
            _audio.loop = true;
            _audio.Play();
        }

        private void OnDisable() {
            Debug.Log("effect disabled");
            Destroy(_audio.gameObject);
        }

        public void Fade() {
            StartCoroutine(_Fade());
        }

        private IEnumerator _Fade() {
            do {
                yield return null;
                // Volume drops 0.05 per frame, so full volume reaches zero in about 20 frames;
                // destroying this component then runs OnDisable.
                _audio.volume -= 0.05f;
            } while(_audio.volume > 0);
            Destroy(this);
        }
    }
}
