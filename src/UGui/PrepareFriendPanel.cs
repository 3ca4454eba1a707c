namespace UGui
{
    /// <summary>
    /// Picks the friend whose character helps in the next battle, from a FriendIconListUI. The
    /// focused friend (or none) becomes the battle cache's FriendCache on confirm.
    /// </summary>
    public class PrepareFriendPanel : BaseUiPanel
    {
        public const string Name = "UGuiPrefabs/PrepareFriendPanel";

        public FriendIconListUI FriendList;

        /// <summary>
        /// Keeps the focused friend as the battle's helper (no focus: no helper) and closes.
        /// </summary>
        public void OnConfirmClick()
        {
            NewBattleCache.FriendCacheData cache = new NewBattleCache.FriendCacheData();
            FriendIcon icon = FriendList == null ? null : FriendList.FocusIcon;
            if (icon != null && icon.Character != null)
            {
                cache.PlayerID = icon.FriendID;
                cache.PlayerName = icon.FriendName;
                cache.FriendType = icon.FriendType;
                cache.ItsID = icon.Character.DataID;
                cache.FriendShip = icon.Character.MoodValue;
                cache.HelperCharacter = icon.Character;
                cache.HelperEquip = icon.Equip;
                cache.EquipID = icon.Equip == null ? 0 : icon.Equip.DataID;
            }
            ManagerTempInfo.Temp.NewBattleCache.FriendCache = cache;

            ClosePanel();
        }
    }
}
