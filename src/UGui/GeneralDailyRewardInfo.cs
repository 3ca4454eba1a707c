/*
 * Draws one day's tile of the daily reward list from a DailyRewardData and the round index. It
 * sets the day label and its colour, the today and tomorrow markers, the got overlay and kind
 * colour, the kind icon, and the gift icon with its count. Each flag sets both its on and off
 * states so that a reused tile shows no stale state.
 */
using DataTable;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
	public class GeneralDailyRewardInfo : MonoBehaviour
	{
		public EnumColor DailyInfoBGColor;

		public EnumColor DailyRewardKindImageColor;
	
		public EnumIcon DailyRewardKindIcon;

		public GeneralIcon DailyRewardGeneralIcon;

		public Text DailyCountText;
		public EnumColor DailyCountColor;

		public Text DailyRewardCountText;

		public Image TodayImage;
		public Image TomorrowImage;
		public Image BlackBGImage;

		public Image TodayGotImage;//已领取
        public Text RewardGiftNameText;

		public void RefreshGeneralDailyRewardInfo(DailyRewardData DailyRewardData, int TableRoundIndex)
		{
			if (DailyRewardData.bToday)
			{
				DailyCountText.text = LocalizeManager.Instance.GetMessage("DailyRewardPanel_Today");
				UIHelper.SetEnum(DailyCountColor, 1);
				UIHelper.SetActive(TodayGotImage, true);
			}
            else
            {
                // DailyIndex counts from zero, so index 0 shows as day 1.
                DailyCountText.text = string.Format(LocalizeManager.Instance.GetMessage("DailyRewardPanel_DayCount"), DailyRewardData.DailyIndex + 1);
                UIHelper.SetEnum(DailyCountColor, 0);
                UIHelper.SetActive(TodayGotImage, false);
			}
			UIHelper.SetActive(TomorrowImage, DailyRewardData.bTomorrowday);

			if (DailyRewardData.bGot)
			{
				UIHelper.SetEnum(DailyRewardKindImageColor, 1);
				UIHelper.SetActive(BlackBGImage, true);
			}
            else
            {
				UIHelper.SetActive(BlackBGImage, false);
				// Integer division is true from 7 upward, so round 6 gives colour 1 and round 9
				// gives colour 2.
				if (TableRoundIndex / 7 > 0)
				{
					UIHelper.SetEnum(DailyRewardKindImageColor, 2);
				}
                else
                {
					UIHelper.SetEnum(DailyRewardKindImageColor, 1);
				}
            }
			UIHelper.SetEnum(DailyRewardKindIcon, (int)DailyRewardData.rewarddata.GiftKind);
            // Only when the count is exactly 1 is the count text handed to the icon as TextName
            // before Refresh.
            if (DailyRewardData.rewarddata.GiftCount == 1)
            {
				DailyRewardGeneralIcon.TextName = DailyRewardCountText;
            }
			DailyRewardGeneralIcon.Refresh(new OwnerKindData(DailyRewardData.rewarddata));
            // Runs after Refresh so that a count of 5 ends as "X5". A count of 0 or less sets
            // neither text path.
            if (DailyRewardData.rewarddata.GiftCount > 1)
            {
				UIHelper.SetText(DailyRewardCountText, "X"+DailyRewardData.rewarddata.GiftCount);
			}
		}
    }
}
