/*
 * Shows progress toward praise milestones kept in Steps, whose last entry is the goal. Refresh
 * binds the data and the bar. RefreshResult then works out the current step, check marks, button
 * label and the swinging prize tween. When praise is allowed and the goal is not yet reached,
 * closing first adds one point with an effect, waits, refreshes and only then closes.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using ZalviMex.NetworkData;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
	public class PraisePanel : BaseUiPanel
	{
		public const string Name = "UGuiPrefabs/PraisePanel";

		public List<int> Steps;
		public List<Image> ImageChecks;
		public List<Image> ImagePrize;
		public List<FocusEffectUI> FocusEffects;

		public GlowClassBar Bar;

		public Button ButtonClose;
		public Text TextButtonClose;

		public PraiseData Data { get; protected set; }
		public int MaxValue
		{
			get { return Steps[Steps.Count - 1]; }
		}
		public bool AllowGood{ get; protected set; }
		public bool Finished { get; protected set; }
		protected int stepNow;

		protected Tweener _tweener;

		public void Refresh(PraiseData inData)
		{
			Data = inData;

			var steps = new List<int>()
			{
				MaxValue,
			};
			Bar.Init(steps);
			Bar.SetAllExp(Data.game);

			UIHelper.SetActive(ButtonClose, true);
			RefreshResult();
		}

		protected void RefreshResult()
		{
			// stepNow ends at the first step still above the count, or at the last index once all
			// are reached. For example, Steps 3, 6, 10 with game 4 gives stepNow 1.
			stepNow = 0;
			Finished = Data.game >= MaxValue;
			for (int i = 0; i < Steps.Count; i++)
			{
				stepNow = i;
				if (Data.game < Steps[i])
					break;
			}
			AllowGood = !Finished && Data.Allow;
			UIHelper.SetText(TextButtonClose, LocalizeManager.Instance.GetMessage(AllowGood ? "PraisePanel_ButtonClose" : "Button_Confirm"));
			for (int i = 0; i < ImageChecks.Count; i++)
			{
				// A check shows for each step already passed, or for all steps once finished.
				UIHelper.SetActive(ImageChecks[i], stepNow > i || Finished);
			}
			UpdateTweener();
		}

		public void OnButtonCloseClicked()
		{
			UIAudioHelper.Play(eAudioType.Enter);

			if(!AllowGood)
			{
				// 玩家不開放評論或目前收到之分數為終點分時
				ClosePanel();
				return;
			}

			StartCoroutine(ProcessClose());
		}

		private IEnumerator ProcessClose()
		{
			UIHelper.SetActive(ButtonClose, false);
			if(!Finished)
			{
				DoFocusEffect();
				Bar.UpdateAddExp(1, true, ()=>{});
				++Data.game;
			}

			// Each wait gives the bar and the focus effect a second to play before the result
			// refreshes and the panel closes.
			yield return new WaitForSeconds(1.0f);

			RefreshResult();

			yield return new WaitForSeconds(1.0f);

			ClosePanel();
		}

		protected void DoFocusEffect()
		{
			for (var i = 0; i < FocusEffects.Count; ++i)
			{
				if(stepNow == i && !Finished)
				{
					FocusEffects[i].Play(ButtonClose.transform.position);
					break;
				}
			}
		}

		protected void UpdateTweener()
		{
			// The old tween is killed before a new one starts. Only the current prize then swings
			// between +10 and -10 degrees without end.
			if(_tweener != null)
			{
				_tweener.Pause();
				_tweener.Kill();
			}
			for (int i = 0; i < ImagePrize.Count; i++)
			{
				if (stepNow == i && !Finished)
				{
					ImagePrize[i].transform.localEulerAngles = new Vector3(0f, 0f, 10f);
					_tweener = ImagePrize[i].transform.DOLocalRotate(new Vector3(0f, 0f, -10f), 0.5f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
				}
				else
				{
					ImagePrize[i].transform.localEulerAngles = new Vector3(0f, 0f, 0f);
				}
			}
		}
	}
}
