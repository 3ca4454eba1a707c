/*
 * Runs the post-victory sequence as a chain of steps: victory display, bonding, prize drawing,
 * rewards, supporting friends, adding a friend, then leaving the battle. Show decodes the reward
 * JSON, credits points to the player at once and shows the victory page. Each later step is
 * entered through ShowNext, which advances CurStep. A step either opens its UI with ShowNext as
 * the completion callback or, when there is nothing to show, calls ShowNext directly. The chain
 * ends in LeaveBattle, which applies character updates and asks the battle mode to change scene.
 */
using ZalviMex;
using ZalviMex.NetworkData;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    public class BattleVictoryPanel : BaseUiPanel
    {
        public const string Name = "UGuiPrefabs/BattleVictoryPanel";

        /// <summary>
        /// Order matters: ShowNext advances by adding one to the current value, so steps run in
        /// declaration order, and End or Max leave the battle.
        /// </summary>
        public enum eVictoryStep { Victory, Bonding, Drawing, Reward, SuportFriend, Friend, End, Max }

        public VictoryPage VictoryUI;
        public DrawingGiftPage DrawingUI;
        public RewardPage RewardUI;
        public Image BackGround;

        public DG.Tweening.DOTweenAnimation BgTween;

        public eVictoryStep CurStep;

        private JSONObject rewardJson;
        private List<BattleEndCharacterData> CharacterDataList;

        private void OnDestroy()
        {
            rewardJson = null;
            CharacterDataList = null;
        }

        public void OnPanelClose()
        {
            ClosePanel();
        }

        protected override void ParticleRendererResort()
        {
        }

        public override void OnBackButtonClicked()
        {
        }

        /// <summary>
        /// Starts the chain at Victory, so the first ShowNext moves to Bonding. Player points are
        /// credited here, before any later step runs.
        /// </summary>
        public void Show(List<FighterCommander> inFighter, JSONObject inJson, bool[] inStar)
        {
            rewardJson = inJson;
            CharacterDataList = BattleEndCharacterData.DecodeBattleEndData(rewardJson);

            SetStep(eVictoryStep.Victory);

            VictoryUI.SetActive(true);
            DrawingUI.SetActive(false);
            RewardUI.SetActive(false);
            BackGround.SetActive(false);

            if (VictoryUI != null)
            {
                VictoryUI.Show(inFighter, inJson, CharacterDataList, inStar);
            }

            AddPoints();
        }

        public void ShowNext()
        {
            // Example: from Reward the step becomes SuportFriend and the support prompt runs; from
            // Friend it becomes End and the battle is left.
            CurStep = CurStep + 1;

            switch (CurStep)
            {
                case eVictoryStep.Victory:
                    ShowNext();
                    break;
                case eVictoryStep.Bonding:
                    ShowBondingUI();
                    break;
                case eVictoryStep.Drawing:
                    ShowDarwingUI();
                    break;
                case eVictoryStep.Reward:
                    ShowRewardUI();
                    break;
                case eVictoryStep.SuportFriend:
                    ShowSuportFriendUI();
                    break;
                case eVictoryStep.Friend:
                    ShowAddFriendUI();
                    break;
                case eVictoryStep.End:
                default:
                    LeaveBattle();
                    break;
            }
        }

        public void SetStep(eVictoryStep inStep)
        {
            CurStep = inStep;
        }

        public void ShowBackGround(bool bShow)
        {
            BackGround.SetActive(bShow);

            if (BgTween != null)
            {
                if (!bShow)
                {
                    BgTween.DORestart();
                }
                else
                {
                    BgTween.DOPlayBackwards();
                }
            }
        }

        private void ShowBondingUI()
        {
            var data = AlbumHelper.CreateBondingInfo(CharacterDataList);

            AlbumHelper.ShowBondingActivePanel(data, () =>
            {
                ShowNext();
            });
        }

        private void ShowDarwingUI()
        {
            // The drawing page appears only when the battle cache holds lottery entries; otherwise
            // the step is skipped.
            if (ManagerTempInfo.Temp.NewBattleCache.LotteryCache.Count > 0)
            {
                DrawingUI.SetActive(true);
                DrawingUI.Show(ShowNext);
            }
            else
            {
                ShowNext();
            }
        }

        private void ShowRewardUI()
        {
            VictoryUI.SetActive(false);
            DrawingUI.SetActive(false);
            // Rewards show when the drawing opened any box or the battle cache counts rewards. The
            // info list stays empty if the JSON has no "reward" field.
            var flag = DrawingUI.OpenBoxList.Count > 0 || ManagerTempInfo.Temp.NewBattleCache.RewardCount > 0;
            if (flag)
            {
                RewardUI.SetActive(true);

                var infoList = new List<RewardInfo>();

                if (rewardJson.HasField("reward"))
                {
                    infoList = RewardData.GetRewardInfos(rewardJson["reward"]);
                }

                RewardUI.Show(infoList, DrawingUI.OpenBoxList, ShowNext);
            }
            else
            {
                ShowNext();
            }
        }

        private void ShowSuportFriendUI()
        {
            if (ManagerTempInfo.Temp.NewBattleCache.SupportList.Count == 0)
            {
                ShowNext();
                return;
            }

            // Maps PlayerID to name so each friend is offered once, while names builds the
            // comma-separated list for the prompt.
            var returnMap = new Dictionary<string, string>();

            var list = ManagerTempInfo.Temp.NewBattleCache.SupportList;
            var names = string.Empty;
            for (int i = 0; i < list.Count; i++)
            {
                // An entry is considered only if it is the first, or if the entry before it was
                // used. Example: with A used, B unused, then C, both A and B are considered and C
                // is skipped. Friends not found, or whose Supped equals 1, are skipped.
                if (i == 0 || (i > 0 && list[i - 1].IsUsed))
                {
                    var friend = ManagerSave.Player.GetFriend(list[i].player_id);
                    if (friend == null || friend.Supped == 1) continue;
                    if (false == returnMap.ContainsKey(friend.PlayerID))
                    {
                        if (!string.IsNullOrEmpty(names)) names += ", ";
                        names += friend.PlayerName;
                        returnMap.Add(friend.PlayerID, friend.PlayerName);
                    }
                }
            }
                      
            // When there is nothing to offer, either no eligible friend or an empty item list, the
            // step is skipped.
            if (returnMap.Count == 0 || ManagerSave.Player.Items.Count == 0)
            {
                ShowNext();
                return;
            }

            // Any exception while showing the prompt is logged and the chain advances, so the
            // sequence does not stall.
            try
            {
                MessageBox.ShowConfirmMessage(
                    LocalizeManager.Instance.GetMessage("Button_SupperFriendOne"), string.Format(LocalizeManager.Instance.GetMessage("BattleVictoryPanel_Support"), names),
                    (result) =>
                    {
                        if (result)
                        {
                            var panel = CanvasControl.Instance.ShowPanel<ItemSupportPanel>(ItemSupportPanel.Name);
                            if (panel != null)
                            {
                                panel.Refresh(returnMap, ShowNext);
                            }
                        }
                        else
                        {
                            ShowNext();
                        }
                    });
            }
            catch (Exception ex)
            {
                Debug.LogWarning("ShowAddFriendUI exception: " + ex.Message);
                ShowNext();
            }
        }

        private void ShowAddFriendUI()
        {
            // Offers adding a friend only when the cached player is a stranger and the player has
            // a free friend slot, that is, FriendSlot is greater than PlayerFriendsAmount.
            if (ManagerTempInfo.Temp.NewBattleCache.FriendCache.FriendType != eFriendType.STRANGER || ManagerSave.Player.FriendSlot <= ManagerSave.Player.PlayerFriendsAmount)
            {
                ShowNext();
                return;
            }

            var content = string.Format(LocalizeManager.Instance.GetMessage("VictoryPanel_AddFriend"), ManagerTempInfo.Temp.NewBattleCache.FriendCache.PlayerName);
            try
            {
                MessageBox.ShowConfirmMessage(LocalizeManager.Instance.GetMessage("MessageBox_Title_Question"),
                    content,
                    (ret) =>
                    {
                        if (ret)
                        {
                            AddFriend();
                        }
                        else
                        {
                            ShowNext();
                        }
                    });
            }
            catch (Exception ex)
            {
                Debug.LogWarning("ShowAddFriendUI exception: " + ex.Message);
                ShowNext();
            }
        }

        private void AddFriend()
        {
            // The chain advances when the request callback runs, whatever value it receives.
            ManagerConnect.Friend.AskFriend(ManagerTempInfo.Temp.NewBattleCache.FriendCache.PlayerID, (_value) =>
            {
                ShowNext();
            });
        }

        private void LeaveBattle()
        {
            // Character data is updated from the same reward JSON before the scene change. If no
            // GameBattleMode exists, no scene change is requested.
            ManagerSave.GameSave.UpdateCharacter(rewardJson);
            GameBattleMode temp = FindObjectOfType<GameBattleMode>();
            if (temp != null)
            {
                temp.BattleEndChangeScene();
            }
        }

        private void AddPoints()
        {
            // A null JSON skips all crediting. Otherwise creative points, crystals from starreward
            // and coins are added, and then any "reward" field is passed on with a battle-end drop
            // log label.
            if (rewardJson == null) return;
            ManagerSave.Player.PlayerCreative += rewardJson.GetIntValue("player_creative_point");
            ManagerSave.Player.PlayerCrystal += rewardJson.GetIntValue("starreward");
            ManagerSave.Player.PlayerCoin += rewardJson.GetIntValue("coin");

            if (rewardJson.HasField("reward"))
            {
                var rewards = rewardJson["reward"];
                ManagerSave.Player.UpdateReward(rewards, new LogParam() { Event = string.Empty, Action = "BattleEnd Drop", Label = string.Empty });
            }
        }
    }
}
