/*
 * Guild home screen with four pages. OnPageShow activates only the page matching the index,
 * refreshes it and records it as current. The tip methods set hint markers on the main board's
 * page buttons from the saved guild info.
 */
using UGui;
using Util;
using UnityEngine;
using UnityEngine.UI;
using ZalviMex.NetworkData;

namespace ZalviMex
{
    public class GuildHomePanel : BaseZalviMexPanel
    {
        public const string Name = "UGuiPrefabs/GuildHomePanel";
        
        public enum eGuildHomePage
        {
            Join,
            Member,
            Item,
            Info,
        }

        public GuildMemberPage MemberPage;
        public GuildItemPage ItemPage;
        public GuildInfoPage InfoPage;
        public GuildJoinPage JoinPage;


        protected eGuildHomePage CurrentPage;

        protected override void OnPageShow(int inPageIndex)
        {
            // The index maps by declaration order: 0 Join, 1 Member, 2 Item, 3 Info.
            var page = (eGuildHomePage)inPageIndex;
            
            UIHelper.SetActive(MemberPage, page == eGuildHomePage.Member);
            UIHelper.SetActive(ItemPage, page == eGuildHomePage.Item);
            UIHelper.SetActive(InfoPage, page == eGuildHomePage.Info);
            UIHelper.SetActive(JoinPage, page == eGuildHomePage.Join);
            
            switch (page)
            {
                case eGuildHomePage.Info:
                    InfoPage.Refresh();
                    break;

                case eGuildHomePage.Member:
                    MemberPage.Refresh();
                    break;

                case eGuildHomePage.Item:
                    ItemPage.Refresh();
                    break;

                case eGuildHomePage.Join:
                    JoinPage.Refresh();
                    // Opening the join page clears the registration tip flag that RenewJoinTips
                    // reads.
                    ManagerSave.Player.GuildInfo.register_tips = false;
                    break;

                // An index outside 0 to 3 hides every page but still refreshes the info page, and
                // CurrentPage keeps the out-of-range value.
                default:
                    InfoPage.Refresh();
                    break;
            }

            CurrentPage = page;
        }

        public void RenewRewardTips()
        {
            // Button index 2 matches the value of eGuildHomePage.Item.
            MainBoardUi.PageButtons[2].SetPageButtonHintActive(ManagerSave.Player.GuildInfo.CanGetReward);
        }

        public void RenewJoinTips()
        {
            // Ordinary members return early, so their join hint is left unchanged.
            if (ManagerSave.Player.GuildInfo.ClassType == eGuildMemberClass.Member)
            {
                return;
            }

            // The hint shows when a registration tip is pending or the join page's CheckJoinCount
            // is true.
            MainBoardUi.PageButtons[0].SetPageButtonHintActive(
                ManagerSave.Player.GuildInfo.register_tips || JoinPage.CheckJoinCount);
        }

        public void RefreshItem()
        {
            if (ItemPage != null)
            {
                ItemPage.Refresh();
            }
        }
    }

}
