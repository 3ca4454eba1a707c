using System;
using System.Collections.Generic;
using UnityEngine;
using ZalviMex.NetworkData;

namespace UGui
{
    /// <summary>
    /// The reward step of the victory panel: one prize icon for each reward of the battle end and
    /// each gift of an opened lottery box. The next button ends the step.
    /// </summary>
    public class RewardPage : MonoBehaviour
    {
        /// <summary>The icons are made from this under PrizeContainer.</summary>
        public PrizeIcon PrizeIcon;

        public GameObject PrizeContainer;

        public List<PrizeData> PrizeList { get; protected set; }

        private Action OnDone;

        /// <summary>inOnDone runs once, when the step ends.</summary>
        public void Show(List<RewardInfo> inRewards, List<baseGift> inOpenBoxes, Action inOnDone)
        {
            OnDone = inOnDone;

            PrizeList = new List<PrizeData>();
            if (inRewards != null)
            {
                for (int i = 0; i < inRewards.Count; i++)
                {
                    PrizeList.Add(new PrizeData(inRewards[i]));
                }
            }
            if (inOpenBoxes != null)
            {
                for (int i = 0; i < inOpenBoxes.Count; i++)
                {
                    PrizeList.Add(new PrizeData(inOpenBoxes[i]));
                }
            }

            if (PrizeContainer != null && PrizeIcon != null)
            {
                List<PrizeIcon> icons = PrizeContainer.GetComponentsInChildren(PrizeIcon, PrizeList.Count);
                for (int i = 0; i < icons.Count; i++)
                {
                    icons[i].SetPrize(PrizeList[i]);
                }
            }

            UIAudioHelper.Play(eAudioType.Reward);
        }

        public void OnNextClick()
        {
            UIAudioHelper.Play(eAudioType.Enter);
            Action done = OnDone;
            OnDone = null;
            if (done != null)
            {
                done();
            }
        }
    }
}
