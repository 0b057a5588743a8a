/*
 * Builds a four-slot bonus loadout from the full bonus list, prices each equipped bonus, and turns
 * bonus input into activation attempts. Awake fills the slots from the Equipment indices, OnUpdate
 * reads input only on the owned instance, and the RPC applies a bonus found by id in the whole
 * list, equipped or not.
 */
using PropHunt.UI.Messaging;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PropHunt.Bonuses
{
    public class BonusManager : bl_MonoBehaviour
    {
        [Header("Equipment")]
        public Equipment m_eqipIds;

        [Header("Bonuses List")]
        public List<BonusBase> AllBonuses = new List<BonusBase>();
        [HideInInspector]
        public List<BonusBase> PlayerEquip = new List<BonusBase>() { null, null, null, null };

        protected override void Awake()
        {
            base.Awake();
            MakeEquipment();
        }

        private void MakeEquipment()
        {
            // Each Equipment field is an index into AllBonuses, so the defaults 0, 1, 2, 3 equip
            // the first four bonuses in order; an index past the list's end throws.
            PlayerEquip[0] = AllBonuses[m_eqipIds.first];
            PlayerEquip[1] = AllBonuses[m_eqipIds.second];
            PlayerEquip[2] = AllBonuses[m_eqipIds.third];
            PlayerEquip[3] = AllBonuses[m_eqipIds.fourth];

            //Set price
            foreach(BonusBase bb in PlayerEquip.Where(x => x != null)) {
                // Costs come from the price table keyed by each bonus's own id, not by its slot.
                bb.bonusCost = Globals.priceConfig[bb.bonusId].price;
            }
        }

        public override void OnUpdate()
        {
            if (isMine) { InputControl(); }
        }

        private void InputControl()
        {
            int index = -1;
            if(PropHunt.Input.Input.Bonus(ref index)) {
                // Bonus reports a one-based slot number, so 1 selects PlayerEquip[0] and 4 selects
                // PlayerEquip[3].
                BonusBase bonus = PlayerEquip[index - 1];
                if (bonus == null) { return; }
                if (bonus.canApply) { bonus.ApplyBonus(); }
                else if(bonus.applyError != null) {
                    MessageSystem.AddSystemMessage(bonus.applyError, float.NaN, MessageType.error);
                }
            }
        }

        [PunRPC]
        public void _ApplyBonus(int bonusId, Dictionary<string, string> parameters)
        {
            // An id that no bonus on this player has is ignored.
            AllBonuses.Find(x => x != null && x.bonusId == bonusId)?.ApplyRemote(parameters);
        }

        public void ChangeTo(int eqippedIndex, int allIndex)
        {
            // A bonus already held in any slot is not equipped twice; the call returns with no
            // change.
            if (PlayerEquip.Contains(AllBonuses[allIndex])) { return; }
            PlayerEquip[eqippedIndex] = AllBonuses[allIndex];
        }
        
        public BonusBase GetGunOnListById(int id)
        {
            BonusBase result = null;
            if (AllBonuses.Exists(x => x != null && x.bonusId == id)) {
                result = AllBonuses.Find(x => x != null && x.bonusId == id);
            } else {
               Debug.LogError($"Bonus: {id} has not been added on this player list.");
            }

            return result;
        }

        [System.Serializable]
        public class Equipment
        {
            public int first;
            public int second = 1;
            public int third = 2;
            public int fourth = 3;
        }
    }
}
