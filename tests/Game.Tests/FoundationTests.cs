using System;
using System.Collections.Generic;
using UnityEngine;
using Util;
using Xunit;
using ZalviMex.NetworkData;

namespace Game.Tests
{
    public class AccountSaveTests
    {
        [Fact]
        public void SavedAccountIsReadBackAfterARestartAndClearForgetsIt()
        {
            // A fresh engine starts with no prefs, so no account carries over from another test.
            TestEngine.Fresh();
            Assert.False(AccountHelper.HaveAccount);
            Assert.Equal(eAccountType.None, AccountHelper.Load().AccountType);

            AccountHelper.Save(new AccountData { AccountID = "p-1", AccountPassword = "secret", AccountType = eAccountType.FastPlay });
            // The stored string must not hold the password as plain text, yet Load must give it
            // back.
            Assert.DoesNotContain("secret", PlayerPrefs.GetString(AccountHelper.AccountKey));
            EngineHost.Reset(); // a second start reads the prefs file again

            Assert.True(AccountHelper.HaveAccount);
            AccountData back = AccountHelper.Load();
            Assert.Equal("p-1", back.AccountID);
            Assert.Equal("secret", back.AccountPassword);
            Assert.Equal(eAccountType.FastPlay, back.AccountType);

            AccountHelper.Clear();
            Assert.False(AccountHelper.HaveAccount);
        }
    }

    public class DataFileTests
    {
        [Fact]
        public void TableRowsAreReadAndAMissingTableGivesNoRows()
        {
            TestEngine.Fresh();
            // The second row leaves out every field but BattleId, and only that field is checked.
            TestEngine.WriteTable("RaidBattle", "{\"Datas\":[{\"BattleId\":7,\"MinLevel\":3,\"MaxLevel\":9,\"LevelBonus\":0.5},{\"BattleId\":8}]}");
            List<baseRaidBattle> rows = null;
            var request = new AutoDataReadRequest<baseRaidBattle>("RaidBattle", r => rows = r);

            request.FileReader(Resources.Load<TextAsset>(request.GetAssetName()));
            Assert.Equal(2, rows.Count);
            Assert.Equal(7, rows[0].BattleId);
            Assert.Equal(9, rows[0].MaxLevel);
            Assert.Equal(0.5f, rows[0].LevelBonus);
            Assert.Equal(8, rows[1].BattleId);

            // A missing table calls back with an empty list, replacing the rows read before rather
            // than keeping them.
            request.FileReader(Resources.Load<TextAsset>("NoSuchTable"));
            Assert.Empty(rows);
        }

        [Fact]
        public void LocalizedMessagesSkipEmptyKeysAndKeepTheLastDuplicate()
        {
            TestEngine.Fresh();
            // Of the four rows, the one with an empty key is skipped and the second "a" replaces
            // the first, leaving 2 entries.
            TestEngine.WriteTable("Message", "{\"Datas\":[{\"ItsKey\":\"a\",\"Msg0\":\"first\"},{\"ItsKey\":\"\",\"Msg0\":\"no key\"},{\"ItsKey\":\"a\",\"Msg0\":\"second\"},{\"ItsKey\":\"b\",\"Msg0\":\"bee\"}]}");

            var reader = new LocalizeDataReader(Resources.Load<TextAsset>("Message"));
            Assert.Equal(2, reader.Datas.Count);
            Assert.Equal("second", reader.GetMessage("a").Msg0);
            Assert.Equal("bee", reader.GetMessage("b").Msg0);
            Assert.Null(reader.GetMessage("missing"));
        }
    }

    public class ServerTimeTests
    {
        [Fact]
        public void ServerTimeSetsTheGameClock()
        {
            // A numeric string is read as milliseconds since 1970 and converted to local time.
            DateTimeHelper.SetServerTime("1700000000000");
            DateTime server = new DateTime(1970, 1, 1).AddMilliseconds(1700000000000).ToLocalTime();
            Assert.Equal(server, DateTimeHelper.ServerTime);
            // DateTimeNow follows the server time as it moves on, within 5 seconds.
            Assert.InRange((DateTimeHelper.DateTimeNow - server).TotalSeconds, 0, 5);
            // GetLocalTime gives the server time at UTC+8, so its date is the UTC date plus 8
            // hours.
            Assert.Equal(server.ToUniversalTime().AddHours(8).ToString("yyyy/MM/dd"), DateTimeHelper.GetLocalTime().ToString("yyyy/MM/dd"));

            // The slash form is taken as a wall-clock time with no zone shift.
            DateTimeHelper.SetServerTime("2030/01/02 03:04:05");
            Assert.Equal(new DateTime(2030, 1, 2, 3, 4, 5), DateTimeHelper.ServerTime);

            // Text in neither form leaves ServerTime near the current UTC time.
            DateTimeHelper.SetServerTime("");
            Assert.InRange((DateTimeHelper.ServerTime - DateTime.UtcNow).TotalSeconds, -5, 5);
        }

        [Fact]
        public void CountdownsRoundUpAndStopAtZero()
        {
            DateTimeHelper.SetServerTime("2030/01/02 03:04:05");
            // 0.2 s left rounds up to 1. Times already past give 0, never a negative number.
            Assert.Equal(1, DateTimeHelper.GetLeftSeconds(DateTimeHelper.DateTimeNow.AddSeconds(0.2)));
            Assert.Equal(0, DateTimeHelper.GetLeftSeconds(DateTimeHelper.DateTimeNow.AddSeconds(-10)));
            // 90061 s is 25 × 3600 + 60 + 1. Hours are not folded into days, and a negative count
            // gives an empty string.
            Assert.Equal("25:01:01", DateTimeHelper.SecondsToTimeString(90061));
            Assert.Equal(string.Empty, DateTimeHelper.SecondsToTimeString(-1));
        }
    }

    public class BitDataTests
    {
        [Fact]
        public void HexBitsAreSetReadAndKept()
        {
            var bits = new BitData();
            bits.SetIndex(6);
            bits.SetIndex(0);
            Assert.Equal("14", bits.BitString);
            // The string round-trips: a BitData built from it reports the same indices.
            Assert.True(new BitData(bits.BitString).IsContainIndex(6));
            Assert.False(bits.IsContainIndex(5));
            // An index past the end of the string reads as unset.
            Assert.False(bits.IsContainIndex(100));
        }

        [Fact]
        public void Base64BitsGrowAndInvalidTextReadsEmpty()
        {
            var bits = new BaseBitData();
            bits.SetIndex(17);
            // Index 17 falls in the third byte (bits 16–23), so the Base64 text decodes to 3
            // bytes.
            Assert.Equal(3, Convert.FromBase64String(bits.BitString).Length);
            Assert.True(bits.IsContainIndex(17));
            Assert.False(bits.IsContainIndex(16));

            // Text that is not Base64 reads as no bits set, without throwing.
            bits.BitString = "not base64!";
            Assert.False(bits.IsContainIndex(17));
        }
    }
}
