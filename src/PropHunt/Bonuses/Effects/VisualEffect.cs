/*
 * Spawns a copy of an effect prefab under each listed mesh renderer and removes the copies when
 * disabled, including after their particles finish. EffectBase fills renderers and effectPrefab
 * before calling Play.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PropHunt.Bonuses.Effects
{
    public class VisualEffect : MonoBehaviour
    {
        public GameObject effectPrefab;
        public List<MeshRenderer> renderers = new List<MeshRenderer>();

        private List<GameObject> _effects = new List<GameObject>();

        public void Play() {
            Debug.Log("effect enabled");
            foreach(MeshRenderer mr in renderers) {
                GameObject effect = Instantiate(effectPrefab, mr.transform);
                Debug.Log($"effect spawned: {effect}");
                
                var particlesMesh = effect.GetComponentsInChildren<ParticleSystem>();
                foreach(ParticleSystem ps in particlesMesh) {
                    if(ps.shape.shapeType == ParticleSystemShapeType.MeshRenderer) {
                        // Particle systems that emit from a mesh renderer are pointed at the
                        // renderer they were spawned under; ShapeModule setters write through to
                        // the system, so this local copy works.
                        ParticleSystem.ShapeModule shape = ps.shape;
                        shape.meshRenderer = mr;
                    }
                }

                _effects.Add(effect);
            }
        }

        private void OnDisable() {
            Debug.Log("effect disabled");
            foreach (GameObject effect in _effects) {
                Destroy(effect);
            }
            _effects.Clear();
        }

        public void Fade() {
            StartCoroutine(_Fade());
        }

        private System.Collections.IEnumerator _Fade() {
            List<ParticleSystem> all = new List<ParticleSystem>();
            foreach(GameObject g in _effects) {
                var particles = g.GetComponentsInChildren<ParticleSystem>();
                foreach(ParticleSystem ps in particles) {
                    all.Add(ps);
                    // With looping off, each system finishes its current cycle and stops; with no
                    // spawned effects the wait ends after one frame.
                    ps.loop = false;
                }
            }
            do {
                yield return null;
            }
            while(all.Any(x => x.isPlaying));
            Destroy(this);
        }
    }
}
