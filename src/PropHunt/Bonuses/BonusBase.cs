using System.Collections.Generic;
using UnityEngine;

namespace PropHunt.Bonuses
{
    /// <summary>
    /// A bonus the local player buys: applying it takes its cost from the player's money and
    /// sends it to every client through the BonusManager's PhotonView, where ApplyRemote does its
    /// work. It sits on the BonusManager's object or below it.
    /// </summary>
    public abstract class BonusBase : MonoBehaviour
    {
        public const string NOT_ENOUGH_MONEY = "Not enough money";

        public int bonusId;
        public int bonusCost;

        /// <summary>
        /// The player can pay the cost.
        /// </summary>
        public bool canApply => PlayerInfo.Instance.money >= bonusCost;

        /// <summary>
        /// Why the bonus cannot be applied, or null when it can.
        /// </summary>
        public string applyError => canApply ? null : NOT_ENOUGH_MONEY;

        public void ApplyBonus() {
            PlayerInfo.Instance.money -= bonusCost;
            PhotonView.Get(GetComponentInParent<BonusManager>()).RPC("_ApplyBonus", PhotonTargets.All, bonusId, new Dictionary<string, string>());
        }

        /// <summary>
        /// Applies the bonus on this client, with the parameters it was sent with.
        /// </summary>
        public abstract void ApplyRemote(Dictionary<string, string> parameters);
    }
}
