/*
 * Shows one mail entry and handles its button. RefreshGeneralMailInfo stores the mail and fills
 * the title, body, expiry, label and gift preview, and it must run before the click handler, which
 * reads that stored mail. On a click, mail without attachments fills the detail texts and opens
 * the panel's detail view. Mail with attachments sends a claim request unless the backpack is
 * full. The server's reply drives the reward display, removes the settled mail IDs from the save
 * and refreshes the owning panel.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
	public class GeneralMailInfo : BaseChildComponent
	{



		[SerializeField]
		public Text MailDescText;

		[SerializeField]
		public Text MailTitleText;
		
		/// <summary>
		/// Copy of the mail's ID, taken at the end of a refresh and sent as "id" in the claim
		/// request.
		/// </summary>
		private long mailid;

		[SerializeField]
		public Button GotMailButton;

		[SerializeField]
		public Text MailExpireDayCountText;

		[SerializeField]
		public MailBoxPanel Panel;
		
		[SerializeField]
		public Text MailItemCountText;
		
		[SerializeField]
		public Text MailOpenKineText;

        /// <summary>
        /// Mail last passed to RefreshGeneralMailInfo; the click handler depends on it being set.
        /// </summary>
        private baseMail MailData;

        [SerializeField]
        public Text MailDetailDescText;

        [SerializeField]
        public Text MailDetailTitleText;

        [SerializeField]
        public Text MailDetailSenderText;

        [SerializeField]
        public Text MailDetailTimeText;

        [SerializeField]
        public GeneralIcon Icon;

        [SerializeField]
        public Image GiftBoxImage;

        [SerializeField]
        public Sprite SpriteMail;

        /// <summary>
        /// 刷新信件資訊
        /// 
        /// </summary>
        /// <param name="inMailData"></param>
        public void RefreshGeneralMailInfo(
               baseMail inMailData)
		{

            MailData = inMailData;
            UIHelper.SetText(MailTitleText, MailData.MailTitle);
            UIHelper.SetText(MailDescText, MailData.MailContent);
			UIHelper.SetText(MailExpireDayCountText, MailData.ExpireMailTime.ToString("yyyy/MM/dd HH:mm"));

			// Mail with attachments shows the "get" label and other mail shows the "open" label.
			UIHelper.SetText(MailOpenKineText,
				MailData.CheckAnnex()
					? LocalizeManager.Instance.GetMessage("Button_MailGet")
					: LocalizeManager.Instance.GetMessage("Button_MailOpen"));

			UIHelper.SetActive(MailItemCountText, MailData.CheckAnnex());

            // Three previews: no attachments shows the plain mail sprite, more than one gift shows
            // a bag sprite loaded asynchronously with the count hidden, and exactly one gift shows
            // its icon with a count such as "x3". The last branch reads MailGiftList[0], so it
            // relies on CheckAnnex being true only when the list holds at least one gift.
            if (!MailData.CheckAnnex())
            {
                GiftBoxImage.sprite = SpriteMail;
                UIHelper.SetActive(GiftBoxImage, true);
                UIHelper.SetActive(Icon, false);
                UIHelper.SetText(MailItemCountText, string.Empty);
            }
			else if(MailData.MailGiftList.Count > 1)
			{
				ManagerBundle.GameBundle.GetSpriteAsync("Shop_Bag01", E_BundleKind.Shops, this.GiftBoxImage, true);
				UIHelper.SetActive(GiftBoxImage, true);
				UIHelper.SetActive(Icon, false);
				UIHelper.SetActive(MailItemCountText, false);
			}
            else
            {
				baseGift tmpGift = MailData.MailGiftList[0];
                var tmpData = new OwnerKindData(tmpGift);
                Icon.Refresh(tmpData);
                UIHelper.SetText(MailItemCountText, "x" + tmpGift.GiftCount);
                UIHelper.SetActive(GiftBoxImage, false);
                UIHelper.SetActive(Icon, true);
                UIHelper.SetActive(MailItemCountText, true);
            }
            mailid = MailData.MailID;
		}

		/// <summary>
		/// 按下領取
		/// </summary>
		public void OnButtonGotMailClicked()
		{
			// Mail without attachments is only opened for reading; DelMailID is set so the panel
			// knows which mail the open detail view belongs to.
			if (!MailData.CheckAnnex())
			{
				UIHelper.SetText(MailDetailTitleText, LocalizeManager.Instance.GetMessage("MailPanel_Title") + MailData.MailTitle);
                UIHelper.SetText(MailDetailSenderText, LocalizeManager.Instance.GetMessage("MailPanel_From") + MailData.MailSenderID);
				UIHelper.SetText(MailDetailTimeText, LocalizeManager.Instance.GetMessage("MailPanel_Time") + MailData.CreateMailTime.ToString("yyyy/MM/dd HH:mm"));
                UIHelper.SetText(MailDetailDescText, MailData.MailContent);

                if (Panel != null)
				{
					Panel.OnShowMailDetail();
					Panel.DelMailID = MailData.MailID;
				}

				return;
			}
            UIAudioHelper.Play(eAudioType.Enter);
            // A full backpack stops the claim before any request is sent.
            if (ManagerInfo.CheckBackpackFull)
            {
                MessageBox.ShowMessage(LocalizeManager.Instance.GetMessage("MessageBox_Title_Notice"),
                    LocalizeManager.Instance.GetMessage("Connect_BagFull"));
                return;
            }
            // The title is read before the request so the callback can pass it to the server-error
            // check.
            var tmpMessageTitle = LocalizeManager.Instance.GetMessage("MailPanel_MessageTitle");
			JSONObject tmpOj = new JSONObject();
			tmpOj.AddField("action", 0);
			tmpOj.AddField("id", this.mailid);

			ManagerConnect.Mail.DoGetGift(tmpOj, delegate(JSONObject _callback) {

            // A failed server check ends the callback, so no reward is shown and no mail is
            // removed.
            if (!ManagerInfo.ServerCallbackCheck(tmpMessageTitle, _callback))
            {
                return;
            }

				// The reward panel opens only when UpdateReward returns data. Closing it then
				// triggers the bonding check.
				var tmpRewardData = ManagerSave.Player.UpdateReward(
                    _callback["reward"], new LogParam()
                    { Event = eTrackerEvent.Mail.ToString(), Action = "TakeMail", Label = string.Empty, Value = 0 });

				if(tmpRewardData != null)
				{
					var tmpRewardPanel = CanvasControl.Instance.ShowPanel<RewardPanel>("UGuiPrefabs/RewardPanel");
					if (tmpRewardPanel != null)
					{
						tmpRewardPanel.Refresh(tmpRewardData, delegate
						{// 回呼 因應 策劃說 關畫面時 也要 檢查跳出 羈絆開啟畫面
							var boningInfo = ZalviMex.AlbumHelper.CreateBondingInfo(tmpRewardData);
							ZalviMex.AlbumHelper.ShowBondingActivePanel(boningInfo);
						});
					}
				}
				//只要有傳來就代表該郵件結算完畢，這個郵件id就是_callback["list"]陣列裡如果連到結束都有出現的id
				for (var i = 0; i < _callback["list"].Count; i++)
				{
					ManagerSave.GameSave.DecMail(_callback["list"][i].LongNum);
				}
				// The mail index is rebuilt once, after every listed ID has been removed, and only
				// then is the panel refreshed.
				ManagerSave.GameSave.UpdateMailIndex();

				if(Panel != null)
				{
					Panel.Refresh();
				}

			});
        }
    }
}
