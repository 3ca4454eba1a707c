/*
 * One reward slot that reveals its item icon after a particle effect. Refresh hides both, re-sorts
 * particle rendering against the panel canvas and loads the data. Play either shows the icon at
 * once when skipping, or starts the particle, shows the icon after ShowItemDelay and hides the
 * particle after its duration.
 */
using UnityEngine;
using Util;
using UGui;

namespace UGui
{
	public class RewardIcon : MonoBehaviour
	{
		public GeneralIcon Icon;

		public ParticleSystem ParticleShow;
		public float ShowItemDelay;

		/// <summary>
		/// The longer of the two timers, e.g. delay 0.5 and duration 1.2 gives 1.2.
		/// </summary>
		public float MaxWaitTime
		{
			get
			{
				return Mathf.Max(ShowItemDelay, ParticleShow.duration);
			}
		}

		public void Reset()
		{
			UIHelper.SetActive(Icon, false);
			UIHelper.SetActive(ParticleShow, false);
		}

		public void Refresh(OwnerKindData inData, Canvas inPanelCanvas)
		{
			UIHelper.SetActive(Icon, false);
			UIHelper.SetActive(ParticleShow.gameObject, false);

			CanvasControl.ParticleRendererResort(ParticleShow.gameObject, inPanelCanvas, 1);

			Icon.Refresh(inData);
		}

		public void Play(bool inSkip = false)
		{
			UIAudioHelper.Play(eAudioType.Reward);

			if (inSkip == true)
			{
				UIHelper.SetActive(Icon, true);
				UIHelper.SetActive(ParticleShow, false);
			}
			else
			{
				UIHelper.SetActive(ParticleShow, true);
				ParticleShow.Play();
				FrameworkManager.GetFramework<TimerManager>().StartTimer(ShowItemDelay, () =>
				{
					UIHelper.SetActive(Icon, true);
				});

				FrameworkManager.GetFramework<TimerManager>().StartTimer(ParticleShow.duration, () =>
				{
					UIHelper.SetActive(ParticleShow, false);
				});
			}
		}
	}
}
