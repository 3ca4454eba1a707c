/*
 * Guild information page. Refresh caches the saved guild, fills the header fields and opens the
 * announcement tab. The announcement and news tabs share the page, and NowPage makes repeat clicks
 * on the open tab do nothing. Leaders and vice leaders can open EditorAnnouncePanel; a confirmed,
 * changed text is sent to the server and, on success, written into the saved guild and shown. The
 * news tab fetches its text from the server each time it is opened.
 */
using System;
using UGui;
using Util;
using UnityEngine;
using UnityEngine.UI;
using ZalviMex.NetworkData;

namespace ZalviMex
{
    public class GuildInfoPage : MonoBehaviour
    {
        public const string GuildNumberDisplay = "{0}/{1}";

        public Text GuildNameText;
        public GuildFlagIcon FlagIcon;
        public Text GuildLeaderText;
        public Text GuildHonorText;
        public Text CreateTimeText;
        public Text GuildCountText;

        public GameObject AnnounceGroup;
        public GameObject NewsGroup;
        public Button AnnounceButton;
        public Button NewsButton;
        public EnumIcon AnnounceIcon;
        public EnumIcon NewsIcon;

        public Text AnnounceText;
        public Text NewsText;

        public GameObject EditorAnnounceObject;
        public GameObject AnnounceNoticeObject;

        /// <summary>
        /// Set only by Refresh, so every other method needs Refresh to have run first.
        /// </summary>
        protected GuildNetworkData GuildData;

        private eInfoPage NowPage;

        public void Refresh()
        {
            GuildData = ManagerSave.Player.GuildInfo.MyGuild;

            if (FlagIcon != null)
            {
                FlagIcon.Refresh(GuildData.FlagType, GuildData.FlagColor);
            }

            UIHelper.SetText(GuildNameText, GuildData.CuteName);
            UIHelper.SetText(GuildLeaderText, GuildData.LeaderName);
            UIHelper.SetText(GuildHonorText, GuildData.DisplayHonor);
            UIHelper.SetText(GuildCountText, GuildData.DisplayCount);
            // Convert.ToDateTime parses the stored string using the current culture and throws if
            // it is not a valid date.
            UIHelper.SetText(CreateTimeText, Convert.ToDateTime(GuildData.createtime).ToShortDateString());
            
            // Refresh always ends on the announcement tab, whichever tab was open before.
            RefreshAnnounce();
        }

        public void OnAnnounceClicked()
        {
            if (NowPage == eInfoPage.Announce)
            {
                return;
            }
            UIAudioHelper.Play(eAudioType.Select);

            RefreshAnnounce();
        }

        public void OnNewsClicked()
        {
            if (NowPage == eInfoPage.News)
            {
                return;
            }

            UIAudioHelper.Play(eAudioType.Select);

            RefreshNews();
        }

        public void OnEditorAnnounceClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);

            var panel = CanvasControl.Instance.ShowPanel<EditorAnnouncePanel>(EditorAnnouncePanel.Name);
            if (panel != null)
            {
                // The editor starts from the current announcement, so confirming without changes
                // sends no request.
                panel.Refresh(GuildData.DisplayAnnounce, (ret, newAnnounce) =>
                    {
                        if (!ret || GuildData.DisplayAnnounce == newAnnounce)
                        {
                            return;
                        }

                        ManagerConnect.Guild.RequestUpdateAnnounce(newAnnounce, (connectRet)=>
                        {
                            if (!connectRet)
                            {
                                return;
                            }

                            // The saved guild is updated only after the server accepts the change,
                            // and the edit time is stamped from DateTimeHelper.DateTimeNow.
                            ManagerSave.Player.GuildInfo.MyGuild.announce_message = newAnnounce;
                            ManagerSave.Player.GuildInfo.MyGuild.last_edit_announce_time = DateTimeHelper.DateTimeNow.ToString();
                            RefreshAnnounce();

                            GuildHelper.GALog("EditorAnnounce");
                        });
                    }
                );
            }
        }

        private void RefreshAnnounce()
        {
            NowPage = eInfoPage.Announce;
            
            UIHelper.SetActive(AnnounceGroup, true);
            UIHelper.SetActive(NewsGroup, false);

            UIHelper.SetEnum(AnnounceIcon, 1);
            UIHelper.SetEnum(NewsIcon, 0);
            
            UIHelper.SetText(AnnounceText, GuildData.DisplayAnnounce);

            var classType = ManagerSave.Player.GuildInfo.ClassType;
            // The edit entry shows only for the leader and vice leader ranks.
            UIHelper.SetActive(EditorAnnounceObject, classType == eGuildMemberClass.Leader || classType == eGuildMemberClass.ViceLeader);

            UIHelper.SetActive(AnnounceNoticeObject, ManagerSave.Player.GuildInfo.MyGuild.IsAnnounceNew);
        }

        private void RefreshNews()
        {
            NowPage = eInfoPage.News;
            
            UIHelper.SetActive(AnnounceGroup, false);
            UIHelper.SetActive(NewsGroup, true);

            UIHelper.SetEnum(AnnounceIcon, 0);
            UIHelper.SetEnum(NewsIcon, 1);

            // Cleared first so old news does not show while the request is pending. If the request
            // fails, the text stays empty.
            UIHelper.SetText(NewsText, string.Empty);

            ManagerConnect.Guild.RequestNews((ret, response) =>
            {
                if (!ret)
                {
                    return;
                }

                var newsText = response.DisplayNewsList;
                // When there is no news yet, a localized message formatted with the guild name and
                // leader name is shown instead.
                if (string.IsNullOrEmpty(newsText))
                {
                    newsText = string.Format(LocalizeManager.Instance.GetMessage("GuildPanel_NewsCreate"), GuildData.CuteName, GuildData.LeaderName);
                }

                UIHelper.SetText(NewsText, newsText);

                GuildHelper.GALog("LookNews");
            });
        }

    }
}
