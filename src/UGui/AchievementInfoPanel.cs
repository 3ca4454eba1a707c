/*
 * Panel listing the general achievements. Refresh takes each one's saved record, or a fresh record
 * from base data when none is saved. It drops entries whose prerequisite has not reached status 1,
 * fills one row per remaining entry and sorts the rows. Claiming a reward on a row rebuilds the
 * list once the claim calls back.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using Util;

namespace UGui {
	public class AchievementInfoPanel : BaseUiPanel {
		public const string Name = "UGuiPrefabs/AchievementInfoPanel";

		public GridLayoutGroup AchievementPageContainer;

		public AchievementInfo AchievementPrefab;

		public List<AchievementInfo> AchievementInfos;

		public ScrollRect AchievementScrollRect;

		public void Refresh() {
			List<baseAchievement> generalAchievement = ManagerData.GameData.GetGeneralAchievement();
			List<unitAchievement> list = new List<unitAchievement>();
			foreach (baseAchievement item in generalAchievement) {
				unitAchievement unitAchievement = ManagerSave.Flags.GetAchievement(item.ID);
				if (unitAchievement == null) {
					unitAchievement = new unitAchievement();
					unitAchievement.SetData(item);
				}
				// A prerequisite with no saved record also hides the achievement.
				if (unitAchievement.RequestPreAchievementID > 0) {
					unitAchievement unitAchievement2 = ManagerSave.Flags.GetAchievement(unitAchievement.RequestPreAchievementID);
					if (unitAchievement2 == null || unitAchievement2.Status < 1) {
						continue;
					}
				}
				list.Add(unitAchievement);
			}
			int count = list.Count;
			AchievementInfos = AchievementPageContainer.gameObject.GetComponentsInChildren(AchievementPrefab, count);
			if (count > 0) {
				for (int i = 0; i < AchievementInfos.Count; i++) {
					AchievementInfos[i].RefreshInfo(list[i]);
				}
			}
			SortOption sortOption = new SortOption();
			sortOption.FieldNames = new string[1] {
				"SortOrder"
			};
			// Sorts descending by SortOrder, so a row with 5 sits above one with 2.
			AchievementPageContainer.gameObject.SortChilds<AchievementInfo, unitAchievement>(sortOption, ESortDirection.Desc);
		}

		public void OnGotAchievementButtonClick(AchievementInfo achievementinfo) {
			// Unity's object test also rejects a destroyed row.
			if (achievementinfo) {
				UIAudioHelper.Play(eAudioType.Enter);
				// Refresh runs inside the gift callback, after the claim reports back.
				achievementinfo.GetAchiGift(delegate {
					Refresh();
				});
			}
		}

		public void OnCloseButtonClicked() {
			UIAudioHelper.Play(eAudioType.Cancel);
			ClosePanel();
		}
	}
}
