/*
 * Lists a character's skills as SkillIcon entries under a grid, refreshing each with the
 * character's level. A null character hides the entries, and missing skill data leaves the current
 * entries untouched.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UGui
{
	public class SkillInfoUI : MonoBehaviour
	{
		public SkillIcon SkillIconPrefab;
		public UnityEngine.UI.GridLayoutGroup SkillIconRoot;

		private List<SkillIcon> SkillIcons;
		
		private unitCharacter _character;

		public void Refresh(unitCharacter inCharacter)
		{
			_character = inCharacter;

			if (_character == null)
			{
				SkillIconRoot.gameObject.HideComponentsInChildren(SkillIconPrefab);
				return;
			}
		
			//技能資料
			var data = _character.TalentsAllInfo;
			var unlockData = _character.Talents;
				
			if (data == null || unlockData == null)
			{
				return;
			}
			
			// The loop indexes one icon per skill, so this list must hold at least data.Length
			// entries.
			SkillIcons = SkillIconRoot.gameObject.GetComponentsInChildren(SkillIconPrefab, data.Length);

			for (int i = 0, len = data.Length; i < len; i++)
			{
				var icon = SkillIcons[i];
				var skill = data[i];
				icon.Refresh(skill, _character.Level);
			}
		}
	}
}
