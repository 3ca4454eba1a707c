/*
 * Drives a row of battle item slots. It keeps parallel per-slot lists of item data, skills,
 * remaining and starting counts, and cooldown progress, and pushes them into UIItemUnit views.
 * SetItem builds the lists and plays each skill effect once, and SetSupportItem then places an
 * extra item at slot 5. The pointer handlers track press, enter and exit to show hints and to
 * decide whether a release counts as a click, and ProcessItemClick checks count and cooldown
 * before raising ClickItemEvent. UpdateItemProgress advances cooldowns each call, and a toggled
 * cheat flag skips the count and cooldown checks and freezes counts.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Obrivel;
using UGui;
using UnityEngine;
using UnityEngine.UI;

namespace ZalviMex
{
	public class UIItemController : MonoBehaviour
	{
		/// <summary>
		/// The support item always uses slot 5. SetSupportItem first fills the slots that no item
		/// took with empty entries, so it lands at index 5 however many items were set.
		/// </summary>
		public const int SupportIdx = 5;
		public List<UIItemUnit> UIItemList;

		/// <summary>
		/// These six lists are parallel and indexed by slot, so every add or overwrite must touch
		/// all of them or later indexing goes out of step.
		/// </summary>
		public List<unitItem> ItemInfoList;
		public List<baseSkill[]> SkillInfoList;
		public List<int> ItemCountList;
		/// <summary>
		/// Starting count per slot, kept apart from ItemCountList so GetTotalUseItemCount can
		/// subtract what remains.
		/// </summary>
		public List<int> ItemTotalCount;
		/// <summary>
		/// ItemCD is elapsed cooldown time counting up, and ItemCdTimeData is the full cooldown. A
		/// slot is ready once ItemCD reaches ItemCdTimeData, and both start equal, so items begin
		/// ready.
		/// </summary>
		public List<float> ItemCD;
		public List<float> ItemCdTimeData;

		public Button RemoveSupportButton;

		/// <summary>
		/// These three fields carry one press across the pointer trigger events. NowSelectidx is
		/// the slot last pressed or entered.
		/// </summary>
		public int NowSelectidx;
		public bool IsPointDown;
		public bool IsEnterIcon;

		public DelegateClickItem ClickItemEvent;

		public Sprite BackSpriteIce;
		public Sprite BackSpriteFire;
		public Sprite BackSpriteEarth;
		public Sprite BackSpriteThunder;
		public Sprite BackSpriteNormal;
		public Sprite ButtonSpriteIce;
		public Sprite ButtonSpriteFire;
		public Sprite ButtonSpriteEarth;
		public Sprite ButtonSpriteThunder;
		public Sprite ButtonSpriteNormal;

		
		/// <summary>
		/// Toggled by CheatFullItem. While set, clicks ignore count and cooldown, and AddCount and
		/// RemoveCount do nothing.
		/// </summary>
		private bool bCheat;

		/// <summary>
		/// Replaces every list. count needs at least item.Count entries, and UIItemList needs as
		/// many units, because UIItemList[i] is indexed without a bound check.
		/// </summary>
		public void SetItem(InitBattleItemData inData)
		{
			var item = inData.Item;
			var count = inData.Count;

			this.ItemInfoList = new List<unitItem>();
			this.SkillInfoList = new List<baseSkill[]>();
			this.ItemCountList = new List<int>();
			this.ItemTotalCount = new List<int>();
			this.ItemCD = new List<float>();
			this.ItemCdTimeData = new List<float>();

			for (int i = 0; i < item.Count; i++)
			{
				this.ItemCountList.Add(count[i]);
				this.ItemTotalCount.Add(count[i]);
				this.ItemInfoList.Add(item[i]);
				this.ItemCD.Add(item[i].CoolDownTime);
				this.ItemCdTimeData.Add(item[i].CoolDownTime);
				// An item whose ItemInfo is disabled gets a fresh two-element array instead of its
				// own skills.
				this.SkillInfoList.Add(item[i].ItemInfo.Enable ? item[i].SkillInfo : (new baseSkill[2]));
			}
			for (int i = 0; i < item.Count; i++)
			{
				this.SetItemImage(i, this.ItemInfoList[i].Picture, this.ItemInfoList[i].Property, this.ItemInfoList[i].IsAttackTypeIcon);
				this.SetCount(i, this.ItemCountList[i]);
				this.SetCoolDown(i);
				this.UIItemList[i].SetSimpleHintText(this.ItemInfoList[i].SimpleDescription);
				this.UIItemList[i].ShowSimpleHint(false, 0);
			}

			//미리 스킬들을 로딩시켜준다.
			List<string> EffectList=new List<string>();
			// Collects the main and sub effect IDs of enabled skills. Duplicates are kept, so an
			// effect shared by two skills is played twice below.
			for (int j = 0; j < this.SkillInfoList.Count; j++)
			{
				for (int k = 0; k < this.SkillInfoList[j].Length; k++)
				{
					if (this.SkillInfoList[j][k].Enable)
					{
						if (string.IsNullOrEmpty(this.SkillInfoList[j][k].EffectID)==false)
							EffectList.Add(this.SkillInfoList[j][k].EffectID);
						if (string.IsNullOrEmpty (this.SkillInfoList [j] [k].SubEffectID) == false)
						{
							EffectList.Add(this.SkillInfoList[j][k].SubEffectID);
						}
					}
				}
			}

			Vector3 pos = new Vector3(0, -100, 0);
			for (int i = 0; i < EffectList.Count; i++)
			{
				Singleton<VisualEffectSingleton>.Instance.Play(EffectList[i], pos, Vector3.zero, true);
			}
		}

		/// <summary>
		/// Builds the item from inID and puts it at SupportIdx. For example, after SetItem with 3
		/// items, the loop pads indices 3 and 4, then the count equals 5, so the item is appended
		/// at 5. With 6 or more entries, index 5 is overwritten instead.
		/// </summary>
		public void SetSupportItem(int inID, int inCount)
		{
			var item = new unitItem();
			item.Item_SetInfo(inID);

			int count = 0;
			count = inCount;

			item.OwnerCount = inCount;
			// Slots before it that no item took stay empty (no item, no count).
			while (this.ItemCountList.Count < UIItemController.SupportIdx)
			{
				this.ItemCountList.Add(0);
				this.ItemTotalCount.Add(0);
				this.ItemInfoList.Add(new unitItem());
				this.ItemCD.Add(0);
				this.ItemCdTimeData.Add(0);
				this.SkillInfoList.Add(new baseSkill[0]);
			}
			// Count is at most 5 here only when the padding just ran or the list already had
			// exactly 5 entries, so the append always lands at index 5.
			if (this.ItemCountList.Count <= UIItemController.SupportIdx)
			{
				this.ItemCountList.Add(count);
				this.ItemTotalCount.Add(inCount);
				this.ItemInfoList.Add(item);
				this.ItemCD.Add(item.CoolDownTime);
				this.ItemCdTimeData.Add(item.CoolDownTime);
				this.SkillInfoList.Add(item.ItemInfo.Enable ? item.SkillInfo : (new baseSkill[2]));
			}
			else
			{
				this.ItemCountList[UIItemController.SupportIdx] = count;
				this.ItemTotalCount[UIItemController.SupportIdx] = inCount;
				this.ItemInfoList[UIItemController.SupportIdx] = item;
				this.ItemCD[UIItemController.SupportIdx] = item.CoolDownTime;
				this.ItemCdTimeData[UIItemController.SupportIdx] = item.CoolDownTime;
				this.SkillInfoList[UIItemController.SupportIdx] = item.ItemInfo.Enable ? item.SkillInfo : (new baseSkill[2]);
			}

			// UIItemList must hold at least six units, because the unit at index 5 is indexed
			// directly below.
			this.SetItemImage(UIItemController.SupportIdx, this.ItemInfoList[UIItemController.SupportIdx].Picture, this.ItemInfoList[UIItemController.SupportIdx].Property, this.ItemInfoList[UIItemController.SupportIdx].IsAttackTypeIcon);
			this.SetCount(UIItemController.SupportIdx, this.ItemCountList[UIItemController.SupportIdx]);
			this.SetCoolDown(UIItemController.SupportIdx);

			this.UIItemList[UIItemController.SupportIdx].SetSimpleHintText(this.ItemInfoList[UIItemController.SupportIdx].SimpleDescription);
			this.UIItemList[UIItemController.SupportIdx].ShowSimpleHint(false, 0);
		}

		public void ActiveSupportItem(bool bActive)
		{
			this.UIItemList[UIItemController.SupportIdx].ActiveUnit(bActive);
		}

		public void ShowSupportItem(bool bShow)
		{
			this.UIItemList[UIItemController.SupportIdx].ShowItem(bShow);
		}

		public void ShowRemoveSupportButton(bool bShow)
		{
			UIHelper.SetActive(this.RemoveSupportButton, bShow);
		}

		public void ShowItemUnit(bool bShow)
		{
			for (int i = 0; i < this.UIItemList.Count; i++)
			{
				this.UIItemList[i].ShowItem(bShow);
			}
		}
		public void ActiveItemUnit(bool bActive)
		{
			for (int i = 0; i < this.UIItemList.Count; i++)
			{
				this.UIItemList[i].ActiveUnit(bActive);
			}
		}

		/// <summary>
		/// The first three guards reject out-of-range slots, empty slots (DataID &lt;= 0, which
		/// covers padding entries) and slots with no skills (padding uses an empty array).
		/// </summary>
		public void ProcessItemClick(int idx)
		{
			if (idx >= ItemInfoList.Count) return;
			if (ItemInfoList[idx].DataID <= 0) return;
			if (SkillInfoList[idx].Length == 0) return;

			//개수 0일때 사용..
			if (this.ItemCountList[idx] <= 0 && !bCheat)
			{
				this.PlayItemUICancel(idx);
				return;
			}

			//쿨다운 안되면
			if (ItemCD[idx] < ItemCdTimeData[idx] && !bCheat)
			{
				this.PlayItemUICancel(idx);
				return;
			}

			// This method changes neither count nor cooldown. RemoveCount does both, and
			// ClickItemEvent receives the slot index, item and skills.
			this.PlayTapVfx(idx);

			if (this.ClickItemEvent != null)
				this.ClickItemEvent(idx, ItemInfoList[idx], SkillInfoList[idx]);
		}

		public void ProcessOnHold(int idx)
		{
			// 200508 기획에서 안쓰기로 결정
			Debug.Log("ProcessOnHold: " + idx);
		}

		/// <summary>
		/// An empty picture hides the slot. Otherwise the sprite loads asynchronously into
		/// ItemImage, and BackImage is enabled only for attack-type icons. The property switch runs
		/// in both cases, so hidden slots still get property sprites.
		/// </summary>
		public void SetItemImage(int idx, string strPicture, E_Property eType, bool bAttackType)
		{
			if (idx >= UIItemList.Count) return;
			var unit = UIItemList[idx];

			if (string.IsNullOrEmpty(strPicture))
			{
				unit.ShowItem(false);
			}
			else
			{
				ManagerBundle.GameBundle.GetSpriteAsync(strPicture, E_BundleKind.Items, unit.ItemImage, true);
				if (unit != null)
				{
					UIHelper.SetEnable(unit.BackImage, bAttackType);
				}
			}

			switch (eType)
			{
				case E_Property.Earth:
					unit.BackImage.sprite = BackSpriteEarth;
					unit.MaskImage.sprite = ButtonSpriteEarth;
					unit.ButtonImage.sprite = ButtonSpriteEarth;
					break;
				case E_Property.Fire:
					unit.BackImage.sprite = BackSpriteFire;
					unit.MaskImage.sprite = ButtonSpriteFire;
					unit.ButtonImage.sprite = ButtonSpriteFire;
					break;
				case E_Property.Ice:
					unit.BackImage.sprite = BackSpriteIce;
					unit.MaskImage.sprite = ButtonSpriteIce;
					unit.ButtonImage.sprite = ButtonSpriteIce;
					break;
				case E_Property.Thunder:
					unit.BackImage.sprite = BackSpriteThunder;
					unit.MaskImage.sprite = ButtonSpriteThunder;
					unit.ButtonImage.sprite = ButtonSpriteThunder;
					break;
				default:
					unit.BackImage.sprite = BackSpriteNormal;
					unit.MaskImage.sprite = ButtonSpriteNormal;
					unit.ButtonImage.sprite = ButtonSpriteNormal;
					break;
			}
		}

		/// <summary>
		/// A zero total would divide by zero, so the mask is shown fully filled instead.
		/// </summary>
		public void SetItemMask(int idx, float iNow, float iTotal)
		{
			if (idx >= UIItemList.Count) return;
			if (iTotal == 0)
				UIItemList[idx].SetMaskFillAmount(1, 1);
			else
				UIItemList[idx].SetMaskFillAmount(iNow, iTotal);
		}

		public void SetCount(int idx, int inCount)
		{
			if (idx >= UIItemList.Count) return;
			this.UIItemList[idx].SetCount(inCount);
		}

		/// <summary>
		/// ItemTotalCount is left alone, so added items lower the used total. For example, start 3,
		/// then AddCount makes 4, and GetTotalUseItemCount gives -1 for that slot.
		/// </summary>
		public void AddCount(int idx)
		{
			if (idx >= this.ItemCountList.Count) return;
			if (bCheat) return;
			int count;
			this.ItemCountList[idx] = count = this.ItemCountList[idx] + 1;
			SetCount(idx, count);
		}

		/// <summary>
		/// With bBingo the count is kept and the BINGO leader skill fires at the slot. Either way
		/// the cooldown restarts from zero.
		/// </summary>
		public void RemoveCount(int idx, bool bBingo = false)
		{
			if (idx >= this.ItemCountList.Count) return;
			if (bCheat) return;
			if (bBingo)
			{
				Singleton<LeaderSkillSingleton>.Instance.OnSkill(eLeaderSkill.BINGO, this.UIItemList[idx].GetTransform());
			}
			else
				this.ItemCountList[idx]--;
			
			this.SetCount(idx, this.ItemCountList[idx]);

			this.ItemCD[idx] = 0;
			this.SetCoolDown(idx);
		}

		/// <summary>
		/// There is no bound check and the cooldown mask is not refreshed, so a change to or from
		/// zero shows up at the next SetCoolDown.
		/// </summary>
		public void SetItemDataCount(int idx, int inValue)
		{
			this.ItemCountList[idx] = inValue;
			this.SetCount(idx, inValue);
		}

		public void SetItemDataTotal(int idx, int inValue)
		{
			this.ItemTotalCount[idx] = inValue;
		}

		public int GetItemCount(int idx)
		{
			if (idx >= this.ItemCountList.Count) return 0;
			return this.ItemCountList[idx];
		}
		
		/// <summary>
		/// inValue is elapsed cooldown time, not remaining time.
		/// </summary>
		public void SetCDData(int idx, float inValue)
		{
			this.ItemCD[idx] = inValue;
			this.SetCoolDown(idx);
		}

		/// <summary>
		/// With zero items the mask is shown fully filled.
		/// </summary>
		public void SetCoolDown(int idx)
		{
			// ItemCountList is indexed directly, so it must be at least as long as the index that
			// passes this UIItemList check. Otherwise SetCD fills the mask with 1 minus elapsed
			// over full.
			if (idx >= UIItemList.Count) return;
			if (this.ItemCountList[idx] == 0)
				this.UIItemList[idx].SetMaskFillAmount(1, 1);
			else
				this.UIItemList[idx].SetCD(this.ItemCD[idx], ItemCdTimeData[idx]);
		}

		/// <summary>
		/// Sets elapsed time to a fraction of the full cooldown. For example, full 10 s with rate
		/// 0.4 gives elapsed 4 and a mask of 0.6, and rate 1 makes the slot ready.
		/// </summary>
		public void SetCoolDown(int idx, float inRate)
		{
			if (idx >= ItemCD.Count) return;
			float CD = ItemCdTimeData[idx] * inRate;
			this.ItemCD[idx] = CD;
			this.SetCoolDown(idx);
		}

		public Transform GetUITransform(int idx)
		{
			if (idx >= UIItemList.Count) return null;
			return UIItemList[idx].GetTransform();
		}
		public Vector3 GetUIPosition(int idx)
		{
			if (idx >= UIItemList.Count) return Vector3.zero;
			return UIItemList[idx].GetTransform().position;
		}
		public void CheatFullItem()
		{
			bCheat = !bCheat;
		}

		/// <summary>
		/// Meant to run each frame, with fRate scaling progress. Elapsed keeps growing past the
		/// full time, and SetCD clamps the mask to 0. Empty slots still accumulate time but their
		/// mask is not redrawn.
		/// </summary>
		public void UpdateItemProgress(float fRate = 1.0f)
		{
			for (int i = 0; i < this.ItemCD.Count; i++)
			{
				this.ItemCD[i] += Time.deltaTime * fRate;
				if (this.ItemCountList[i] != 0)
					this.SetCoolDown(i);
			}
		}

		public void PlayItemUICancel(int idx)
		{
			if(idx >= UIItemList.Count) return;
			this.UIItemList[idx].PlayPunch();
		}

		public void PlayTapVfx(int idx)
		{
			if (idx >= UIItemList.Count) return;
			this.UIItemList[idx].PlayTapVfx();
		}

		public string GetItemIconName(int idx)
		{
			return this.ItemInfoList[idx].Icon;
		}

		public void PlayItemText(int idx, string inString, float inTime)
		{
			if (idx >= UIItemList.Count) return;
			this.UIItemList[idx].PlayText(inString, inTime);
		}

		//On Event Trigger
		public void OnTriggerPointEnter(int idx)
		{
			// Enter and exit matter only while a press is in progress. Dragging onto another slot
			// moves the selection, hint and press scale there.
			if (!this.IsPointDown) return;
			this.IsEnterIcon = true;
			this.NowSelectidx = idx;
			this.ShowItemSimpleHint(true, idx, 0);
			this.PlayClick(true, idx);
		}

		public void OnTriggerPointExit(int idx)
		{
			if(!this.IsPointDown) return;
			this.IsEnterIcon = false;
			// Hides the hint on the last selected slot, which is the one whose hint was shown.
			this.ShowItemSimpleHint(false, this.NowSelectidx, 0);
			this.PlayClick(false, idx);
		}

		public void OnTriggerPointDown(int idx)
		{
			// The hint fades in only after 0.3 s, so a quick release finds it still hidden and
			// counts as a click.
			this.IsPointDown = true;
			this.IsEnterIcon = true;
			this.NowSelectidx = idx;
			this.ShowItemSimpleHint(true, idx, 0.3f);
			this.PlayClick(true, idx);
		}

		public void OnTriggerPointUp(int idx)
		{
			if (this.IsPointDown && this.IsEnterIcon)
			{
				// 클릭 보정
				this.PlayClick(false, this.NowSelectidx);
				// A click fires only if the hint is not yet mostly visible. A long hold only shows
				// the description. The check and the click both use the last entered slot.
				if (!this.IsSimpleHintActive(this.NowSelectidx)) this.ProcessItemClick(this.NowSelectidx);
			}
			// Runs even when the release is outside an icon, so the hint is always hidden and the
			// press always ends.
			this.ShowItemSimpleHint(false, this.NowSelectidx, 0);
			this.IsPointDown = false;
		}

		public void ShowItemSimpleHint(bool bShow, int idx = 0, float delay = 0)
		{
			if (idx >= UIItemList.Count) return;
			this.UIItemList[idx].ShowSimpleHint(bShow, delay);
		}

		public void ActiveItemSimpleHint(bool bActive, int idx = 0)
		{
			if (idx >= UIItemList.Count) return;
			this.UIItemList[idx].SimpleHintEnable(bActive);
		}

		public void ActiveAllSimpleHint(bool bActive)
		{
			for (int i = 0; i < this.UIItemList.Count; i++)
			{
				this.UIItemList[i].SimpleHintEnable(bActive);
			}
		}

		public bool IsSimpleHintActive(int idx = 0)
		{
			if (idx >= this.UIItemList.Count) return false;
			return this.UIItemList[idx].IsSimpleHintShowing();
		}

		/// <summary>
		/// false cancels any press and disables every hint object. true only re-enables the hint
		/// objects.
		/// </summary>
		public void DeselectItem(bool bShow)
		{
			if (bShow)
			{
				this.ActiveAllSimpleHint(true);
			}
			else
			{
				this.IsPointDown = false;
				this.IsEnterIcon = false;
				this.ShowItemSimpleHint(false, this.NowSelectidx, 0);
				this.ActiveAllSimpleHint(false);
			}
		}

		public void PlayClick(bool bPlay, int idx)
		{
			if (idx >= UIItemList.Count) return;
			this.UIItemList[idx].PlayClick(bPlay);
		}
		/// <summary>
		/// Sums the starting count minus the remaining count over all slots. For example, starts
		/// [3,2] with remaining [1,2] gives 2. Padding slots add 0.
		/// </summary>
		public int GetTotalUseItemCount()
		{
			int TotalCnt = 0;
			for (int i = 0; i < this.ItemTotalCount.Count; i++)
			{
				TotalCnt += ItemTotalCount[i] - this.ItemCountList[i];
			}
			return TotalCnt;
		}

		/// <summary>
		/// Indexes slot 5 directly, so UIItemList must hold at least six entries.
		/// </summary>
		public Transform GetSupportIconTransform()
		{
			if(this.UIItemList[UIItemController.SupportIdx] != null)
				return this.UIItemList[UIItemController.SupportIdx].transform; 

			return null;
		}

		/// <summary>
		/// Clears only the shown count and disables the unit. ItemCountList keeps its value, and
		/// SetCoolDown reads that stored count.
		/// </summary>
		public void OnRemoveSupportClicked()
		{
			UIAudioHelper.Play(eAudioType.Cancel);

			this.SetCount(UIItemController.SupportIdx, 0);
			this.SetCoolDown(UIItemController.SupportIdx);

			this.ActiveSupportItem(false);
		}
	}
}
