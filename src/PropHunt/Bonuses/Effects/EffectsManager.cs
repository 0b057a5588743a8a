/*
 * Network call that copies the effect stored under an id onto this object as a new component of
 * the same type and runs it for five seconds.
 */
using UnityEngine;

namespace PropHunt.Bonuses.Effects
{
    public class EffectsManager : bl_MonoBehaviour
    {
        [SerializeField] EffectsDictionary _effects = null;

        [PunRPC]
        private void _ApplyEffect(int id) {
            EffectBase source = _effects[id].GetComponent<EffectBase>();
            EffectBase compo = gameObject.AddComponent(source.GetType()) as EffectBase;
            compo.effectPrefab = source.effectPrefab;
            compo.audioEffect = source.audioEffect;

            compo.effectTime = 5;
            compo.Play();
        }
    }
}
