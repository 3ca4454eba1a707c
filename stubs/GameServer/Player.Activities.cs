// Stands in for the game server's record of a player's mail, despatch, album, activity, code, achievement and daily-reward state, and the blocks of it that the sign-in save carries.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class Player
    {
        /// <summary>How many despatch missions a player holds when the Parameter table names none (DespatchCount).</summary>
        public const int DespatchCountDefault = 3;

        /// <summary>The album rewards taken: [kind (eAlbumType), id] each.</summary>
        public readonly List<int[]> AlbumFlags = new List<int[]>();
        /// <summary>The login days counted for the daily login reward, and the server day last counted.</summary>
        public int DailyCount;
        public DateTime DailyCounted;
        /// <summary>When the last timed login reward was taken.</summary>
        public DateTime LastTimerReward;
        /// <summary>Activity id -> exchanges done per exchange of the activity; ExchangeDay is the day they count for (exchanges that refresh every day).</summary>
        public readonly Dictionary<int, int[]> ExchangesDone = new Dictionary<int, int[]>();
        public DateTime ExchangeDay;
        /// <summary>The serial codes redeemed, and the player whose invitation code this player used (empty: none).</summary>
        public readonly List<string> CodesUsed = new List<string>();
        public string InvitedBy = string.Empty;
        /// <summary>Whether the player has pressed "good" in the praise campaign.</summary>
        public bool Praised;
        /// <summary>The server day the daily achievements count for.</summary>
        public DateTime AchievementDay;
        /// <summary>Numbers the despatch missions' places in the list (a replacement goes last); DespatchDay is the day the relists count for.</summary>
        public int DespatchIndex;
        public DateTime DespatchDay;

        /// <summary>
        /// The first sign-in of a server day counts a login day (the login achievements too) and
        /// mails that day's gift of the Dailys table ("Dailys": a gift per day, round after round);
        /// the very first brings a welcome letter before it.
        /// </summary>
        public void CountLoginDay(DateTime inNow)
        {
            if (DailyCounted == inNow.Date)
                return;
            DailyCounted = inNow.Date;
            if (DailyCount == 0)
                SendMail(Server.Text("Mail_WelcomeTitle"), string.Format(Server.Text("Mail_WelcomeContent"), Name), Server.Text("Mail_SenderGame"), null, inNow);
            DailyCount++;
            CountAchievement(AchievementKind.LoginDays, 1, inNow);
            JsonArray days = Tables.File("Dailys")["Dailys"] as JsonArray;
            if (days == null || days.Count == 0)
                return;
            JsonObject day = days[(DailyCount - 1) % days.Count] as JsonObject;
            int[] gift = { Tables.Int(day, "GiftKind"), Tables.Int(day, "GiftID"), Tables.Int(day, "GiftCount") };
            SendMail(Server.Text("Mail_DailyTitle"), string.Format(Server.Text("Mail_DailyContent"), DailyCount), Server.Text("Mail_SenderGame"), new[] { gift }, inNow);
        }

        #region Achievements
        /// <summary>
        /// Counts inDelta towards every enabled achievement of this kind (AchievementKind of the
        /// Achievement rows; daily rows count for today). One that reaches its MaxValue is done
        /// (status 1); a daily one done counts towards the daily finished-count rows.
        /// </summary>
        public void CountAchievement(int inKind, int inDelta, DateTime inNow)
        {
            ResetDailyAchievements(inNow);
            int dailyDone = 0;
            foreach (JsonObject row in Tables.Rows("Achievement"))
            {
                if (Tables.Int(row, "AchievementKind") != inKind || Tables.Int(row, "Enable") == 0)
                    continue;
                AchievementFlag flag = Achievement(Tables.Int(row, "ID"));
                if (flag.Status != 0)
                    continue;
                flag.Count = Math.Min(flag.Count + inDelta, Tables.Int(row, "MaxValue"));
                if (flag.Count < Tables.Int(row, "MaxValue"))
                    continue;
                flag.Status = 1;
                if (Tables.Int(row, "bDaily") != 0)
                    dailyDone++;
            }
            if (dailyDone > 0 && inKind != AchievementKind.DailyFinished)
                CountAchievement(AchievementKind.DailyFinished, dailyDone, inNow);
        }

        /// <summary>The player's flag of an achievement, made (count 0, under way) when it has none.</summary>
        public AchievementFlag Achievement(int inId)
        {
            AchievementFlag flag = Achievements.Find(x => x.Id == inId);
            if (flag == null)
            {
                flag = new AchievementFlag { Id = inId };
                Achievements.Add(flag);
            }
            return flag;
        }

        /// <summary>After midnight UTC the daily achievements start again.</summary>
        public void ResetDailyAchievements(DateTime inNow)
        {
            if (AchievementDay == inNow.Date)
                return;
            AchievementDay = inNow.Date;
            Achievements.RemoveAll(x => Tables.Int(Tables.Row("Achievement", x.Id), "bDaily") != 0);
        }
        #endregion

        #region Despatch
        /// <summary>After midnight UTC the relists start again.</summary>
        public void ResetDespatchCounts(DateTime inNow)
        {
            if (DespatchDay == inNow.Date)
                return;
            DespatchDay = inNow.Date;
            DespatchReCount = 0;
        }

        /// <summary>
        /// Fills the despatch list up to DespatchCount missions with rows of the Despatch table
        /// that the list does not hold (all of them when there are fewer), in random order.
        /// </summary>
        public void DealDespatches(Random inRandom)
        {
            int count = Tables.Parameter("DespatchCount", DespatchCountDefault);
            List<JsonObject> rows = new List<JsonObject>();
            foreach (JsonObject row in Tables.Rows("Despatch"))
            {
                if (!Despatches.Exists(x => x.Id == Tables.Int(row, "Id")))
                    rows.Add(row);
            }
            while (Despatches.Count < count && rows.Count > 0)
            {
                JsonObject row = rows[inRandom.Next(rows.Count)];
                rows.Remove(row);
                Despatches.Add(NewDespatch(row));
            }
        }

        /// <summary>A waiting mission of a Despatch row: {Id, LocalizeName, Level, Time (seconds), Members (places), Fits [[E_FitType, value]]}.</summary>
        DespatchMission NewDespatch(JsonObject inRow)
        {
            DespatchMission mission = new DespatchMission
            {
                Id = Tables.Int(inRow, "Id"),
                Index = ++DespatchIndex,
                Name = Server.LocalName(inRow, "LocalizeName"),
                Level = Tables.Int(inRow, "Level"),
                Seconds = Tables.Int(inRow, "Time"),
            };
            if (inRow["Fits"] is JsonArray fits)
            {
                foreach (JsonNode fit in fits)
                    mission.Fits.Add(new[] { (int)fit[0], (int)fit[1] });
            }
            for (int i = 0; i < Math.Max(1, Tables.Int(inRow, "Members")); i++)
                mission.Pets.Add(0);
            return mission;
        }

        /// <summary>Replaces a mission by a waiting one of another row (the same row when no other is free); returns the new one.</summary>
        public DespatchMission ReplaceDespatch(DespatchMission inMission, Random inRandom)
        {
            Despatches.Remove(inMission);
            int before = Despatches.Count;
            DealDespatches(inRandom);
            if (Despatches.Count == before)
                Despatches.Add(NewDespatch(Tables.Row("Despatch", inMission.Id)));
            return Despatches[Despatches.Count - 1];
        }

        /// <summary>True when the character meets one of the wishes [E_FitType, value]: 0 its Mold, 1 its Feature (Characters row), 2 the Property of the equipment it wears.</summary>
        public bool Fits(int inCharacterId, List<int[]> inFits)
        {
            OwnedCharacter character = Character(inCharacterId);
            if (character == null)
                return false;
            JsonObject row = Tables.Row("Characters", inCharacterId);
            OwnedEquip equip = Equip(character.Equip);
            int property = equip == null ? 0 : Tables.Int(Tables.Row("Equips", equip.Id), "Property");
            foreach (int[] fit in inFits)
            {
                int value = fit[0] == 0 ? Tables.Int(row, "Mold") : fit[0] == 1 ? Tables.Int(row, "Feature") : property;
                if (value == fit[1])
                    return true;
            }
            return false;
        }
        #endregion

        /// <summary>The exchanges done of an activity (a new day clears those of exchanges that refresh every day).</summary>
        public int[] Exchanges(JsonObject inActivity, DateTime inNow)
        {
            JsonArray list = inActivity["ExangeList"] as JsonArray ?? new JsonArray();
            if (ExchangeDay != inNow.Date)
            {
                ExchangeDay = inNow.Date;
                foreach (KeyValuePair<int, int[]> done in ExchangesDone)
                {
                    JsonArray doneList = Tables.Row("Activity", done.Key)?["ExangeList"] as JsonArray;
                    for (int i = 0; doneList != null && i < done.Value.Length && i < doneList.Count; i++)
                    {
                        if (Tables.Int(doneList[i] as JsonObject, "RefreshEveryDay") != 0)
                            done.Value[i] = 0;
                    }
                }
            }
            int id = Tables.Int(inActivity, "Id");
            int[] counts;
            if (!ExchangesDone.TryGetValue(id, out counts) || counts.Length < list.Count)
            {
                int[] grown = new int[list.Count];
                if (counts != null)
                    Array.Copy(counts, grown, counts.Length);
                ExchangesDone[id] = counts = grown;
            }
            return counts;
        }

        /// <summary>The blocks of this area in the sign-in save: the login day (counted first), the timed reward, album flags and the mails.</summary>
        partial void SaveActivities(JsonObject inSave, DateTime inNow)
        {
            CountLoginDay(inNow);
            ResetDailyAchievements(inNow);
            JsonObject info = (JsonObject)inSave["playerinfo"];
            info["daily_count"] = DailyCount;
            if (LastTimerReward != default(DateTime))
                info["last_time_reward"] = Time(LastTimerReward);
            JsonObject flags = (JsonObject)inSave["flags"];
            flags["achievement"] = AchievementsJson();
            JsonArray albums = new JsonArray();
            foreach (int[] album in AlbumFlags)
                albums.Add(new JsonObject { ["type"] = album[0], ["id"] = album[1] });
            flags["album"] = albums;
            inSave["mails"] = new JsonArray(Mails.ConvertAll(x => (JsonNode)x.ToJson()).ToArray());
        }
    }

    /// <summary>The achievement kinds the server counts (AchievementKind of the Achievement rows; 0 is the client's E_AchievementKind.DailyAchimentFinishedCount).</summary>
    public static class AchievementKind
    {
        /// <summary>Daily missions done today.</summary>
        public const int DailyFinished = 0;
        /// <summary>Login days.</summary>
        public const int LoginDays = 1;
        /// <summary>Despatch missions brought back.</summary>
        public const int Despatches = 2;
        /// <summary>Album combo prizes taken.</summary>
        public const int AlbumCombos = 3;
        /// <summary>Mail gifts taken.</summary>
        public const int MailGifts = 4;
    }
}
