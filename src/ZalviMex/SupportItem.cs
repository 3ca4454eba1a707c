using System;

namespace ZalviMex
{
    /// <summary>
    /// An item a friend sent to support the player's battle (SupportUI.Refresh,
    /// NewBattleCache.SupportList): who sent it, the character shown with it, which item and how
    /// many, and whether it was used.
    /// </summary>
    [Serializable]
    public class SupportItem
    {
        /// <summary>The friend who sent it.</summary>
        public string player_id = string.Empty;

        public string player_name = string.Empty;

        public int character_id;

        public int item_id;

        public int count;

        /// <summary>Whether the player used it in the battle.</summary>
        public bool IsUsed;
    }
}
