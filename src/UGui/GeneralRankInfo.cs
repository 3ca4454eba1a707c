/*
 * Fills one leaderboard row for a given ranking and place. It searches the saved ranking lists for
 * the entry with that place and fills the character icon, equipment icon and property, rank, name,
 * level and score. Places 1 to 3 get a laurel and a red flag; any other place gets a brown flag.
 * The brown flag turns blue when the player's own ranking for that board is this place.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
	public class GeneralRankInfo : MonoBehaviour
	{
		[SerializeField]
		public Image CharacterIcon;

		[SerializeField]
		public Text RankText;

		[SerializeField]
		public Text NameText;

		[SerializeField]
		public Text LvText;

		[SerializeField]
		public Text ScoreText;

		[SerializeField]
		public Image EquipIcon;

		/// <summary>
		/// The numeric values are passed straight to FlagIcons as enum indices, so their order must
		/// match that icon set.
		/// </summary>
		public enum FlagColor
		{
			red = 0,
			brown,
			blue,
		}

		[SerializeField]
		public EnumIcon LaurelIcon;

		[SerializeField]
		public EnumIcon PropertyIcon;

		[SerializeField]
		public EnumIcon FlagIcons;

		/// <summary>
		/// 刷新排行資訊
		/// 
		/// </summary>
		/// <param name="rank_id"></param>
		/// <param name="rankindex"></param>
		public void RefreshGeneralRankInfo(int rank_id, int rankindex)
		{

			// Places start at 1, and with no saved ranking data there is nothing to show, so both
			// cases leave the row unchanged.
			if (rankindex <= 0)
            {
				return;
			}

			int tmp_ActivityRankinfocount = ManagerSave.Player.ActivityRankdataList.Count;

			if (tmp_ActivityRankinfocount <= 0)
            {
				return;
			}

			// Every ranking with a matching rank_id and place is applied in turn, so if several
			// match, the last one decides the row.
			for (int i = 0; i < tmp_ActivityRankinfocount; ++i)
			{
				if (ManagerSave.Player.ActivityRankdataList[i].rank_id == rank_id)
				{
					int tmpCount = ManagerSave.Player.ActivityRankdataList[i].rankdata_list.Count;
					for (int k = 0; k < tmpCount; ++k)
					{

						if (ManagerSave.Player.ActivityRankdataList[i].rankdata_list[k].rank == rankindex)
						{
							baseCharacter tmpCharacter =
								ManagerData.GameData.GetCharacter(
									ManagerSave.Player.ActivityRankdataList[i].rankdata_list[k].character_id);
							string tmpPicture = tmpCharacter.IconID;

							// A character without an icon ID hides the image instead of loading
							// one.
							if (tmpPicture != null && tmpPicture != "")
							{
								CharacterIcon.gameObject.SetActive(true);
								ManagerBundle.GameBundle.GetSpriteAsync(
									tmpPicture, E_BundleKind.Icon_Characters,
									this.CharacterIcon, true);
							}
							else
							{
								CharacterIcon.gameObject.SetActive(false);
							}

							switch (rankindex)
							{
								// Places 1 to 3 map to laurel indices 0 to 2.
								case 1:
								case 2:
								case 3:
									UIHelper.SetEnum(LaurelIcon, rankindex - 1);
									UIHelper.SetEnum(FlagIcons, (int)FlagColor.red);
									break;
								// Places below the top three hide the laurel and start with a
								// brown flag, which the player check below may change to blue.
								default:
									UIHelper.SetEnum(FlagIcons, (int)FlagColor.brown);
									UIHelper.SetActive(LaurelIcon, false);
									break;
							}


							baseEquip tmpEquip =
								ManagerData.GameData.GetEquip(
									ManagerSave.Player.ActivityRankdataList[i].rankdata_list[k].equip_id);

							ManagerBundle.GameBundle.GetSpriteAsync(tmpEquip.PictureID, E_BundleKind.Equips, EquipIcon, true);

							UIHelper.SetEnum(PropertyIcon, (int)tmpEquip.Property);

							UIHelper.SetText(RankText, "Rank:" + ManagerSave.Player.ActivityRankdataList[i].rankdata_list[k].rank.ToString());

							UIHelper.SetText(NameText, ManagerSave.Player.ActivityRankdataList[i].rankdata_list[k].playername);

							UIHelper.SetText(LvText, "LV:" + ManagerSave.Player.ActivityRankdataList[i].rankdata_list[k].character_level.ToString());

							UIHelper.SetText(ScoreText, "Score:" + ManagerSave.Player.ActivityRankdataList[i].rankdata_list[k].score.ToString());

							// Only places above 3 can turn blue, because the top three always stay
							// red. For example, if the player holds place 7 on this board, the
							// place-7 row shows blue.
							int tmptotalcount = ManagerSave.Player.MyActivityBattleRankingInfos.Count;
							for (int j = 0; j < tmptotalcount; ++j)
							{
								if (ManagerSave.Player.MyActivityBattleRankingInfos[j].ActivityBattleRankID == rank_id)
								{
									if (ManagerSave.Player.MyActivityBattleRankingInfos[j].ActivityBattleRank == rankindex)
									{
										if (ManagerSave.Player.MyActivityBattleRankingInfos[j].ActivityBattleRank > 3)
										{
											UIHelper.SetEnum(FlagIcons, (int)FlagColor.blue);
										}
									}
								}
							}
							
						}
					}
				}
			}	
		}
	}
}
