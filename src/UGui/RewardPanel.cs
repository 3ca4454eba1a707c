/*
 * Modal panel that plays a RewardIconList for a RewardData and only then lets the player confirm.
 * Refresh stores the data and callback, shows the blocking layer and hides confirm. The sequence
 * starts at once when there is no PanelAnimator, otherwise in AfterOpen. Tapping the block layer
 * skips the animations. The list's finish callback shows confirm and broadcasts RewardPanelReady,
 * and confirming closes the panel and fires the stored callback once.
 */
using UGui;
using System;
using ZalviMex.NetworkData;
using UnityEngine;
using UnityEngine.UI;
using Util;

namespace UGui
{
	public class RewardPanel : BaseUiPanel
	{
		public const string Name = "UGuiPrefabs/RewardPanel";

		public GameObject ParticleCacheRoot;
		public float NextItemDealy;

		public RewardIconList RewardIconListUi;
		public Button ButtonConfirm;
		public Button BlockPanel;

		public RewardData Data { get; protected set; }

		private Action _finishedCalblack;

		public override void OnBackButtonClicked()
		{
			UIAudioHelper.Play(eAudioType.Enter);

			// Back only acts once confirm is visible, so the sequence cannot be left midway.
			if (UIHelper.GetActive(ButtonConfirm))
			{
				ButtonConfirm.onClick.Invoke();
			}
		}

		public void Refresh(RewardData inRewardData, Action inFinishedCallback = null)
		{
			Data = inRewardData;

			_finishedCalblack = inFinishedCallback;

			UIHelper.SetActive(ButtonConfirm, false);
			UIHelper.SetActive(BlockPanel, true);
			RewardIconListUi.Reset();

			if (PanelAnimator == null)
			{
				ShowReward();
			}
		}

		public override void AfterOpen()
		{
			if (PanelAnimator != null)
			{
				ShowReward();
			}
		}

		protected void ShowReward()
		{
			if (Data == null) return;

			RewardIconListUi.Refresh(PanelCanvas, Data, NextItemDealy, () =>
			{
				UIHelper.SetActive(ButtonConfirm, true);
				UIHelper.SetActive(BlockPanel, false);
				FrameworkManager.Instance.SendMessage("RewardPanelReady");
			});
		}

		public void OnButtonConfirmClicked()
		{
			UIAudioHelper.Play(eAudioType.Enter);

			ClosePanel();

			if (_finishedCalblack != null)
			{
				_finishedCalblack();
				// Cleared so a second confirm does not call it again.
				_finishedCalblack = null;
			}
		}
		
		public override void AfterClose()
		{
			RewardIconListUi.Reset();
			UIHelper.SetActive(ButtonConfirm, false);
			UIHelper.SetActive(BlockPanel, true);

			if (Data.characters != null)
			{
				if (Data.characters.Find(x => x.character_id == 12002) != null &&
					SceneHelper.CheckScene(E_Scene.MainEvent))
				{
					FrameworkManager.Instance.SendMessage("EVENT_12002_GET");
				}
			}
		}

		public void OnBlockPanelClicked()
		{
			UIAudioHelper.Play(eAudioType.Enter);

			UIHelper.SetActive(BlockPanel, false);
			// Hidden first so the skip is requested only once.
			RewardIconListUi.SkipPlay();
		}
	}
}
