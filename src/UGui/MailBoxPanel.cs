/*
 * Mailbox panel that fetches mail from the server, lists it and handles deleting one mail or
 * claiming all gifts. BeforeOpen empties the list, sends the player's LastMailID, stores the reply
 * in the save and calls Refresh. Refresh rebuilds one GeneralMailInfo per saved mail. Delete and
 * take-all each send a request; on a good reply they update the saved mail list and its index
 * before touching the UI. Take-all also shows the reward panel, refreshes an open InspectPanel and
 * closes this panel.
 */
namespace UGui
{
    using ZalviMex.NetworkData;

    using UnityEngine;
    using UnityEngine.UI;
    using System.Collections.Generic;
    using System;
    using DG.Tweening;

    /// <summary>
    /// 郵件介面。
    /// </summary>
    public class MailBoxPanel : BaseUiPanel
    {
        public const string Name = "UGuiPrefabs/MailboxPanel";
        public GridLayoutGroup MailBoxContainer;
        public GeneralMailInfo MailBoxPrefab;
        public List<GeneralMailInfo> MailInfos;
        public ScrollRect MailScrollRect;
        public Button TakeAllMailButton;
        public Image GirlImage;
        public GameObject ReadMailPanel;
        /// <summary>
        /// Mail id sent by the delete handler; it stays -1 until assigned.
        /// </summary>
        public long DelMailID = -1;
        public DOTweenAnimation tweenanim;

        #region Open/Refrese

        /// <summary>
        /// 在介面顯示前。
        /// </summary>
        public override void BeforeOpen()
        {
            // Asks for zero item views, so the list shows nothing while the server request is
            // pending.
            MailInfos = MailBoxContainer.gameObject.GetComponentsInChildren<GeneralMailInfo>(MailBoxPrefab, 0);
            // Take-all stays disabled until Refresh finds mail that passes CheckAnnex.
            UIHelper.SetInteractable(TakeAllMailButton, false);

            JSONObject mJsonData = new JSONObject();
            mJsonData.AddField("id", ManagerSave.Player.LastMailID);

            ManagerConnect.Info.DoGetMails(mJsonData, (_value) =>
            {
                string mTitle = LocalizeManager.Instance.GetMessage("PageTitle_Mail");

                // Any reply that fails the check closes the panel, and the save is not touched.
                if (!ManagerInfo.ServerCallbackCheck(mTitle, _value))
                {
                    ClosePanel();
                    return;
                }

                ManagerSave.GameSave.AddMail(_value);
                Refresh();
            });
        }

        public void Refresh()
        {
            List<baseMail> mMails = ManagerSave.Player.Mails;
            int mMailCount = mMails.Count;

            var mCheckState = false;

            // The views are indexed together with mMails below, so this call must return no more
            // views than there are mails.
            MailInfos = MailBoxContainer.gameObject.GetComponentsInChildren<GeneralMailInfo>(MailBoxPrefab,
                                                                                              mMailCount);
            if (mMailCount > 0)
            {
                for (int i = 0; i < MailInfos.Count; i++)
                {
                    MailInfos[i].RefreshGeneralMailInfo(mMails[i]);

                    // The flag turns true once any mail passes CheckAnnex; three mails with only
                    // the second passing still enable take-all.
                    if (!mCheckState && mMails[i].CheckAnnex())
                        mCheckState = true;
                }
            }

            UIHelper.SetInteractable(TakeAllMailButton, mMailCount > 0 && mCheckState);
        }

        public void OnButtonCloseClicked()
        {
            UIAudioHelper.Play(eAudioType.Cancel, 0f, 1f);
            OnClosePanel();
        }

        private void OnClosePanel()
        {
            ClosePanel();
        }

        public void OnShowMailDetail()
        {
            UIHelper.SetActive(ReadMailPanel, true);
            // Restarts the tween from its beginning each time the detail opens.
            tweenanim.DORestart();
        }

        public void OnButtonMailDetailConfirmClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter, 0f, 1f);
            UIHelper.SetActive(ReadMailPanel, false);
        }

        public void OnButtonMailDelClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter, 0f, 1f);
            string mTitle = LocalizeManager.Instance.GetMessage("MailPanel_MessageTitle");
            string mInfo = LocalizeManager.Instance.GetMessage("DailyRewardPanel_Delete");

            JSONObject mJsonData = new JSONObject();
            mJsonData.AddField("id", DelMailID);

            ManagerConnect.Mail.DoDelMail(mJsonData,
                             (_callback) =>
                             {
                                 if (!ManagerInfo.ServerCallbackCheck(mTitle, _callback))
                                     return;

                                 // Removes the mail by the id the server returns, not by
                                 // DelMailID.
                                 ManagerSave.GameSave.DecMail(_callback["id"].LongNum);

                                 ManagerSave.GameSave.UpdateMailIndex();

                                 //顯示文字
                                 MessageBox.ShowMessage(mTitle, mInfo);
                                 // The message appears first; then the detail view closes and the
                                 // list rebuilds from the updated save.
                                 OnButtonMailDetailConfirmClicked();

                                 Refresh();
                             });
        }

        public void OnButtonTakeAllMailClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter, 0f, 1f);
            string mTitle = LocalizeManager.Instance.GetMessage("MailPanel_MessageTitle");


            //檢查信件清單是否有內容
            if (ManagerSave.Player.Mails.Count <= 0)
            {
                MessageBox.ShowMessage(LocalizeManager.Instance.GetMessage("Button_Mailbox"),
                                       LocalizeManager.Instance.GetMessage("MailPanel_NoMail"));
                return;
            }


            if (ManagerInfo.CheckBackpackFull)
            {
                MessageBox.ShowMessage(LocalizeManager.Instance.GetMessage("MessageBox_Title_Notice"),
                                       LocalizeManager.Instance.GetMessage("Connect_BagFull"));
                return;
            }

            //計算信件提供獎勵，如果為0就停止
            int totalNum = ManagerSave.Player.Mails.FindAll(x => x.MailGiftList.Count > 0).Count;

            if (totalNum <= 0)
            {
                MessageBox.ShowMessage(LocalizeManager.Instance.GetMessage("Button_Mailbox"),
                                       LocalizeManager.Instance.GetMessage("MailPanel_NoGiftMail"));
                return;
            }

            JSONObject mJsonData = new JSONObject();
            // The request sends action 1 together with the player's LastMailID.
            mJsonData.AddField("action", 1);
            mJsonData.AddField("id", ManagerSave.Player.LastMailID);

            ManagerConnect.Mail.DoGetGift(mJsonData,
                                          (_callback) =>
                                          {
                                              if (!ManagerInfo.ServerCallbackCheck(mTitle, _callback))
                                                  return;

                                              // Applies the reward to the player and logs it under
                                              // the "TakeAllMails" action.
                                              ZalviMex.NetworkData.RewardData _reward =

                                                  ManagerSave.Player.UpdateReward(_callback["reward"],
                                                                                  new LogParam()
                                                                                  {
                                                                                      Event = string.Empty,
                                                                                      Action = "TakeAllMails",
                                                                                      Label = string.Empty,
                                                                                      Value = 0
                                                                                  });

                                              if (_reward != null)
                                              {

                                                  RewardPanel mPanel = CanvasControl.Instance.ShowPanel<RewardPanel>("UGuiPrefabs/RewardPanel");

                                                  if (mPanel != null)
                                                  {
                                                      // The callback builds bonding info from the same
                                                      // reward and shows the bonding panel.
                                                      mPanel.Refresh(_reward, () => {
                                                          List<ZalviMex.AlbumBondingInfo> _bond = ZalviMex.AlbumHelper.CreateBondingInfo(_reward);

                                                          //顯示連結動畫
                                                          ZalviMex.AlbumHelper.ShowBondingActivePanel(_bond);
                                                      });
                                                  }
                                              }



                                              // Every id in the reply's list is removed from the
                                              // save, whether or not a reward panel was shown.
                                              for (int i = 0; i < _callback["list"].Count; i++)
                                              {
                                                  ManagerSave.GameSave.DecMail(_callback["list"][i].LongNum);
                                              }


                                              //只會在兩種時機變更最後一封郵件ID：登入時，與領取時。
                                              ManagerSave.GameSave.UpdateMailIndex();

                                              InspectPanel mInspectPanel =
                                                  CanvasControl.Instance.FindPanel<InspectPanel>();

                                              // The inspect panel is refreshed only when one is
                                              // currently open.
                                              if (mInspectPanel != null)
                                              {
                                                  mInspectPanel.Refresh(true);
                                              }

                                              ClosePanel();
                                          });
        }

        #endregion
    }
}
