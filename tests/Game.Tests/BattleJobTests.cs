using System.Linq;
using UGui;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;
using ZalviMex;

namespace Game.Tests
{
    public class BattleJobTests : Session
    {
        readonly ITestOutputHelper output;
        public BattleJobTests(ITestOutputHelper inOutput) { output = inOutput; }

        static string Short(string inScreen)
        {
            return string.Join("\n", inScreen.Split('\n').Where(l => l.Contains("\"") || l.Trim().EndsWith("Panel") || l.Contains("Entry")));
        }

        /// <summary>A player who won these battles on Easy (all stars) and holds battle items, signed in again.</summary>
        GameServer.Player Veteran(string inName, params int[] inWon)
        {
            NewPlayer(inName);
            GameServer.Player me = Me;
            foreach (int id in inWon)
            {
                GameServer.BattleStars flag = new GameServer.BattleStars { BattleId = id };
                flag.Stars[0] = flag.Stars[1] = flag.Stars[2] = true;
                me.BattleFlags.Add(flag);
                me.EventsDone.Add(id);
            }
            me.Items[30101] = 3;
            me.Items[30102] = 2;
            SignInAgain();
            return me;
        }

        static MainBattleStageUI StageSelect()
        {
            MainGameBasePanel.Instance.OnButtonQuestClicked();
            Frames(10);
            return Panel<MainBattleStageUI>();
        }

        [Fact]
        public void Explore()
        {
            Veteran("Rex", 101, 2);
            MainBattleStageUI ui = StageSelect();
            ui.OnButtonPrevClicked();
            ui.OnButtonDifficultyHardCkicked(true);
            Frames(5);
            ui.OnButtonMainBattleStageUIClicked(Object.FindObjectsOfType<StageEntryHandler>().First(x => x.EventID == 2));
            ui.OnButtonMainBattleStageLaunchClicked();
            Frames(30);
            PrepareMissionPage page = Panel<PrepareMissionPage>();
            page.OnButtonAdviceItemClicked();
            page.OnButtonStartClicked();
            Frames(5);
            while (Panel<MessageBox>() != null) { output.WriteLine("MSG " + Panel<MessageBox>().TextMessage.text); Panel<MessageBox>().OnButtonConfirmClicked(); Frames(5); }
            for (int i = 0; i < 80; i++)
            {
                Frames(15);
                GameBattleMode mode = Object.FindObjectOfType<GameBattleMode>();
                if (mode != null && mode.IsGameOver) break;
                if (mode != null && i % 5 == 0) output.WriteLine("T " + Time.time + " fight " + mode.IsStartFight + " pause " + mode.IsPause + " P " + string.Join(",", mode.PlayerFighters.Select(f => f.Hp)) + " E " + string.Join(",", mode.EnemyFighters.Select(f => f.Hp)));
                if (Panel<TalkPanel>() != null) { output.WriteLine("TALK\n" + Short(Screen)); Panel<TalkPanel>().NormalUI.OnClickNext(); }
                if (Panel<BossIsComing>() != null) { output.WriteLine("BOSS\n" + Short(Screen)); Panel<BossIsComing>().OnClickContinue(); }
            }
            output.WriteLine("=====================\n" + Why());
        }
    }
}
