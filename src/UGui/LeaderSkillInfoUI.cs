/*
 * Fills a leader-skill panel with a title, a description and an icon, taken from either a
 * character or a leader-skill record. Both paths take the description from the skill record when
 * its id is above zero, and otherwise from the game data by skill type. They then format it with
 * the first three parameters and pass the record to UpdateIcon. Refresh(bool) either replaces the
 * title with the localized BattleLeader_ToyBuff message and hides the text, or appends that
 * message to the title.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
	public class LeaderSkillInfoUI : MonoBehaviour
	{
		public Text SkillName;
		public Text SkillText;

		public Image ImageIcon;
		public Image ImageDefault;
		
		public void Refresh(unitCharacter inCharacter)
		{
			UIHelper.SetActive(SkillName, inCharacter != null);
			UIHelper.SetActive(SkillText, inCharacter != null);

			if (inCharacter == null)
			{
				return;
			}
			
			//隊長技描述
			string inDesc = inCharacter.LeaderSKillId > 0 ? inCharacter.LeaderSkillData.Description : ManagerData.GameData.GetLeaderSkillDescription(inCharacter.LeaderSkill);
			var values = inCharacter.LeaderPara;
			// Uses values[0..2] as {0}..{2}, so the parameter array needs at least three entries;
			// e.g. "Atk +{0}%" with 20 first gives "Atk +20%".
			inDesc = string.Format(inDesc, values[0], values[1], values[2]);

			UIHelper.SetText(SkillName, inCharacter.LeaderTitle);
			UIHelper.SetText(SkillText, inDesc);
			UpdateIcon(inCharacter.LeaderData);
		}

		public void Refresh(LeaderSkillData inData)
		{
			//隊長技描述
			string inDesc = inData.SkillId > 0 ? inData.SkillData.Description : ManagerData.GameData.GetLeaderSkillDescription(inData.eType);
			var values = inData.Parameter;
			inDesc = string.Format(inDesc, values[0], values[1], values[2]);

			UIHelper.SetText(SkillName, inData.Name);
			UIHelper.SetText(SkillText, inDesc);
			UpdateIcon(inData);
		}

		public void Refresh(bool bClear)
		{
			if (bClear)
			{
				UIHelper.SetText(SkillName, LocalizeManager.Instance.GetMessage("BattleLeader_ToyBuff"));
				UIHelper.SetText(SkillText, string.Empty);
				UIHelper.SetActive(SkillText,false);
			}
			else
			{
				//名稱欄已有內容則加在後面
				if (SkillName != null)
				{
					// Appends to the title already shown, e.g. "X" becomes "X+" followed by the
					// message.
					UIHelper.SetText(SkillName,string.Format("{0}+{1}", SkillName.text, LocalizeManager.Instance.GetMessage("BattleLeader_ToyBuff")));
				}
			}
		}

		private void UpdateIcon(LeaderSkillData inData)
		{
			//沒有使用Icon功能
			if (ImageIcon == null)
			{
				return;
			}
			
			//判斷有沒有ICON
			if (string.IsNullOrEmpty(inData.Icon))
			{
				UIHelper.SetActive(ImageIcon, false);
				UIHelper.SetActive(ImageDefault, true);
				return;
			}

			// The path joins the configured leader icon folder with the icon name for a Resources
			// lookup.
			var path = ManagerInfo.LeaderIconPath + inData.Icon;
			
			//讀取Icon
			var texture = Resources.Load<Sprite>(path);
			
			//Icon不存在使用預設值
			if (texture != null)
			{
				UIHelper.SetActive(ImageIcon, true);
				UIHelper.SetActive(ImageDefault, false);
				ImageIcon.sprite = texture;
			}
			else
			{
				UIHelper.SetActive(ImageIcon, false);
				UIHelper.SetActive(ImageDefault, true);
			}
		}
	}
}
