/*
 * List row for one achievement. After the base DailyInfo refresh it loads the achievement and
 * level sprites through callbacks, keeping the old sprite when none loads. It shows the progress
 * slider at status 0 or the claim button at status 1.
 */
using UnityEngine.UI;
using Util;

namespace UGui {
	public class AchievementInfo : DailyInfo {
		public Image AchievementIcon;

		public Image LevelIcon;

		public override void RefreshInfo(unitAchievement inAchievement) {
			base.RefreshInfo(inAchievement);
			inAchievement.LoadIconSprite(delegate(UnityEngine.Sprite inSprite) {
				if (inSprite != null) {
					UIHelper.SetSprite(AchievementIcon, inSprite);
				}
			});
			inAchievement.LoadLevelSprite(delegate(UnityEngine.Sprite inSprite) {
				if (inSprite != null) {
					UIHelper.SetSprite(LevelIcon, inSprite);
				}
			});
			UIHelper.SetActive(SliderStep, inAchievement.Status == 0);
			UIHelper.SetActive(GotAchievementButton, inAchievement.Status == 1);
		}
	}
}
