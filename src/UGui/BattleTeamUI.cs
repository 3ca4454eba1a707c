/*
 * Fills one icon slot per team member by looking each member up in the saved player data. The
 * lists of icons, animations, empty markers, leader badges and level images are read by the same
 * index. Each list must therefore hold at least inData.members.Count entries.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using ZalviMex.NetworkData;
using ZalviMex;

namespace UGui
{
	public class BattleTeamUI : MonoBehaviour
	{
		public List<CharacterIcon> IconList;
		public List<DOTweenAnimation> AnimList;
		public List<GameObject> EmptyList;
		public List<GameObject> LeaderIcon;
		public List<GameObject> LvImage;

		public LeaderSkillInfoUI LeaderUI;

		public void Refresh(BattleTeamData inData)
		{
			for (int i = 0; i < inData.members.Count; i++)
			{
				var unit = ManagerSave.Player.FindCharacter(inData.members[i]);
				IconList[i].ShowMaxLevel = false;
				IconList[i].Refresh(unit);
				// A null unit or a DataID of 0 counts as an empty slot. Its animation plays and
				// the empty marker shows.
				if (unit != null && unit.DataID != 0)
				{
					AnimList[i].DOPause();

					UIHelper.SetActive(EmptyList[i], false);
					UIHelper.SetActive(LvImage[i], true);
				}
				else
				{
					AnimList[i].DOPlay();

					UIHelper.SetActive(EmptyList[i], true);
					UIHelper.SetActive(LvImage[i], false);
				}

				// 依據inData.leader 來 show LeaderIcon or LeaderSkillInfo
				if (LeaderUI != null && inData.leader == i)
				{
					LeaderUI.Refresh(unit);
				}

				// Only the slot whose index equals inData.leader gets the badge.
				UIHelper.SetActive(LeaderIcon[i], inData.leader == i);
			}
		}

	}
}
