/*
 * Runs the pet-team editing page, linking the team slots in PetTeamUi with the character list in
 * CharacterListUi. Focus changes go through the FocusSlot setter, so both views highlight the same
 * slot and character. Clicking a list character either clears the slot holding it or puts it into
 * the focused slot. Each change proceeds only when RemovePet returns true, and afterwards the
 * preview shows the focused slot's character.
 */
using ZalviMex.NetworkData;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UGui
{
	public class PetTeamPage : MonoBehaviour
	{
		public CharacterListUI CharacterListUi;
		public CharacterIcon Info;
		public Text TextSelectedCount;
		public SourceLoader CharacterLoader;
		public MeshRenderer CharacterRenderer;
		public SkeletonAnimation CharacterSkeletion;
		public PetTeamUI PetTeamUi;

		public PetTeamSlotUI FocusSlot
		{
			get { return PetTeamUi.FocusSlot; }
			set
			{
				PetTeamUi.SetFocus(value);
				CharacterListUi.SetFocus(value == null ? null : value.Data);
			}
		}

		public TeamsData TempTeam { get; protected set; }

		public void Refresh(TeamsData inTeamsData)
		{
			TempTeam = inTeamsData;
			Refresh();
		}

		/// <summary>
		/// Reads PetTeamUi.FocusSlot.Data directly, so a focused slot must exist before this runs.
		/// </summary>
		public void Refresh()
		{
			RefreshCharacterInfo(PetTeamUi.FocusSlot.Data);
			RefreshSelectedCount();
		}

		public void RefreshCharacterInfo(unitCharacter inCharacter)
		{
			if (Info != null)
			{
				Info.Refresh(inCharacter);
			}

			if (inCharacter != null)
			{
				CharacterLoader.SetLoader(SourceLoader.E_SourceType.SpineData, inCharacter.Module.sData, inCharacter.Module.sName);
				
				var euler = CharacterLoader.transform.localEulerAngles;
				// A module name containing "(R)" keeps a yaw of 0; any other name is turned 180
				// degrees.
				euler.y = inCharacter.Module.sName.Contains("(R)") ? 0 : 180;
				CharacterLoader.transform.localEulerAngles = euler;

				CharacterSkeletion.PlayAnim(E_Anim.Idle.ToString(), 1);
			}

			CharacterRenderer.gameObject.SetActive(inCharacter != null);
		}

		public void SetPageColor(Color inColor)
		{
		}

		public void OnButtonRemoveCliecked()
		{
			if (FocusSlot == null || FocusSlot.Data == null)
			{
				return;
			}

			if (!RemovePet(FocusSlot.Data))
			{
				return;
			}

			// The list icon is looked up while FocusSlot.Data still holds the character; clearing
			// the slot first would make the lookup use null.
			var icon = CharacterListUi.GetIcon(FocusSlot.Data);
			if (icon != null)
			{
				icon.Selected = false;
			}

			FocusSlot.Refresh(null);
			RefreshCharacterInfo(null);
			RefreshSelectedCount();
		}

		public void OnButtonCharacterClicked(CharacterIcon inIcon)
		{
			if (inIcon == null || inIcon.Data == null)
			{
				return;
			}

			if (FocusSlot == null)
			{
				MessageBox.ShowMessage(MessageBox.E_MessageBoxTitle.Notice, LocalizeManager.Instance.GetMessage("PetTeam_Need_Slot"));
				return;
			}

			// A selected character may sit in a slot other than the focused one, so its slot is
			// found by character and emptied, while the focused slot keeps its content.
			if (inIcon.Selected) //取消選擇
			{
				//找到該夥伴對應的Slot
				var slot = PetTeamUi.FindSlot(inIcon.Character);
				if (slot == null || slot.Data == null)
				{
					return;
				}

				if (!RemovePet(slot.Data))
				{
					return;
				}

				slot.Refresh(null);
				inIcon.Selected = false; //取消選擇
			}
			else
			{
				// An occupied focused slot is swapped: its current character is removed and its
				// list icon deselected before the new one is placed.
				if (FocusSlot.Data != null)
				{
					if (!RemovePet(FocusSlot.Data, true)) //把現有的剔除
					{
						return;
					}
					var icon = CharacterListUi.GetIcon(FocusSlot.Data);
					if (icon != null)
					{
						icon.Selected = false;
					}
				}

				FocusSlot.Refresh(inIcon.Character);
				inIcon.Selected = true; //增加選擇
			}

			// Both branches end by previewing the focused slot, which after a deselect may differ
			// from the slot just cleared.
			RefreshCharacterInfo(FocusSlot.Data);
			RefreshSelectedCount();
		}

		public void OnSlotClicked(PetTeamSlotUI inSlot)
		{
			FocusSlot = inSlot;
			RefreshCharacterInfo(FocusSlot.Data);
		}

		public void OnButtonBuySpaceClicked()
		{
			MessageBox.ShowMessage(MessageBox.E_MessageBoxTitle.Infomation, LocalizeManager.Instance.GetMessage("Label_CantUseSpace"));
		}

		public bool IsInTeam(unitCharacter inCharacter)
		{
			return false;
		}

		public bool IsTeamFull()
		{
			return false;
		}
		
		private void RefreshSelectedCount()
		{
		}
		
		protected bool RemovePet(unitCharacter inCharacter, bool inSwap = false)
		{
			if (inCharacter == null)
			{
				return false;
			}

			return false;
		}
	}
}
