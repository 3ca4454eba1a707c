/*
 * Fills one list row for an album team combo. It counts how many of the team's characters the
 * player owns and shows the finish image when the combo's album flag is already set. It returns
 * true only when the whole team is owned but the flag is not yet set. The icons and title are
 * rebuilt only when a different team ID arrives.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ZalviMex.NetworkData;

namespace UGui
{
	/// <summary>
	/// 通用檔案清單
	/// </summary>
	public class DespatchMissionUnit : MonoBehaviour
	{
		#region 物件欄位
		/// <summary>
		/// Icon
		/// </summary>
		public baseAlbumTeam IconData;

		/// <summary>
		/// Container
		/// </summary>
		public GameObject Container;

		/// <summary>
		/// icon物件
		/// </summary>
		public AlbumComboIcon IconTemplate;

		/// <summary>
		/// 標題
		/// </summary>
		public Text TitleText;

		/// <summary>
		/// 時間
		/// </summary>
		public Text TimeText;

		/// <summary>
		/// 特徵
		/// </summary>
		public Text FeatureText;

		/// <summary>
		/// 星星
		/// </summary>
		public StarUI StarUI;

		/// <summary>
		/// 達成圖
		/// </summary>
		public Image FinishImage;

		/// <summary>
		/// Select
		/// </summary>
		public GameObject RectFocus;
		#endregion

		#region 變數
		private List<AlbumComboIcon> IconList;

		public static string strProgressFormat = "{0}/{1}";

		public TeamsData TempTeam;
		#endregion

		#region public method
		/// <summary>
		/// 更新資料
		/// </summary>
		public bool Refresh(baseAlbumTeam inData)
		{
			int anum = 0;
			for(int i=0; i<inData.TeamList.Count; i++)
			{
				if(ManagerSave.Player.CheckCharacter(inData.TeamList[i]) == true) {
					anum ++;
				}
			}

			// An empty team list floors to 1, and anum > 0 is also required, so an empty team
			// never counts as finished. For example, owning 3 of 3 with the flag unset returns
			// true, and once the flag is set it returns false.
			int teamNum = inData.TeamList.Count > 0 ? inData.TeamList.Count : 1;
			bool finish_0 = (anum == teamNum) && (anum > 0);
			bool finish_1 = ManagerSave.Flags.HasAlbumFlag(eAlbumType.Combo, inData.ID);
			bool finish = finish_0 && (!finish_1);

			UIHelper.SetActive(FinishImage, finish_1);

			// For the same team, the finish state and image above are still refreshed, but the
			// icons and title are left as they are.
			if(IconData.ID == inData.ID)
			{
				return finish;
			}

			IconData = inData;
			IconList = Container.GetComponentsInChildren(IconTemplate, IconData.TeamList.Count);

			for(int i=0; i<IconList.Count; i++)
			{
				// Icon i shows team member i.
				IconList[i].Refresh(IconData.TeamList[i], true);
			}

			UIHelper.SetText(TitleText, inData.Title);

			return finish;
		}

		/// <summary>
		/// Focus
		/// </summary>
		public void Focus(bool bActive)
		{
			UIHelper.SetActive(RectFocus, bActive);
		}
		#endregion
	}
}
