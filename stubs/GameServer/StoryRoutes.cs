// Stands in for the game server's story map: the event and mission flags, and the events that the map's NPCs and objects trigger (Event/Event_Trigger).
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class Server
    {
        /// <summary>The client's E_EventKind values that Event_Trigger serves.</summary>
        public static class EventKind
        {
            public const int Battle = 1;
            public const int EventLottery = 3;
            public const int MixMission = 4;
            public const int Gift = 5;
            public const int Skill = 6;
            public const int Reciprocation = 7;
            public const int MixList = 8;
            public const int UpdateMissionStep = 11;
        }

        /// <summary>The event row of the lottery objects (the explore points): its gift is what one lottery gives.</summary>
        public const int LotteryEventId = 700001;
        /// <summary>E_PrerequisitesKind.Owner: a condition on what the player holds.</summary>
        const int PrerequisiteOwner = 3;

        partial void AddStoryRoutes()
        {
            Route("Info/Info_FlagEvent", EventFlags);
            Route("Info/Info_Flags_Mission", MissionFlags);
            Route("Event/Event_Trigger", TriggerEvent);
        }

        /// <summary>SaveFlags.RefreshEventFlags: "list", the ids of the events done.</summary>
        JsonObject EventFlags(Request inRequest)
        {
            Player player = Me(inRequest);
            return new JsonObject { ["list"] = new JsonArray(player.EventsDone.ConvertAll(x => (JsonNode)x).ToArray()) };
        }

        /// <summary>SaveFlags.RefreshMissionFlags: "list", {id, step, count} per mission taken.</summary>
        JsonObject MissionFlags(Request inRequest)
        {
            return new JsonObject { ["list"] = Me(inRequest).MissionsJson() };
        }

        /// <summary>
        /// ConnectEvent.DoEventTrigger {eventkind, eventid}: runs the event of the Events table for
        /// the player. A mix mission takes its mission; a gift gives the event's gift; a mission step
        /// takes the things it asks for, counts one more towards the mission (ready to report at the
        /// mission's request count) and gives the gift; a reciprocation takes what it asks for,
        /// finishes its mission and gives the gift; a mix list teaches its recipe (the Mix row, at level 1); a lottery (eventid:
        /// the map) uses one of the map's lotteries of the day and gives the lottery event's gift. All
        /// but a mission step and a lottery mark the event done. Answers "take" {kind, id,
        /// surplusNum, uuid} per thing taken, "reward" (RewardData; empty when nothing was given),
        /// "characters" (the new ones), "mission_count", and for a lottery {id, used, chance}.
        /// Refused (1001): an unknown event or kind, one done already, or things to take that the
        /// player lacks; nothing changes then.
        /// </summary>
        JsonObject TriggerEvent(Request inRequest)
        {
            Player player = Me(inRequest);
            DateTime now = DateTime.UtcNow;
            int kind = Int(inRequest.Body, "eventkind", -1);
            int eventId = Int(inRequest.Body, "eventid");
            if (kind == EventKind.EventLottery)
                return DrawLottery(player, eventId, now);

            JsonObject row = Tables.Row("Events", eventId);
            if (row == null || Tables.Int(row, "Kind", -1) != kind)
                throw new ServerError(ErrorCode.BadRequest, "no event " + eventId + " of kind " + kind);
            if (kind != EventKind.UpdateMissionStep && player.EventsDone.Contains(eventId))
                throw new ServerError(ErrorCode.BadRequest, "event " + eventId + " is done already");

            JsonArray take = new JsonArray();
            Reward reward = new Reward(player, now);
            JsonObject reply = new JsonObject();
            switch (kind)
            {
                case EventKind.MixMission:
                    player.TakeMission(Tables.Int(row, "MixMissionID"));
                    break;
                case EventKind.Gift:
                    GiveGift(reward, row);
                    break;
                case EventKind.UpdateMissionStep:
                    TakeTask(player, row, take);
                    MissionFlag step = player.TakeMission(Tables.Int(row, "MixMissionID"));
                    int request = Tables.Int(Tables.Row("Missions", step.Id), "MissionRequestCount", 1);
                    step.Count = Math.Min(step.Count + 1, request);
                    if (step.Count >= request && step.Step == MissionFlag.Taken)
                        step.Step = MissionFlag.Ready;
                    GiveGift(reward, row);
                    reply["mission_count"] = step.Count;
                    break;
                case EventKind.Reciprocation:
                    TakeTask(player, row, take);
                    FinishMission(player, Tables.Int(row, "MarkFinishedMissionID"));
                    GiveGift(reward, row);
                    break;
                case EventKind.MixList:
                    int mixId = Tables.Int(row, "MixListID");
                    if (Tables.Row("Mix", mixId) != null && !player.MixTables.ContainsKey(mixId))
                        player.MixTables[mixId] = 1;
                    break;
                case EventKind.Battle:
                case EventKind.Skill:
                    // A story stage without a battle is done at once.
                    FinishMission(player, Tables.Int(row, "MarkFinishedMissionID"));
                    break;
                default:
                    throw new ServerError(ErrorCode.BadRequest, "event kind " + kind + " is not triggered");
            }
            if (kind != EventKind.UpdateMissionStep)
                player.EventsDone.Add(eventId);

            reply["take"] = take;
            JsonObject rewardJson = reward.IsEmpty ? new JsonObject() : reward.ToJson();
            reply["reward"] = rewardJson;
            if (rewardJson["characters"] != null)
                reply["characters"] = rewardJson["characters"].DeepClone();
            return reply;
        }

        /// <summary>Gives the event's gift (Gift {GiftKind, GiftID, GiftCount}), if it has one.</summary>
        static void GiveGift(Reward inReward, JsonObject inEvent)
        {
            JsonObject gift = inEvent["Gift"] as JsonObject;
            int count = Tables.Int(gift, "GiftCount");
            if (gift != null && Tables.Int(gift, "GiftKind", -1) >= 0 && count > 0)
                inReward.Give(Tables.Int(gift, "GiftKind"), Tables.Int(gift, "GiftID"), count);
        }

        /// <summary>
        /// Takes what the event asks for: its conditions on things held (Owner: OwnerValue of
        /// OwnerID) of the event's TaskKind. Refused when the player holds too few.
        /// </summary>
        static void TakeTask(Player inPlayer, JsonObject inEvent, JsonArray outTake)
        {
            int taskKind = Tables.Int(inEvent, "TaskKind", -1);
            List<int> kinds = Tables.Ints(inEvent, "PrerequisitesKind");
            JsonArray conditions = inEvent["Prerequisites"] as JsonArray;
            List<int[]> wanted = new List<int[]>();
            for (int i = 0; i < kinds.Count && conditions != null && i < conditions.Count; i++)
            {
                JsonObject condition = conditions[i] as JsonObject;
                if (kinds[i] == PrerequisiteOwner && Tables.Int(condition, "OwnerKind", -1) == taskKind)
                    wanted.Add(new[] { taskKind, Tables.Int(condition, "OwnerID"), Tables.Int(condition, "OwnerValue") });
            }
            foreach (int[] thing in wanted)
            {
                if (inPlayer.Holds(thing[0], thing[1]) < thing[2])
                    throw new ServerError(ErrorCode.BadRequest, "the player holds too few of " + thing[0] + "/" + thing[1]);
            }
            foreach (int[] thing in wanted)
            {
                inPlayer.Change(thing[0], thing[1], -thing[2]);
                outTake.Add(new JsonObject { ["kind"] = thing[0], ["id"] = thing[1], ["surplusNum"] = inPlayer.Holds(thing[0], thing[1]), ["uuid"] = thing[1].ToString() });
            }
        }

        /// <summary>The mission (when the event names one) is done.</summary>
        static void FinishMission(Player inPlayer, int inMissionId)
        {
            if (inMissionId != 0)
                inPlayer.TakeMission(inMissionId).Step = MissionFlag.Done;
        }

        /// <summary>One lottery of the map inMapId: refused when the day's lotteries of the map are used up.</summary>
        JsonObject DrawLottery(Player inPlayer, int inMapId, DateTime inNow)
        {
            inPlayer.ResetLotteries(inNow);
            int used = inPlayer.LotteriesUsed(inMapId);
            if (Tables.Row("Map", inMapId) == null || used >= Player.LotteryChancePerMap)
                throw new ServerError(ErrorCode.BadRequest, "no lottery left on map " + inMapId);
            inPlayer.LotteryUsed[inMapId] = used + 1;
            Reward reward = new Reward(inPlayer, inNow);
            GiveGift(reward, Tables.Row("Events", LotteryEventId));
            return new JsonObject
            {
                ["id"] = inMapId.ToString(),
                ["used"] = used + 1,
                ["chance"] = Player.LotteryChancePerMap,
                ["reward"] = reward.ToJson(),
            };
        }
    }
}
