// Stands in for the story part of the player's record: the missions taken and how far each got; the save carries them as the mission flags.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
    /// <summary>One mission of the player (a Missions row): its step and how much of its request is done.</summary>
    public class MissionFlag
    {
        /// <summary>The client's steps: taken (under way), done (reported), ready (the request is done, to report).</summary>
        public const int Taken = 0;
        public const int Done = 1;
        public const int Ready = 2;

        public int Id;
        public int Step;
        public int Count;

        public JsonObject ToJson()
        {
            return new JsonObject { ["id"] = Id, ["step"] = Step, ["count"] = Count };
        }
    }

    public partial class Player
    {
        /// <summary>Mission id -> the player's mission (none until taken).</summary>
        public readonly SortedDictionary<int, MissionFlag> Missions = new SortedDictionary<int, MissionFlag>();

        /// <summary>The mission of this id, taken now when the player has not got it yet.</summary>
        public MissionFlag TakeMission(int inMissionId)
        {
            MissionFlag mission;
            if (!Missions.TryGetValue(inMissionId, out mission))
                Missions[inMissionId] = mission = new MissionFlag { Id = inMissionId, Step = MissionFlag.Taken };
            return mission;
        }

        /// <summary>The mission flags as the client reads them ({id, step, count} each).</summary>
        public JsonArray MissionsJson()
        {
            JsonArray list = new JsonArray();
            foreach (MissionFlag mission in Missions.Values)
                list.Add(mission.ToJson());
            return list;
        }

        partial void SaveStory(JsonObject inSave, DateTime inNow)
        {
            inSave["flags"]["mission"] = MissionsJson();
        }
    }
}
