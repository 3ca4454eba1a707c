/*
 * Lays out one RewardIcon per owner-kind entry of a RewardData and reveals them in turn from a
 * coroutine. Refresh fills the grid's icons and starts ProcessShowReward. That coroutine
 * auto-scrolls, plays each icon, pauses for character or cosplay reveal panels and waits between
 * ordinary items. It then waits for the last icon's longest effect and calls the finish callback.
 * SkipPlay sets a flag that cuts the timed waits and makes later icons appear without particles.
 */
using UGui;
using System.Collections;
using System;
using System.Collections.Generic;
using ZalviMex;
using ZalviMex.NetworkData;
using UnityEngine;
using UnityEngine.UI;
using Util;

namespace UGui
{
	public class RewardIconList : MonoBehaviour
	{
		public RewardIcon IconPrefab;
		public GridLayoutGroup Grid;
		public ScrollRect Scroll;

		public List<RewardIcon> Icons { get; protected set; }
		public RewardData Data { get; protected set; }
		public List<OwnerKindData> KindDatas { get; protected set; }

		public bool Skip { get; protected set; }

		/// <summary>
		/// Cached on the first Refresh and used as the base of icon names such as name_0, name_1.
		/// </summary>
		private string _prefabName = string.Empty;

		public void SkipPlay()
		{
			Skip = true;
		}

		public void Reset()
		{
			if (Icons != null)
			{
				foreach (RewardIcon icon in Icons)
				{
					icon.Reset();
				}
			}

			IconPrefab.Reset();
		}

		public void Refresh(Canvas inPanelCanvas, RewardData inData, float inNextItemDelay, Action inFinished)
		{
			if (string.IsNullOrEmpty(_prefabName) == true)
			{
				_prefabName = IconPrefab.name;
			}

			Skip = false;

			// Cancels any sequence still running before the icons are reassigned.
			StopAllCoroutines();

			Data = inData;
			// With null data the old icons stay and the finish callback is never called.
			if (Data == null) return;

			KindDatas = Data.GetOwnerKindDatas();

			Icons = Grid.gameObject.GetComponentsInChildren<RewardIcon>(IconPrefab, KindDatas.Count);

			for (int i = 0; i < KindDatas.Count; i++)
			{
				RewardIcon icon = Icons[i];
				OwnerKindData data = KindDatas[i];

				icon.Refresh(data, inPanelCanvas);
				icon.name = _prefabName + "_" + i;
			}

			StartCoroutine(ProcessShowReward(inNextItemDelay, inFinished));
		}

		private IEnumerator ProcessShowReward(float inNextItemDelay, Action inFinsihed)
		{
			Scroll.horizontalNormalizedPosition = 0f;
			int showIcons = 0;
			float extraWait = 0f;

			// Waits one frame end so layout has placed the icons before their rects are read.
			yield return new WaitForEndOfFrame();

			Rect scrollRect = Scroll.GetComponent<RectTransform>().rect;
			
			for (int i = 0; i < Icons.Count; i++)
			{
				RewardIcon icon = Icons[i];
				Rect iconRect = icon.GetComponent<RectTransform>().rect;
				Vector3 iconPos = Scroll.transform.InverseTransformPoint(icon.transform.position);

				// The icon's centre x plus half its width, in scroll-view local space.
				float iconLeftBound = iconPos.x + iconRect.width / 2f;

				// 自動捲到ScrollView最右邊
				if (iconLeftBound >= scrollRect.max.x)
				{
					// For example, with 3 icons fitting and 6 in total, icon 3 gives (0+1)/3 ≈
					// 0.33 and icon 5 gives 3/3 = 1.
					float normalizedPos = (float)(Mathf.Clamp(i - showIcons, 0, int.MaxValue) + 1) /
						(float)(Mathf.Clamp(Icons.Count - showIcons, 1, int.MaxValue));

					Scroll.horizontalNormalizedPosition = normalizedPos;
				}
				else
				{
					showIcons++;
				}

				icon.Play(Skip);

				// Overwritten each pass, so only the last icon's wait time remains for the final
				// pause.
				extraWait = icon.MaxWaitTime;

				if (icon.Icon.Kind == E_OwnerKind.Character)
				{
					yield return StartCoroutine(ProcessShowCharacter(icon.Icon.DataId));
				}
				else if (icon.Icon.Kind == E_OwnerKind.Cosplay)
				{
					yield return StartCoroutine(ProcessShowCosplay(icon.Icon.DataId));
				}
				else if (i < Icons.Count - 1)
				{
					float iconWaitTime = Time.time + inNextItemDelay;
					while (Skip == false && iconWaitTime > Time.time)
					{
						yield return new WaitForEndOfFrame();
					}
				}
			}
			
			float extraWaitTime = Time.time + extraWait;
			while (Skip == false && extraWaitTime > Time.time)
			{
				yield return new WaitForEndOfFrame();
			}

			if (inFinsihed != null)
			{
				inFinsihed();
			}
		}

		private IEnumerator ProcessShowCharacter(int inCharacterId)
		{
			// Shared flag; it is cleared only when the detail panel's callback fires, which ends
			// the loop below.
			WaitShowCharacter = true;

			unitCharacter character = new unitCharacter();
			character.Character_SetInfo(inCharacterId);
			character.Level = 1;

			PetIsComing comingPanel = CanvasControl.Instance.ShowPanel<PetIsComing>("UGuiPrefabs/PetIsComing");
			comingPanel.Refresh(character, () => {
				var detailPanel = CanvasControl.Instance.ShowPanel<CharacterDetailPanel>("UGuiPrefabs/CharacterDetailPanel");
				detailPanel.Refresh(character, () =>
				{
					WaitShowCharacter = false;
				});
			});

			while (WaitShowCharacter)
			{
				yield return new WaitForEndOfFrame();
			}
		}

		private IEnumerator ProcessShowCosplay(int cosplayId)
		{
			unitCosplay cosplay = ManagerData.GameData.GetCosplayById(cosplayId);

			// An unknown cosplay id shows no panel and lets the sequence continue.
			if (cosplay == null)
			{
				yield break;
			}

			WaitShowCharacter = true;

			unitCharacter character = new unitCharacter();
			character.Character_SetInfo(cosplay.CharacterId);
			character.Level = 1;
			character.CosplayId = cosplay.ID;

			PetIsComing comingPanel = CanvasControl.Instance.ShowPanel<PetIsComing>("UGuiPrefabs/PetIsComing");
			comingPanel.Refresh(character, () =>
			{
				WaitShowCharacter = false;
			});

			while (WaitShowCharacter)
			{
				yield return new WaitForEndOfFrame();
			}
		}

		private bool WaitShowCharacter;
	}
}
