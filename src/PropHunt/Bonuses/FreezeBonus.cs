using System.Collections.Generic;
using PropHunt.Bonuses.Effects;

namespace PropHunt.Bonuses
{
    /// <summary>
    /// Freezes the props: on each client, every player object of Team.Delta gets the effect of
    /// effectId from its EffectsManager.
    /// </summary>
    public class FreezeBonus : BonusBase
    {
        public int effectId;

        public override void ApplyRemote(Dictionary<string, string> parameters) {
            foreach(EffectsManager effects in FindObjectsOfType<EffectsManager>()) {
                PhotonPlayer owner = effects.photonView != null ? effects.photonView.owner : null;
                if(owner != null && PlayerProperties.GetPlayerTeam(owner) == Team.Delta) {
                    // Every client runs this, so the effect is applied here only.
                    effects.SendMessage("_ApplyEffect", effectId);
                }
            }
        }
    }
}
