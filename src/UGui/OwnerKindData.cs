/*
 * Holds one reward entry built from either a gift table row or a network reward info, mapping both
 * sources the same way. The parameterless constructor leaves every field at its default. Both
 * mapping constructors set CharacterExp to null.
 */
using UnityEngine;

namespace UGui
{
    [System.Serializable]
    public class OwnerKindData
    {
    	public E_OwnerKind Kind;
        public int Count;
        public int Id;
        public ZalviMex.NetworkData.CharacterExpData CharacterExp;
        public int EquipRandomQuality;
        public EEquipRandomType EquipRandomType;

        public OwnerKindData() { }
        public OwnerKindData(baseGift inGift)
        {
            Kind = inGift.GiftKind;
            Id = inGift.GiftID;
            Count = inGift.GiftCount;
            CharacterExp = null;
            // Clamps the quality with -1 as the floor, so -5 becomes -1 while -1 and 3 stay
            // unchanged.
            EquipRandomQuality = (inGift.EquipRandomQuality < -1) ? -1 : inGift.EquipRandomQuality;
            // Replaces Random with Normal and copies any other type as is.
            EquipRandomType = (inGift.EquipRandomType == EEquipRandomType.Random) ? EEquipRandomType.Normal : inGift.EquipRandomType;
        }

        public OwnerKindData(ZalviMex.NetworkData.RewardInfo inInfo)
        {
            Kind = inInfo.Kind;
            Id = inInfo.Id;
            // The reward's ChangeValue becomes the count.
            Count = inInfo.ChangeValue;
            CharacterExp = null;
            EquipRandomQuality = (inInfo.EquipRandomQuality < -1) ? -1 : inInfo.EquipRandomQuality;
            EquipRandomType = (inInfo.EquipRandomType == EEquipRandomType.Random) ? EEquipRandomType.Normal : inInfo.EquipRandomType;
        }
    }
}
