/*
 * Static helpers for game events, which are read from ManagerData.GameData and checked against the
 * save state in ManagerSave.Flags and ManagerSave.Player. CheckPrerequisitesCondition scores one
 * of an event's two prerequisite slots as 0 (no condition), 1 (met) or -1 (not met).
 * CheckEventPreCondition, CheckPrerequisites and IsChapterOpen all build on that score.
 * CheckMapOpenAndShowHint chains a book popup, map-open panels and system-open hints, and each of
 * these is recorded in a PlayerPrefs list so it shows only once per event ID. Other helpers handle
 * reward panels, travel to the next main story map and chapter star totals.
 */
using ZalviMex.NetworkData;
using System;
using System.Collections.Generic;
using System.Globalization;
using UGui;
using UnityEngine;

namespace Util
{
    public class EventHelper
    {
        //Keys
        public const string LocalizeKeyName = "{0}_Name";
        /// <summary>
        /// Each template has {0} replaced by the event ID, so event 1203 gives "1203_SceneryName".
        /// </summary>
        public const string LocalizeKeySceneryName = "{0}_SceneryName";
        public const string LocalizeKeyChapterTitle = "{0}_ChapterTitle";
        public const string LocalizeKeyChapterName = "{0}_ChapterName";
        public const string LocalizeKeyConfirmConversation = "{0}_ConfirmConversation";
        public const string LocalizeKeyStageSlogan1 = "{0}_StageSlogan_1";
        public const string LocalizeKeyStageSlogan2 = "{0}_StageSlogan_2";
        public const string LocalizeKeyActivityInfo = "{0}_ActivityInfo";

        #region Data Localize Message
        /// <summary>
        /// Each GetKey method only builds the key string from the ID. The matching Get method reads
        /// the message object already held on the event and never uses the key built here.
        /// </summary>
        public static string GetKeyName(baseEvent inEvent)
        {
            return string.Format(LocalizeKeyName, inEvent.ID);
        }
        public static string GetName(baseEvent inEvent)
        {
            return inEvent.LocalizeName.GetMessage();
        }

        public static string GetKeySceneryName(baseEvent inEvent)
        {
            return string.Format(LocalizeKeySceneryName, inEvent.ID);
        }
        public static string GetSceneryName(baseEvent inEvent)
        {
            return inEvent.LocalizeSceneryName.GetMessage();
        }

        public static string GetKeyChapterTitle(baseEvent inEvent)
        {
            return string.Format(LocalizeKeyChapterTitle, inEvent.ID);
        }
        public static string GetChapterTitle(baseEvent inEvent)
        {
            return inEvent.LocalizeChapterTitle.GetMessage();
        }

        public static string GetKeyChapterName(baseEvent inEvent)
        {
            return string.Format(LocalizeKeyChapterName, inEvent.ID);
        }
        public static string GetChapterName(baseEvent inEvent)
        {
            return inEvent.LocalizeChapterName.GetMessage();
        }

        public static string GetKeyConfirmConversation(baseEvent inEvent)
        {
            return string.Format(LocalizeKeyConfirmConversation, inEvent.ID);
        }
        public static string GetConfirmConversation(baseEvent inEvent)
        {
            return inEvent.LocalizeConfirmConversation.GetMessage();
        }

        public static string GetKeyStageSlogan1(baseEvent inEvent)
        {
            return string.Format(LocalizeKeyStageSlogan1, inEvent.ID);
        }
        public static string GetStageSlogan1(baseEvent inEvent)
        {
            return inEvent.LocalizeStageSlogan1.GetMessage();
        }

        public static string GetKeyStageSlogan2(baseEvent inEvent)
        {
            return string.Format(LocalizeKeyStageSlogan2, inEvent.ID);
        }
        public static string GetStageSlogan2(baseEvent inEvent)
        {
            return inEvent.LocalizeStageSlogan2.GetMessage();
        }

        public static string GetKeyActivityInfo(baseEvent inEvent)
        {
            return string.Format(LocalizeKeyActivityInfo, inEvent.ID);
        }
        public static string GetActivityInfo(baseEvent inEvent)
        {
            return inEvent.LocalizeActivityInfo.GetMessage();
        }
        #endregion

        /// <summary>
        /// CharterIndex is stored as text. A value such as "12" gives 12, while empty, null or
        /// non-numeric text gives 0, the same as chapter zero.
        /// </summary>
        public static int GetChapterIndex(baseEvent inEvent)
        {
            int inID = 0;
            return int.TryParse(inEvent.CharterIndex, out inID) ? inID : 0;
        }

        /// <summary>
        /// Uses the first MissionFlags entry with this ID and is true only when its Step equals
        /// _step exactly. A mission with no flag gives false.
        /// </summary>
        public static bool CheckMissionStep(int _missionid, int _step)
        {
            int index = -1;
            index = ManagerSave.Flags.MissionFlags.FindIndex(delegate (unitMission x)
            {
                return x.ID.Equals(_missionid);
            });

            if (!index.Equals(-1))
            {
                unitMission unit = ManagerSave.Flags.MissionFlags[index];
                if (unit.Step == _step)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// ID 0 counts as done, so a check against "no event" passes. Any other ID is done once any
        /// EventFlag carries it.
        /// </summary>
        public static bool CheckEventHasDone(int _eventid)
        {
            if (_eventid == 0)
                return true;

            bool haseventdone = false;
            int index = -1;

            index = ManagerSave.Flags.EventFlags.FindIndex(delegate (EventFlag x)
            {
                return x.EventID.Equals(_eventid);
            });

            haseventdone = !index.Equals(-1); ;

            return haseventdone;
        }

        /// <summary>
        /// Tests only that an entry with the ID exists in the save list for the kind, not its step
        /// or count. Event and BetweenChapters both search EventFlags. Any kind not listed leaves
        /// the index at -1 and gives false.
        /// </summary>
        public static bool HasFlag(E_PrerequisitesKind _kind, int _id)
        {
            bool _has = false;
            int _index = -1;
            switch (_kind)
            {
                case E_PrerequisitesKind.Event:
                    _index = ManagerSave.Flags.EventFlags.FindIndex(delegate (EventFlag x)
                    {
                        return x.EventID.Equals(_id);
                    });
                    break;
                case E_PrerequisitesKind.Achievement:
                    _index = ManagerSave.Flags.AchievementFlags.FindIndex(delegate (unitAchievement x)
                    {
                        return x.DataID.Equals(_id);
                    });
                    break;
                case E_PrerequisitesKind.BetweenChapters:
                    _index = ManagerSave.Flags.EventFlags.FindIndex(delegate (EventFlag x)
                    {
                        return x.EventID.Equals(_id);
                    });
                    break;
                case E_PrerequisitesKind.Mission:
                    _index = ManagerSave.Flags.MissionFlags.FindIndex(delegate (unitMission x)
                    {
                        return x.ID.Equals(_id);
                    });
                    break;
            }

            _has = !_index.Equals(-1);

            return _has;
        }

        /// <summary>
        /// Passes unless a slot scores -1, so a slot of kind None (0) counts as passing. The event
        /// must have at least two prerequisite slots, because indexes 0 and 1 are read.
        /// </summary>
        public static bool CheckEventPreCondition(baseEvent inEvent)
        {
            if (CheckPrerequisitesCondition(inEvent, 0) == -1 || CheckPrerequisitesCondition(inEvent, 1) == -1)
            {
                return false;
            }

            return true;
        }

        #region Reward(Equip,Material...)

        /// <summary>
        /// True only when the callback has a "characters" field with at least one element.
        /// </summary>
        public static bool IsGotCharacter(JSONObject _callback)
        {
            if (_callback.HasField("characters") && _callback["characters"].Count > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Does nothing when there is no "reward" field. The reward node goes to
        /// Player.UpdateReward with a LogParam that carries only inAction. RewardPanel opens only
        /// when UpdateReward returns data, and it is refreshed only if ShowPanel returns a panel.
        /// </summary>
        public static void GetRewardAndShowPanel(JSONObject _callback, string inAction = "")
        {
            if (_callback.HasField("reward") == false) return;

            var playerData = ManagerSave.Player;

            var showData = _callback["reward"];

            LogParam logparam = new LogParam();
            logparam.Event = string.Empty;
            logparam.Action = inAction;
            logparam.Label = string.Empty;
            logparam.Value = 0;
            var rewardData = playerData.UpdateReward(showData, logparam);

            if (rewardData != null)
            {
                RewardPanel _panel = CanvasControl.Instance.ShowPanel<RewardPanel>("UGuiPrefabs/RewardPanel");
                if (_panel != null)
                {
                    _panel.Refresh(rewardData);
                }
            }
        }

        /// <summary>
        /// Each row of "info" is read as [kind, id, count]. The count of the first row matching
        /// both kind and id is returned, or 0 when there is no match or no "info".
        /// </summary>
        private static int GetRewardCountByID(int rewardkind, int reward_id, JSONObject _callback)
        {
            if (_callback.HasField("info") && _callback["info"].Count > 0)
            {
                for (int i = 0; i < _callback["info"].Count; i++)
                {
                    if (_callback["info"][i][0].IntNum == rewardkind && _callback["info"][i][1].IntNum == reward_id)
                    {
                        return _callback["info"][i][2].IntNum;
                    }
                }
            }

            return 0;
        }
        #endregion

        /// <summary>
        /// Chooses the group's current event by setting _obj.CurEventIndex, walking EventIDs in
        /// order (int.Parse throws on non-numeric IDs). A direct pick wins first. Otherwise the
        /// last conversation that has at least one met slot and no failed slot is used, then the
        /// last conversation whose slots are both None. If nothing qualifies, CurEventIndex keeps
        /// its previous value.
        /// </summary>
        public static void CheckPrerequisites(EventGroupData _obj)
        {
            if (_obj.EventIDs.Count > 0)
            {
                baseEvent baseEvent = ManagerData.GameData.GetEvent(int.Parse(_obj.EventIDs[0]));
                int checkResult = -1;
                int expectResult = -1;
                int tempCount = _obj.EventIDs.Count;
                bool isHavedone = false;
                for (int i = 0; i < tempCount; i++)
                {
                    baseEvent = ManagerData.GameData.GetEvent(int.Parse(_obj.EventIDs[i]));

                    // Entries whose looked-up event has ID 0 are skipped and never chosen.
                    if (baseEvent.ID == 0) continue;

                    // A lottery event is chosen at once, and later entries are not examined.
                    if (baseEvent.Kind == E_EventKind.EventLottery)
                    {
                        isHavedone = true;

                        _obj.CurEventIndex = i;
                        break;
                    }
                    else if (baseEvent.Kind == E_EventKind.Conversation)
                    {
                        // In a group of one, the conversation is chosen without any prerequisite
                        // check.
                        if (_obj.EventIDs.Count > 1)
                        {
                            // Both slots None: remembered only as the weakest fallback, and the
                            // later of several such entries wins.
                            if (CheckPrerequisitesCondition(baseEvent, 0) == 0 && CheckPrerequisitesCondition(baseEvent, 1) == 0)
                            {
                                checkResult = i;
                                continue;
                            }
                            // Reached only when the slots are not both 0, so here both are 0 or 1
                            // and at least one is 1. For example, slots (None, met) score 0 and 1
                            // and become expectResult.
                            if (CheckPrerequisitesCondition(baseEvent, 0) == 1 || CheckPrerequisitesCondition(baseEvent, 0) == 0)
                            {
                                if (CheckPrerequisitesCondition(baseEvent, 1) == 1 || CheckPrerequisitesCondition(baseEvent, 1) == 0)
                                {
                                    expectResult = i;
                                    continue;
                                }
                                else continue;
                            }
                            else continue;
                        }
                        else
                        {
                            isHavedone = true;

                            _obj.CurEventIndex = i;
                            break;
                        }
                    }
                    else
                    {
                        // Any other kind is skipped if either slot fails.
                        if (CheckPrerequisitesCondition(baseEvent, 0) == -1 || CheckPrerequisitesCondition(baseEvent, 1) == -1) continue;
                        else
                        {
                            // Events that are neither Battle nor Activity are skipped when
                            // ChcekEvent reports them. Among the rest, a permanent-timing event is
                            // chosen and ends the loop.
                            if (baseEvent.Kind != E_EventKind.Battle && baseEvent.Kind != E_EventKind.Activity && ManagerSave.Flags.ChcekEvent(baseEvent.ID))
                                continue;
                            else if (baseEvent.Timing == E_EventTiming.IsPermanent)
                            {
                                isHavedone = true;

                                _obj.CurEventIndex = i;
                                break;
                            }
                            else
                            {
                                // A timed event is passed over once its event flag exists or its
                                // marked mission is finished at step 1.
                                if (HasFlag(E_PrerequisitesKind.Event, baseEvent.ID)) continue;
                                if (IsMissiondone(baseEvent.MarkFinishedMissionID)) continue;
                                isHavedone = true;
                                _obj.CurEventIndex = i;
                                // The loop continues after this pick, so a later qualifying event
                                // replaces it and the last one wins.
                                continue;
                            }
                        }
                    }
                }
                // Picks made inside the loop take priority over expectResult, which takes priority
                // over checkResult.
                if (isHavedone)
                    baseEvent = ManagerData.GameData.GetEvent(int.Parse(_obj.EventIDs[_obj.CurEventIndex]));
                else if (expectResult != -1)
                {
                    _obj.CurEventIndex = expectResult;
                    baseEvent = ManagerData.GameData.GetEvent(int.Parse(_obj.EventIDs[_obj.CurEventIndex]));
                }
                else if (checkResult != -1)
                {
                    _obj.CurEventIndex = checkResult;
                    baseEvent = ManagerData.GameData.GetEvent(int.Parse(_obj.EventIDs[_obj.CurEventIndex]));
                }
            }
        }

        /// <summary>
        /// conditionindex selects a slot in the parallel arrays PrerequisitesKind and
        /// Prerequisites. The result stays -1 unless the case for that kind sets it, so unmet
        /// conditions and kinds not listed both give -1.
        /// </summary>
        public static int CheckPrerequisitesCondition(baseEvent _event, int conditionindex)
        {
            // A fixed culture is used so that ParseExact below reads the dates the same way on
            // every device.
            IFormatProvider provider = new CultureInfo("zh-TW", true);
            var resultkey = -1;

            switch (_event.PrerequisitesKind[conditionindex])
            {
                case E_PrerequisitesKind.None:
                    resultkey = 0;
                    break;
                case E_PrerequisitesKind.Owner:
                    if (HasItem(_event.Prerequisites[conditionindex].OwnerKind, _event.Prerequisites[conditionindex].OwnerID, _event.Prerequisites[conditionindex].OwnerValue))
                        resultkey = 1;
                    break;
                case E_PrerequisitesKind.Event:
                    // Looks up EventFlags using the ID stored in the slot's MissionID field.
                    if (HasFlag(_event.PrerequisitesKind[conditionindex], _event.Prerequisites[conditionindex].MissionID))
                        resultkey = 1;
                    break;
                case E_PrerequisitesKind.Achievement:
                    var achi1 = _event.Prerequisites[conditionindex].AchievementID;
                    if (ManagerSave.Flags.IsPassAchievement(achi1))
                        resultkey = 1;
                    break;
                case E_PrerequisitesKind.DayOfWeek:
                    // Weeks is indexed by the server day cast to int, so the array must have an
                    // entry for every value that day can take.
                    if (_event.Prerequisites[conditionindex].Weeks[(int)ManagerMain.GameMain.ServerDay])
                        resultkey = 1;
                    break;
                case E_PrerequisitesKind.DateTime:
                    // Both strings must be exactly twelve digits in the given pattern, or
                    // ParseExact throws. The window is half-open: the condition is met at the
                    // exact start time and no longer met at the exact end time.
                    DateTime _sTime = DateTime.ParseExact(_event.Prerequisites[conditionindex].DateStart, "yyyyMMddHHmm", provider);
                    DateTime _eTime = DateTime.ParseExact(_event.Prerequisites[conditionindex].DateEnd, "yyyyMMddHHmm", provider);
                    TimeSpan tspan_sTime = DateTimeHelper.DateTimeNow - _sTime;
                    TimeSpan tspan_eTime = DateTimeHelper.DateTimeNow - _eTime;

                    if (tspan_sTime.TotalSeconds >= 0 && tspan_eTime.TotalSeconds < 0)
                    {
                        resultkey = 1;
                    }

                    break;
                case E_PrerequisitesKind.BetweenChapters:
                    // Met while the From event is flagged (or From is 0, meaning no lower bound)
                    // and the To event is not yet flagged.
                    if (HasFlag(_event.PrerequisitesKind[conditionindex], _event.Prerequisites[conditionindex].BetweenEventFrom)
                        || _event.Prerequisites[conditionindex].BetweenEventFrom == 0)
                    {
                        if (!HasFlag(_event.PrerequisitesKind[conditionindex], _event.Prerequisites[conditionindex].BetweenEventTo))
                            resultkey = 1;
                    }
                    break;
                case E_PrerequisitesKind.Mission:
                    // FinishedMissionStep 3 reverses the test: the condition is met only while the
                    // mission has no flag at all. Any other step requires the mission flag to
                    // exist at exactly that step.
                    if (_event.Prerequisites[conditionindex].FinishedMissionStep == 3)
                    {
                        if (!HasFlag(E_PrerequisitesKind.Mission, _event.Prerequisites[conditionindex].FinishedMissionID))
                            resultkey = 1;
                    }
                    else
                    {
                        if (HasFlag(E_PrerequisitesKind.Mission, _event.Prerequisites[conditionindex].FinishedMissionID)
                            && CheckMissionStep(_event.Prerequisites[conditionindex].FinishedMissionID, _event.Prerequisites[conditionindex].FinishedMissionStep))
                            resultkey = 1;
                    }
                    break;
            }

            return resultkey;
        }

        /// <summary>
        /// Checks whether a single save entry meets the requirement: characters by level, items by
        /// OwnerCount and materials by Count, each compared with &gt;= _value. Equips match on ID
        /// alone and ignore _value. Counts are not added up across duplicate entries, and unlisted
        /// kinds give false.
        /// </summary>
        public static bool HasItem(E_OwnerKind _kind, int _id, int _value)
        {
            bool _has = false;
            int _index = -1;

            switch (_kind)
            {
                case E_OwnerKind.Character:
                    {
                        _index = ManagerSave.Player.Characters.FindIndex(delegate (unitCharacter x)
                        {
                            return x.DataID.Equals(_id) && x.Level >= _value; ;
                        });
                        break;
                    }
                case E_OwnerKind.Equip:
                    {
                        _index = ManagerSave.Player.Equips.FindIndex(delegate (unitEquip x)
                        {
                            return x.DataID.Equals(_id);
                        });
                        break;
                    }
                case E_OwnerKind.Item:
                    {
                        _index = ManagerSave.Player.Items.FindIndex(delegate (unitItem x)
                            {
                                return x.DataID.Equals(_id) && x.OwnerCount >= _value;
                            });
                        break;
                    }
                case E_OwnerKind.Material:
                    {
                        _index = ManagerSave.Player.Materials.FindIndex(delegate (unitMaterial x)
                        {
                            return x.DataID.Equals(_id) && x.Count >= _value;
                        });
                        break;
                    }
            }

            _has = !_index.Equals(-1);

            return _has;
        }

        /// <summary>
        /// ID 0 gives false. Otherwise the mission counts as done only when its flag exists at step
        /// 1.
        /// </summary>
        public static bool IsMissiondone(int _id)
        {
            if (_id == 0) return false;

            bool _complete = HasFlag(E_PrerequisitesKind.Mission, _id);

            if (_complete)
            {
                if (CheckMissionStep(_id, 1)) return true;
            }

            return false;
        }

        /// <summary>
        /// Compares the highest stage saved for the chapter with the data's highest stage. For
        /// example, saved 4 and data 6 looks up stage 5. A battle stage takes its scenery from the
        /// Easy battle info, and any other stage takes it from its mission. An empty string means
        /// no stage remains in the chapter.
        /// </summary>
        public static string GetNextMainStoryEventMap(int currentChapterIndex)
        {
            int inMaxStageIndex = ManagerSave.Flags.GetMainBattleEventMaxStageIndex(currentChapterIndex);
            if (inMaxStageIndex < ManagerData.GameData.GetMainBattleEventMaxStageIndex(currentChapterIndex))
            {
                baseEvent currentEvent = ManagerData.GameData.GetMainBattleEventsByChapterAndStage(currentChapterIndex, inMaxStageIndex + 1);
                if (currentEvent.BattleID != 0)
                {
                    unitBattleInfo _battleInfo = ManagerData.GameData.GetNewBattleInfo(currentEvent.BattleID, eBattleDifficulty.Easy);
                    return _battleInfo.SceneryID;
                }
                else
                {
                    return ManagerData.GameData.GetMission(currentEvent.MarkFinishedMissionID).SceneryID;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Once the last stage of the saved chapter is passed, moves to the next chapter if the
        /// data has one. Otherwise it stays in the saved chapter. Empty when every chapter is
        /// finished.
        /// </summary>
        public static string GetGotoMainStoryEventMap()
        {
            var currentCapterIndex = ManagerSave.Flags.GetMainBattleEventMaxChapterIndex();

            if (ManagerSave.Flags.IsPassMainBattleEventLastStage())
            {
                if (currentCapterIndex < ManagerData.GameData.GetMainBattleEventMaxChapterIndex())
                {
                    return EventHelper.GetNextMainStoryEventMap(currentCapterIndex + 1);
                }
            }
            else
            {
                return EventHelper.GetNextMainStoryEventMap(currentCapterIndex);
            }
            return string.Empty;
        }

        /// <summary>
        /// An empty result shows the "all main story finished" tip and stops.
        /// </summary>
        public static void GotoMainStoryMap(bool bNeedConfirm = true)
        {
            var jumpEvent = GetGotoMainStoryEventMap();
            if (string.IsNullOrEmpty(jumpEvent))
            {
                MessageBox.ShowMessage(MessageBox.E_MessageBoxTitle.Tips,
                    LocalizeManager.Instance.GetMessage("EventPanel_FinishedAllMainStoryEvent"),
                    () => { });
                return;
            }

            // Keeps only the digits of the scenery ID, so "Scene_12" becomes "12", and that is the
            // value passed to ChangeEventScene.
            string _sn = System.Text.RegularExpressions.Regex.Replace(jumpEvent, "[^0-9]", string.Empty);

            // With confirmation, the scene changes only when the player answers yes.
            if (bNeedConfirm)
            {
                MessageBox.ShowConfirmMessage(MessageBox.E_MessageBoxTitle.Question, LocalizeManager.Instance.GetMessage("EventPanel_RequestToMainStoryMap"),
                            (inResult) =>
                            {
                                if (inResult)
                                {
                                    ManagerMain.GameMain.ChangeEventScene(_sn);
                                }
                            });
            }
            else
            {
                ManagerMain.GameMain.ChangeEventScene(_sn);
            }
        }

        /// <summary>
        /// ID 0 is ignored. Map and system hints run only when no book panel opens. The book's
        /// callback calls this method again (also at once when no book shows), and by then the book
        /// is already saved, so the hints follow after the book.
        /// </summary>
        public static void CheckMapOpenAndShowHint(int inEventID)
        {
            if (inEventID == 0)
            {
                return;
            }

            // The tutorial message is sent on each call, including the second call made from the
            // book callback, so it can be sent twice for one event.
            TutorialManager tutorialManger = FrameworkManager.GetFramework<TutorialManager>();
            if (tutorialManger.IsTutorialExist())
            {
                FrameworkManager.Instance.SendMessage("EVENT_ID_" + inEventID + "_GET");
            }

            if (CheckAndSaveBookOpen(inEventID))
            {
                ShowBookAnimation(inEventID, () => CheckMapOpenAndShowHint(inEventID));
            }
            else
            {
                // Every map tied to the event is checked. CheckAndSaveMainBattleMapOpen records
                // the event ID the first time, so if two maps share an event only the first shows
                // its panel.
                foreach (baseMap item in ManagerData.GameData.dMap)
                {
                    if (item.EventId == inEventID && CheckAndSaveMainBattleMapOpen(inEventID))
                    {
                        var _panel = CanvasControl.Instance.ShowPanel<MapOpenResultPanel>("UGuiPrefabs/MapOpenResultPanel");
                        _panel.Refresh(item.Id.ToString(), 3.0f);
                    }
                }

                //新服解鎖通知畫面
                int index = 0;
                // index is the 1-based position in the list. It is counted before the zero check,
                // so skipped entries still use up their position. Position 3 is passed over while
                // the PvP switch is locked, and the position is what the hint panel receives.
                foreach (int item in ManagerData.GameData.dSystemOpenEventList)
                {
                    index++;
                    if (item == 0)
                        continue;
                    if (index == 3 && SystemSwitchHelper.IsLock(eSystemSwitchType.PvP))
                        continue;
                    else if (item == inEventID)
                    {
                        // CheckAndSaveSystemOpen returns false in the main game scene and for
                        // events already recorded, so each system hint appears at most once.
                        if (CheckAndSaveSystemOpen(inEventID))
                        {
                            var _panel = CanvasControl.Instance.ShowPanel<SystemOpenHintPanel>("UGuiPrefabs/SystemOpenHintPanel");
                            _panel.Refresh(index);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The book shows only for a Battle event with a positive ID, once tutorial MainPart3 is
        /// finished, and when the battle data has a positive ID and a non-empty name. The given
        /// callback, or by default a new call to CheckMapOpenAndShowHint, is handed to the panel.
        /// In every other case the callback runs immediately.
        /// </summary>
        public static void ShowBookAnimation(int inEventID, System.Action inCallBack = null)
        {
            baseEvent inEvent = ManagerData.GameData.GetEvent(inEventID);
            if (inEvent.ID > 0 && inEvent.Kind == E_EventKind.Battle && FrameworkManager.GetFramework<TutorialManager>().IsTutorialFinished(E_TutorialFlag.MainPart3))
            {
                unitBattle inBattleData = ManagerData.GameData.GetNewBattleData(inEvent.BattleID);
                if (inBattleData.Id > 0 && inBattleData.Name != string.Empty)
                {
                    var _panel = CanvasControl.Instance.ShowPanel<BookPanel>("UGuiPrefabs/BookPanel");

                    _panel.Show(inBattleData.Name, inCallBack != null ? inCallBack : delegate
                        {
                            CheckMapOpenAndShowHint(inEventID);
                        });

                    return;
                }
            }

            //開啟支付商品列表
            if (IsChpaterLastStage(inEventID))
            {
                // The package product list appears only when the event is the last stage of its
                // chapter.
                IapProductHelper.ShowPackageProduct();
            }

            if (inCallBack != null)
            {
                inCallBack.Invoke();
            }
        }

        /// <summary>
        /// Finds the highest numeric StageIndex among all events with the same CharterIndex text,
        /// counting non-numeric values as 0. The result is a text comparison, so a stage stored as
        /// "05" does not match a maximum of 5 ("5").
        /// </summary>
        public static bool IsChpaterLastStage(int inEventId)
        {
            baseEvent inEvent = ManagerData.GameData.GetEvent(inEventId);

            //檢查是否為此主線故事章節最後一關
            string chapterIndex = inEvent.CharterIndex;
            int maxStageIndex = 0;
            for (int index = 0; index < ManagerData.dEvents.Count; index++)
            {
                baseEvent eventData = ManagerData.dEvents[index];
                if (eventData.CharterIndex == chapterIndex)
                {
                    int stageIndex = 0;
                    int.TryParse(eventData.StageIndex, out stageIndex);
                    if (stageIndex > maxStageIndex)
                    {
                        maxStageIndex = stageIndex;
                    }
                }
            }

            return inEvent.StageIndex == maxStageIndex.ToString();
        }

        /// <summary>
        /// Reads the JSON array of event IDs saved under "SystemOpen". It returns false if the ID
        /// is already there, or otherwise appends it, writes the array back, saves, and returns
        /// true. Each ID therefore returns true at most once per device, and in the main game scene
        /// nothing is recorded.
        /// </summary>
        public static bool CheckAndSaveSystemOpen(int EventID)
        {
            if (SceneHelper.CheckScene(E_Scene.MainGame))
                return false;
            List<String> inDataList = new List<string>();
            if (PlayerPrefs.HasKey("SystemOpen"))
            {
                string inData = PlayerPrefs.GetString("SystemOpen");
                JSONObject json = new JSONObject(inData);
                for (int index = 0; index < json.Count; index++)
                {
                    inDataList.Add(json[index].str);
                }

                foreach (var item in inDataList)
                {
                    if (item.Equals(EventID.ToString()))
                    {
                        return false;
                    }
                }
            }

            inDataList.Add(EventID.ToString());
            JSONObject outData = new JSONObject(JSONObject.Type.ARRAY);
            foreach (var item in inDataList)
            {
                outData.Add(item);
            }
            PlayerPrefs.SetString("SystemOpen", outData.ToString());
            PlayerPrefs.Save();

            return true;
        }

        /// <summary>
        /// Same record-once scheme under "MapOpen", but with no scene check, so it records in any
        /// scene.
        /// </summary>
        public static bool CheckAndSaveMainBattleMapOpen(int EventID)
        {
            List<String> inDataList = new List<string>();
            if (PlayerPrefs.HasKey("MapOpen"))
            {
                string inData = PlayerPrefs.GetString("MapOpen");
                JSONObject json = new JSONObject(inData);
                for (int index = 0; index < json.Count; index++)
                {
                    inDataList.Add(json[index].str);
                }

                foreach (var item in inDataList)
                {
                    if (item.Equals(EventID.ToString()))
                    {
                        return false;
                    }
                }
            }

            inDataList.Add(EventID.ToString());
            JSONObject outData = new JSONObject(JSONObject.Type.ARRAY);
            foreach (var item in inDataList)
            {
                outData.Add(item);
            }
            PlayerPrefs.SetString("MapOpen", outData.ToString());
            PlayerPrefs.Save();

            return true;
        }

        /// <summary>
        /// Same record-once scheme under "BookOpen".
        /// </summary>
        public static bool CheckAndSaveBookOpen(int EventID)
        {
            //若在主遊戲場景，不秀出
            if (SceneHelper.CheckScene(E_Scene.MainGame))
                return false;

            List<String> inDataList = new List<string>();
            if (PlayerPrefs.HasKey("BookOpen"))
            {
                string inData = PlayerPrefs.GetString("BookOpen");
                JSONObject json = new JSONObject(inData);
                for (int index = 0; index < json.Count; index++)
                {
                    inDataList.Add(json[index].str);
                }

                foreach (var item in inDataList)
                {
                    if (item.Equals(EventID.ToString()))
                    {
                        return false;
                    }
                }
            }

            inDataList.Add(EventID.ToString());
            JSONObject outData = new JSONObject(JSONObject.Type.ARRAY);
            foreach (var item in inDataList)
            {
                outData.Add(item);
            }
            PlayerPrefs.SetString("BookOpen", outData.ToString());
            PlayerPrefs.Save();

            return true;
        }

        /// <summary>
        /// A chapter counts as open when any of its main battle events is cleared on Easy or passes
        /// its preconditions. A chapter with no events is closed.
        /// </summary>
        public static bool IsChapterOpen(int inChapterIndex)
        {
            List<baseEvent> events = ManagerData.GameData.GetMainBattleEventsByChapterIndex(inChapterIndex);

            foreach (var eventInfo in events)
            {
                if (ManagerSave.Flags.HasBattleFlag(eventInfo.BattleID, eBattleDifficulty.Easy)
                    || CheckEventPreCondition(eventInfo))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Each event with a battle adds 3 to the total, and collected stars are the true entries
        /// in that battle's saved star array for the difficulty. For example, four battles, two of
        /// them cleared with 3 and 1 stars, give 4 of 12.
        /// </summary>
        public static void GetStarCount(int inChapterindex,
                                                 out int inCurCount,
                                                 out int inTotalCount,
                                                  eBattleDifficulty inDifficulty = eBattleDifficulty.Easy)
        {
            const int inStarCountPerMap = 3;

            int starCountTotalMax = 0;
            int starCountGet = 0;
            bool[] outStarArray;

            List<baseEvent> events = ManagerData.GameData.GetMainBattleEventsByChapterIndex(inChapterindex);

            foreach (var eventInfo in events)
            {
                if (eventInfo.BattleID != 0)
                {
                    starCountTotalMax += inStarCountPerMap;
                    if (ManagerSave.Flags.HasBattleFlag(eventInfo.BattleID, inDifficulty))
                    {
                        var battleFlag = ManagerSave.Flags.GetBattleFlag(eventInfo.BattleID, inDifficulty);
                        if (battleFlag.BattleStarArray != null)
                        {
                            outStarArray = battleFlag.BattleStarArray;
                            foreach (bool star in outStarArray)
                            {
                                if (star)
                                {
                                    ++starCountGet;
                                }
                            }
                        }
                    }
                }
            }

            inCurCount = starCountGet;
            inTotalCount = starCountTotalMax;
        }
    }
}
