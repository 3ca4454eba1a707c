using System.Collections.Generic;
using UnityEngine;
using ZalviMex.NetworkData;

namespace ZalviMex
{
    /// <summary>
    /// The flow of a story or activity battle: the level of the cached battle and difficulty, the
    /// player's current team; the result goes to the server with Battle_End (won with its stars,
    /// or lost when the player gives up), then the victory screen or the way back.
    /// </summary>
    public class PveBattleState : BaseBattleState
    {
        public override unitBattleInfo GetLevelInfo()
        {
            return ManagerData.GameData.GetNewBattleInfo(Cache.BattleID, Cache.Difficulty);
        }

        public override BattleTeamData GetBattleTeam()
        {
            TeamsData teams = ManagerSave.Player.PlayerTeams;
            int index = Mathf.Clamp(teams.team_index, 0, teams.battle_teams.Count - 1);
            return teams.battle_teams[index];
        }

        /// <summary>
        /// The end-of-battle report (Battle_End): which battle, won or not, the stars earned, the
        /// rounds fought, the gifts dropped, the items and skills used (use_support: the friends'
        /// support items among them) and the friend who helped.
        /// </summary>
        public JSONObject BuildEndReport(bool bWin, bool[] inStars)
        {
            JSONObject json = new JSONObject();
            json.AddField("event_id", Cache.EventID);
            json.AddField("battle_id", Cache.BattleID);
            json.AddField("difficulty", (int)Cache.Difficulty);
            json.AddField("win", bWin ? 1 : 0);
            JSONObject stars = new JSONObject(JSONObject.Type.ARRAY);
            for (int i = 0; i < inStars.Length; i++)
                stars.Add(inStars[i] ? 1 : 0);
            json.AddField("stars", stars);
            CTBSystem ctb = GetComponent<CTBSystem>();
            json.AddField("round", ctb != null ? ctb.TotalRound : 0);
            json.AddField("drop_count", MyGameMode.CurDropGift);
            JSONObject items = new JSONObject(JSONObject.Type.ARRAY);
            MyGameMode.UseItemList.ForEach(x => items.Add(x));
            json.AddField("use_items", items);
            JSONObject supports = new JSONObject(JSONObject.Type.ARRAY);
            Cache.SupportList.FindAll(x => x.IsUsed).ForEach(x => supports.Add(x.item_id));
            json.AddField("use_support", supports);
            JSONObject skills = new JSONObject(JSONObject.Type.ARRAY);
            MyGameMode.UseSkillList.ForEach(x => skills.Add(x));
            json.AddField("use_skills", skills);
            json.AddField("friend_id", Cache.FriendCache.PlayerID ?? string.Empty);
            return json;
        }

        /// <summary>
        /// Won: the stars are counted and reported, then the victory screen shows the reply. Lost:
        /// the player may revive the team (Battle_Lazarus) or give up, which reports the loss.
        /// </summary>
        public override void GameEnd(bool bWin)
        {
            if (!bWin)
            {
                UGui.BattleAgainPanel panel = UGui.CanvasControl.Instance.ShowPanel<UGui.BattleAgainPanel>("UGuiPrefabs/BattleAgainPanel");
                if (panel != null)
                    panel.RegisterAgainEvent(OnRetreat, OnRevive);
                else
                    OnRetreat();
                return;
            }
            bool[] stars = MyGameMode.GetScoreKeeper != null ? MyGameMode.GetScoreKeeper.GetBattleStar() : new bool[3];
            SendEnd(true, stars, (reply) =>
            {
                UGui.BattleVictoryPanel panel = UGui.CanvasControl.Instance.ShowPanel<UGui.BattleVictoryPanel>("UGuiPrefabs/BattleVictoryPanel");
                if (panel != null)
                    panel.Show(MyGameMode.PlayerFighters, reply, stars);
                else
                    MyGameMode.BattleEndChangeScene();
            });
        }

        public override void OnExitConfirm()
        {
            OnRetreat();
        }

        /// <summary>How long the defeat panel shows before the battle is left.</summary>
        public const float LoseShowTime = 2f;

        /// <summary>Gives up: the loss is reported, the defeat panel shows a while, then the battle goes back to where it started.</summary>
        void OnRetreat()
        {
            SendEnd(false, new bool[3], (reply) =>
            {
                UGui.CanvasControl.Instance.ShowPanel<UGui.BattleLosePanel>(UGui.BattleLosePanel.Name);
                StartCoroutine(LeaveAfterLose());
            });
        }

        System.Collections.IEnumerator LeaveAfterLose()
        {
            yield return new WaitForSeconds(LoseShowTime);
            MyGameMode.BattleEndChangeScene();
        }

        /// <summary>Pays for a revive (Battle_Lazarus: the crystals left); the team stands up again and the fight goes on.</summary>
        void OnRevive()
        {
            JSONObject json = new JSONObject();
            json.AddField("battle_id", Cache.BattleID);
            ManagerConnect.Battle.BattleLazarus(json, (reply) =>
            {
                if (MyGameMode.IsStandaloneMode() || ManagerInfo.ServerCallbackCheck("Battle_Lazarus", reply))
                {
                    if (reply.HasField("crystal"))
                        ManagerSave.Player.PlayerCrystal = reply.GetIntValue("crystal");
                    // The end of the battle made every fighter unhurtable; the fight goes on as at its start.
                    InitSystemBuff();
                    MyGameMode.OnPlayerRivive();
                }
                else
                    OnRetreat();
            });
        }

        /// <summary>
        /// Sends the report and hands the reply on once the server took it and the battle flags
        /// (the stars won), after a win the event flags too, were read again; a standalone battle sends nothing. The battle is then no
        /// longer cached to be resumed; the reply's "lottery" gifts are the victory screen's boxes.
        /// </summary>
        void SendEnd(bool bWin, bool[] inStars, System.Action<JSONObject> inDone)
        {
            if (MyGameMode.IsStandaloneMode())
            {
                inDone(new JSONObject());
                return;
            }
            ManagerConnect.Battle.BattleEnd(BuildEndReport(bWin, inStars), (reply) =>
            {
                if (!ManagerInfo.ServerCallbackCheck("Battle_End", reply))
                    return;
                Cache.ClearProgress();
                Cache.Clear();
                for (int i = 0; reply.HasField("lottery") && i < reply["lottery"].Count; i++)
                {
                    baseGift gift = new baseGift();
                    gift.FromJson(reply["lottery"][i]);
                    Cache.LotteryCache.Add(gift);
                }
                // Back on the map: a won battle plays its end talk, book and reward, a lost one its failed talk.
                Cache.LocalData.BattleOver = bWin;
                if (bWin)
                    Cache.LocalData.EndFailedTalk = 0;
                else
                    Cache.LocalData.EndTalk = Cache.LocalData.EndRewardEvent = 0;
                // A won battle has done its event: the event flags are read again as after a map event.
                ManagerSave.Flags.RefreshBattleFlags(() => { if (bWin) ManagerSave.Flags.RefreshEventFlags(() => inDone(reply)); else inDone(reply); });
            });
        }
    }
}
