/*
 * Builds the team slot grid from saved pet ids and tracks which slot is focused. Refresh sizes the
 * slots to the player's team space count and fills them in order from the team's pet list. It
 * keeps any earlier focus, defaulting to the first slot. SetFocus moves the highlight so exactly
 * the given slot shows it, and the lookup helpers match slots by character DataID.
 */
using System.Collections.Generic;
using ZalviMex.NetworkData;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
	public class PetTeamUI : MonoBehaviour
	{
		public PetTeamSlotUI SlotUiPrefab;
		public GridLayoutGroup SlotRoot;
		public Transform ObjectBuySlot;

		public List<PetTeamSlotUI> Slots { get; protected set; }

		public PetTeamSlotUI FocusSlot { get; protected set; }

		public void SetFocus(PetTeamSlotUI inSlot)
		{
			FocusSlot = inSlot;

			foreach (var slot in Slots)
			{
				slot.Focus = slot == inSlot;
			}
		}

		public PetTeamData PetTeam { get; protected set; }

		public int TeamSlots { get; protected set; }

		public void Refresh(PetTeamData inPetTeam)
		{
			PetTeam = inPetTeam;

			TeamSlots = ManagerSave.Player.InteractiveData.TeamSpaceCount;

			Slots = SlotRoot.gameObject.GetComponentsInChildren(SlotUiPrefab, TeamSlots);

			// Slots past the pet list stay empty; e.g. 4 team spaces with 2 pets fill slots 0 and
			// 1 and clear 2 and 3. Slots must hold at least TeamSlots entries.
			for (var i = 0; i < TeamSlots; ++i)
			{
				var slot = Slots[i];
				if (i < PetTeam.pets.Count)
				{
					slot.Refresh(ManagerSave.Player.FindCharacter(PetTeam.pets[i]));
				}
				else
				{
					slot.Refresh(null);
				}

				slot.Focus = false;
				slot.Index = i;
			}

			if (ObjectBuySlot != null)
			{
				ObjectBuySlot.SetAsLastSibling();
			}

			// Disabling and re-enabling the grid object runs its disable and enable callbacks,
			// which makes the layout group rebuild.
			SlotRoot.gameObject.SetActive(false);
			SlotRoot.gameObject.SetActive(true);

			if (FocusSlot == null)
			{
				FocusSlot = Slots[0];
			}
			FocusSlot.Focus = true;
		}

		/// <summary>
		/// 根據角色查詢隊伍位置
		/// </summary>
		/// <param name="inCharacter"></param>
		/// <returns></returns>
		public PetTeamSlotUI FindSlot(unitCharacter inCharacter)
		{
			if (Slots == null || Slots.Count == 0 || inCharacter == null)
			{
				return null;
			}

			return Slots.Find(x => x.Data != null && x.Data.DataID == inCharacter.DataID);
		}

		/// <summary>
		/// 取得目前隊伍，第一個有資料的隊伍
		/// </summary>
		/// <returns></returns>
		public PetTeamSlotUI GetFirstActiveSlot()
		{
			if (Slots == null || Slots.Count == 0)
			{
				return null;
			}

			foreach (var slot in Slots)
			{
				if (slot.Data != null)
				{
					return slot;
				}
			}

			return null;
		}

		/// <summary>
		/// 適用於進入組隊界面時，優先顯示最近一次點選的角色的位置，若是角色已經不在隊伍內則顯示第一個有角色的位置
		/// </summary>
		/// <param name="inCharacter"></param>
		/// <returns></returns>
		public PetTeamSlotUI GetLastFocusSlot(unitCharacter inCharacter)
		{
			var slot = FindSlot(inCharacter) ?? GetFirstActiveSlot();

			return slot;
		}
	}
}
