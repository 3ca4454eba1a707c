/*
 * Shows a team's total HP, attack and defence, summed from each member's buffed stats, and colours
 * each total against a stored baseline. The baseline changes only when Refresh is called with
 * inReset, so later refreshes show whether a team edit raised, lowered or kept each total.
 */
using System.Collections.Generic;
using ZalviMex;
using ZalviMex.NetworkData;
using UnityEngine.UI;

namespace UGui
{
	public class TeamInfoUI : UnityEngine.MonoBehaviour
	{
		public Text TextTotalHp;
		public Text TextTotalAtk;
		public Text TextTotalDef;

		public Text LabelHp;
		public Text LabelAtk;
		public Text LabelDef;

		protected int OldHp;
		protected int OldAtk;
		protected int OldDef;
		
		protected int NewHp;
		protected int NewAtk;
		protected int NewDef;
		
		public void Refresh(BattleTeamData inTeam, bool inReset = false)
		{
			// inTeam must be non-null, since its members are read directly.
			var team = TeamToCharacters(inTeam.members);

			//計算數值
			NewHp = NewAtk = NewDef = 0;
			// Members are resolved by TeamToCharacters, which skips id 0 and ids with no saved
			// character, so an empty team gives totals of 0.
			foreach (var character in team)
			{
				NewHp += character.HpPlusBuff;
				NewAtk += character.AtkPlusBuff;
				NewDef += character.DefPlusBuff;
			}

			UIHelper.SetText(TextTotalHp, NewHp.ToString());
			UIHelper.SetText(TextTotalAtk, NewAtk.ToString());
			UIHelper.SetText(TextTotalDef, NewDef.ToString());

			//重算
			if (inReset)
			{
				OldHp = NewHp;
				OldAtk = NewAtk;
				OldDef = NewDef;
			}
			
			// E.g. a baseline attack of 1000 and a new total of 1100 turn the label and value
			// green; a total of 900 turns them red.
			RefreshTextColor(NewHp, OldHp, LabelHp, TextTotalHp);
			RefreshTextColor(NewAtk, OldAtk, LabelAtk, TextTotalAtk);
			RefreshTextColor(NewDef, OldDef, LabelDef, TextTotalDef);
		}

		/// <summary>
		/// Colours are fetched by name on every call.
		/// </summary>
		protected void RefreshTextColor(int inNewValue, int inOldValue, params Text[] inTexts)
		{
			var colorGreen = ColorSetting.Instance.GetTextColor("TextGreen");
			var colorRed = ColorSetting.Instance.GetTextColor("TextRed");
			var colorWhite = ColorSetting.Instance.GetTextColor("TextWhite");

			//新數值大於舊數值表是變強了變綠
			if (inNewValue > inOldValue)
			{
				SetTextsColor(colorGreen, inTexts);
			}
			//新數值小於舊數值代表變弱了
			else if (inNewValue < inOldValue)
			{
				SetTextsColor(colorRed, inTexts);
			}
			//新數值等於表示不變
			else
			{
				SetTextsColor(colorWhite, inTexts);
			}
		}

		protected void SetTextsColor(UnityEngine.Color inColor, params Text[] inTexts)
		{
			foreach (var text in inTexts)
			{
				text.SetColor(inColor);
			}
		}
		
		private IEnumerable<unitCharacter> TeamToCharacters(ICollection<int> inTeamList)
		{
			var list = new List<unitCharacter>();
			if (inTeamList == null || inTeamList.Count == 0)
			{
				return list;
			}

			foreach (var id in inTeamList)
			{
				if (id == 0)
				{
					continue;
				}

				var character = ManagerSave.Player.FindCharacter(id);
				if (character != null)
				{
					list.Add(character);
				}
			}
			return list;
		}
	}
}
