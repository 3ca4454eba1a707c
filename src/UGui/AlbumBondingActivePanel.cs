/*
 * Plays unlock presentations for a list of album team bonds. Refresh stores the list and a
 * completion callback. BeforeOpen snaps the title, labels, icons and lock to their hidden start
 * state, and AfterOpen starts ProcessPerform. For each usable entry, the coroutine reveals the
 * member icons, ability text and title step by step and plays the lock animation to its end. It
 * hides everything before the next entry, then closes the panel with the callback. Refresh must
 * run before AfterOpen, because the coroutine reads BondingList.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using ZalviMex;
using UnityEngine;
using Util;

namespace UGui {
	public class AlbumBondingActivePanel : BaseUiPanel {
		public const string Name = "UGuiPrefabs/AlbumBondingActivePanel";

		/// <summary>
		/// Animator state names: Start is played to reset the lock, Play to unlock it.
		/// </summary>
		public const string LockStartState = "Start";

		public const string LockPlayState = "Play";

		public GameObject Container;

		public AlbumComboIcon IconTemplate;

		public ComboAbilityText AbilityText;

		public UnityEngine.UI.Text TextTitle;

		public UnityEngine.UI.Text TextLabel;

		public UnityEngine.UI.Text TextTeamAbility;

		public Animator LockAnimator;

		public CanvasGroup IconCg;

		public float FadeOutTime;

		public float FadeInTime;

		private List<AlbumComboIcon> IconList;

		private List<AlbumBondingInfo> BondingList;

		private Action FinishCallback;

		private baseAlbumTeam NowCombo;

		private void OnDestroy() {
			IconList = null;
			BondingList = null;
			FinishCallback = null;
		}

		public override void BeforeOpen() {
			PlayUnlock(false);
			PlayIconFade(false, 0f);
			PlayTextTitleTween(false, 0f);
			PlayTextLabelTween(false, 0f);
			PlayTextAbilityTween(false, 0f);
		}

		public void Refresh(List<AlbumBondingInfo> inList, Action inFinishCallback = null) {
			BondingList = inList;
			FinishCallback = inFinishCallback;
		}

		public override void AfterOpen() {
			StartCoroutine(ProcessPerform());
		}

		private IEnumerator ProcessPerform() {
			for (int i = 0; i < BondingList.Count; i++) {
				// Before every entry after the first, the previous one is hidden. With FadeInTime
				// 0.3 and FadeOutTime 0.2 this waits 0.3 s, then 0.7 s. The hide runs even when
				// the previous entry was skipped.
				if (i > 0) {
					PlayUnlock(false);
					PlayIconFade(false, FadeOutTime);
					PlayTextTitleTween(false, FadeInTime);
					yield return new WaitForSeconds(FadeInTime);
					PlayTextLabelTween(false, FadeOutTime);
					PlayTextAbilityTween(false, FadeOutTime);
					yield return new WaitForSeconds(FadeOutTime + 0.5f);
				}
				AlbumBondingInfo ability = BondingList[i];
				NowCombo = ManagerData.GameData.GetAlbumTeamByID(ability.AlbumID);
				// An ability index past the team's list, or a disabled team, skips the entry with
				// no reveal and no wait.
				if (ability.AbilityIndex >= NowCombo.AbilityList.Count || !NowCombo.Enable) {
					continue;
				}
				RefreshIcon(NowCombo.TeamList);
				RefreshAbility(NowCombo.AbilityList[ability.AbilityIndex]);
				UIHelper.SetText(TextTitle, NowCombo.Title);
				// Reveal order is title, then icons, then label and ability text, each followed by
				// a FadeInTime wait, and then the lock plays.
				PlayTextTitleTween(true, FadeInTime);
				yield return new WaitForSeconds(FadeInTime);
				PlayIconFade(true, FadeInTime);
				yield return new WaitForSeconds(FadeInTime);
				PlayTextLabelTween(true, FadeInTime);
				PlayTextAbilityTween(true, FadeInTime);
				yield return new WaitForSeconds(FadeInTime);
				PlayUnlock(true);
				// Waits until the lock animator's current animation ends before moving to the next
				// entry.
				yield return StartCoroutine(AnimatorHelper.WaitAnimationEnd(LockAnimator));
			}
			// Reached after the last entry, or at once when the list is empty.
			ClosePanel(FinishCallback);
		}

		private void RefreshIcon(List<int> inList) {
			// Asks the container for inList.Count icons and refreshes each one with the matching
			// id.
			IconList = Container.GetComponentsInChildren(IconTemplate, inList.Count);
			for (int i = 0; i < IconList.Count; i++) {
				IconList[i].Refresh(inList[i]);
			}
		}

		private void RefreshAbility(TeamAbility inAbility) {
			if (AbilityText != null) {
				AbilityText.SetText(inAbility.Display);
			}
		}

		private void PlayUnlock(bool bPlay) {
			if (LockAnimator == null) {
				return;
			}
			LockAnimator.Play(bPlay ? LockPlayState : LockStartState);
		}

		private void PlayIconFade(bool bFade, float inTime) {
			if (IconCg == null) {
				return;
			}
			if (bFade) {
				IconCg.FadeIn(inTime);
			} else {
				IconCg.FadeOut(inTime);
			}
		}

		private void PlayTextTitleTween(bool bPlay, float inTime) {
			if (TextTitle == null) {
				return;
			}
			TextTitle.DOFade(bPlay ? 1f : 0f, inTime).SetEase(Ease.OutSine);
		}

		private void PlayTextLabelTween(bool bPlay, float inTime) {
			if (TextLabel == null) {
				return;
			}
			// Showing scales to 1 with a bounce; hiding shrinks to 0 with OutSine.
			TextLabel.transform.DOScale(bPlay ? 1f : 0f, inTime).SetEase(bPlay ? Ease.OutBounce : Ease.OutSine);
		}

		private void PlayTextAbilityTween(bool bPlay, float inTime) {
			if (TextTeamAbility == null) {
				return;
			}
			TextTeamAbility.transform.DOScale(bPlay ? 1f : 0f, inTime).SetEase(bPlay ? Ease.OutBounce : Ease.OutSine);
		}
	}
}
