/*
 * Freeze runs only where the local player is on the Delta team and removes itself elsewhere.
 */
using System.Linq;
using UnityEngine;

namespace PropHunt.Bonuses.Effects
{
    public class FreezeEffect : EffectBase, IStopMovementEffect, IStopRotationEffect, IStopShapingEffect
    {
        public override void Play() {
            if(PlayerProperties.GetPlayerTeam(PhotonNetwork.player) == Team.Delta) {
                FreezeEffect[] instances = GetComponents<FreezeEffect>();
                var others = instances.Where(x => x != this);
                if(others.Count() > 0) {
                    // A second freeze does not stack: it overwrites the existing freeze's
                    // remaining time with its own duration.
                    others.First().effectTime = effectTime;
                    Destroy(this);
                }
                else {
                    base.Play();
                }
            }
            else {
                Destroy(this);
            }
        }
    }
}
