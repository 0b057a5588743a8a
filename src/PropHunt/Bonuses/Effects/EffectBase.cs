/*
 * Base for effects that attach visual and audio helper components to the object, then remove
 * themselves when their time runs out or Stop is called. Play starts the helpers and the
 * countdown; disabling the effect asks each helper to fade, and each helper destroys itself once
 * faded.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PropHunt.Bonuses.Effects
{
    public abstract class EffectBase : MonoBehaviour
    {
        public GameObject effectPrefab;
        public AudioClip audioEffect;

        public float effectTime {
            get { return _timer; }
            set { _timer = value; }
        }

        /// <summary>
        /// -1 marks an effect with no time limit; effectTime must be set before Play, because the
        /// countdown checks this value once when it starts.
        /// </summary>
        private float _timer = -1;

        private VisualEffect _visual;
        private AudioEffect _audio;


        public virtual void Play() {
            if (effectPrefab != null) {
                _visual = gameObject.AddComponent<VisualEffect>();
                _visual.effectPrefab = effectPrefab;
                _visual.renderers = new List<MeshRenderer>(GetComponentsInChildren<MeshRenderer>());
                _visual.Play();
            }

            if(audioEffect != null) {
                _audio = gameObject.AddComponent<AudioEffect>();
                _audio.effectSound = audioEffect;
                _audio.Play();
            }
            StartCoroutine(_StopTimer());
        }

        protected virtual void OnDisable() {
            if(_visual != null) {
                _visual.Fade();
            }

            if(_audio != null) {
                _audio.Fade();
            }
        }

        public void Stop() {
            Destroy(this);
        }

        protected IEnumerator _StopTimer() {
            if(_timer == -1) {
                yield break;
            }

            while(_timer > 0) {
                _timer -= Time.deltaTime;
                yield return null;
            }

            Stop();
        }
    }
}
