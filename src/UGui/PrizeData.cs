using ZalviMex.NetworkData;

namespace UGui
{
    /// <summary>
    /// One prize a PrizeIcon shows: its kind, the id of the thing given and how many. An Exp prize
    /// names the character (ID) and may carry the character's exp change (CharacterExp).
    /// </summary>
    public class PrizeData
    {
        public E_OwnerKind eKind;

        public int ID;

        public int Count;

        /// <summary>The exp change of the character of an Exp prize; null when not known.</summary>
        public CharacterExpData CharacterExp;

        public PrizeData() { }

        public PrizeData(E_OwnerKind inKind, int inId, int inCount)
        {
            eKind = inKind;
            ID = inId;
            Count = inCount;
        }

        /// <summary>A reward the server gave; its count is the amount changed.</summary>
        public PrizeData(RewardInfo inInfo) : this(inInfo.Kind, inInfo.Id, inInfo.ChangeValue) { }

        /// <summary>A gift of a table (a drop or an opened lottery box).</summary>
        public PrizeData(baseGift inGift) : this(inGift.GiftKind, inGift.GiftID, inGift.GiftCount) { }
    }
}
