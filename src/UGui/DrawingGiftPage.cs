using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    /// <summary>
    /// The lottery step of the victory panel: one box for each gift of the battle's lottery
    /// (NewBattleCache.LotteryCache). Tapping a box opens it and shows its gift; the opened gifts
    /// (OpenBoxList) are then listed by the reward page. The next button ends the step.
    /// </summary>
    public class DrawingGiftPage : MonoBehaviour
    {
        /// <summary>The boxes are made from this under BoxContainer, one a lottery gift.</summary>
        public PrizeIcon BoxIcon;

        public GameObject BoxContainer;

        public List<baseGift> OpenBoxList = new List<baseGift>();

        private List<PrizeIcon> Boxes = new List<PrizeIcon>();
        private List<baseGift> BoxGifts = new List<baseGift>();
        private bool[] Opened = new bool[0];
        private Action OnDone;

        /// <summary>Lays out closed boxes; inOnDone runs once, when the step ends.</summary>
        public void Show(Action inOnDone)
        {
            OnDone = inOnDone;
            OpenBoxList = new List<baseGift>();
            BoxGifts = new List<baseGift>(ManagerTempInfo.Temp.NewBattleCache.LotteryCache);
            Opened = new bool[BoxGifts.Count];

            Boxes = (BoxContainer != null && BoxIcon != null) ? BoxContainer.GetComponentsInChildren(BoxIcon, BoxGifts.Count) : new List<PrizeIcon>();
            for (int i = 0; i < Boxes.Count; i++)
            {
                UIHelper.SetActive(Boxes[i].PrizeGeneralIcon, false);
                Button button = Boxes[i].GetComponent<Button>();
                if (button != null)
                {
                    int index = i;
                    button.onClick.RemoveAllListeners();
                    button.onClick.AddListener(() => OnBoxClick(index));
                }
            }
        }

        /// <summary>
        /// Opens box inIndex once (Battle_Lottery): it shows the gift the server gave; when every
        /// box is open the step ends.
        /// </summary>
        public void OnBoxClick(int inIndex)
        {
            if (inIndex < 0 || inIndex >= BoxGifts.Count || Opened[inIndex])
                return;

            Opened[inIndex] = true;
            ManagerConnect.Battle.BattleLottery((reply) =>
            {
                if (!ManagerInfo.ServerCallbackCheck("Battle_Lottery", reply))
                    return;
                baseGift gift = new baseGift();
                gift.FromJson(reply["lottery"]);
                ManagerSave.Player.UpdateReward(reply["reward"], new LogParam() { Event = string.Empty, Action = "BattleLottery", Label = string.Empty });
                OpenBoxList.Add(gift);
                UIAudioHelper.Play(eAudioType.Lottery);

                if (inIndex < Boxes.Count)
                {
                    UIHelper.SetActive(Boxes[inIndex].PrizeGeneralIcon, true);
                    Boxes[inIndex].SetPrize(new PrizeData(gift));
                }

                if (OpenBoxList.Count >= BoxGifts.Count)
                {
                    Finish();
                }
            });
        }

        public void OnNextClick()
        {
            UIAudioHelper.Play(eAudioType.Enter);
            Finish();
        }

        private void Finish()
        {
            Action done = OnDone;
            OnDone = null;
            if (done != null)
            {
                done();
            }
        }
    }
}
