using System;
using System.Collections;
using System.Collections.Generic;

namespace UGui
{
    /// <summary>
    /// Picks the friend whose character helps in the next battle, from a FriendIconListUI: the
    /// player's friends and the players of the friend search (strangers). The focused friend (or
    /// none) becomes the battle cache's FriendCache on confirm.
    /// </summary>
    public class PrepareFriendPanel : BaseUiPanel
    {
        public const string Name = "UGuiPrefabs/PrepareFriendPanel";

        public FriendIconListUI FriendList;

        Action mOnClosed;

        /// <summary>Lists the friends (their list asked again) and the strangers of the friend search; inOnClosed runs after confirm.</summary>
        public void Refresh(Action inOnClosed)
        {
            mOnClosed = inOnClosed;
            ManagerConnect.Friend.GetFriend(FriendInfoPanel.eFriendInfoPage.MyFriend, () =>
            {
                ManagerConnect.Friend.SearchFriendList(inSearch =>
                {
                    List<FriendInfoData> strangers = new List<FriendInfoData>();
                    JSONObject list = inSearch != null && inSearch.HasField("search") ? inSearch["search"]["list"] : null;
                    for (int i = 0; list != null && i < list.Count; i++)
                    {
                        if (!list[i].HasField("playerinfo") || list[i]["friend_id"].str == ManagerMain.GameMain.PlayerID || ManagerSave.Player.GetFriend(list[i]["friend_id"].str) != null)
                            continue;
                        FriendInfoData stranger = new FriendInfoData();
                        stranger.SetData(list[i]);
                        strangers.Add(stranger);
                    }
                    List<Hashtable> icons = new List<Hashtable>();
                    foreach (FriendInfoData friend in ManagerSave.Player.GetPlayerFriends())
                        icons.Add(IconData(friend, eFriendType.User));
                    foreach (FriendInfoData stranger in strangers)
                        icons.Add(IconData(stranger, eFriendType.STRANGER));
                    if (FriendList != null)
                        FriendList.Refresh(icons.ToArray());
                });
            });
        }

        static Hashtable IconData(FriendInfoData inFriend, eFriendType inType)
        {
            Hashtable data = new Hashtable();
            data["PlayerID"] = inFriend.PlayerID;
            data["PlayerName"] = inFriend.PlayerName;
            data["Character"] = inFriend.Charactor;
            data["Equip"] = inFriend.Equip;
            data["EquipLv"] = inFriend.Equip.Level;
            data["FriendType"] = (int)inType;
            data["cosplay"] = 0;
            return data;
        }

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
            if (mOnClosed != null)
                mOnClosed();
        }
    }
}
