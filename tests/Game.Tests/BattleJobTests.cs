using System.Linq;
using UGui;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
    public class BattleJobTests : Session
    {
        readonly ITestOutputHelper output;
        public BattleJobTests(ITestOutputHelper inOutput) { output = inOutput; }

        [Fact]
        public void Explore()
        {
            NewPlayer("Rex");
            GameServer.Player me = Me;
            me.BattleFlags.Add(new GameServer.BattleStars { BattleId = 101, Difficulty = 0 });
            me.Items[30101] = 3;
            me.Items[30102] = 2;
            SignInAgain();
            MainGameBasePanel.Instance.OnButtonQuestClicked();
            Frames(30);
            MainBattleStageUI ui = Panel<MainBattleStageUI>();
            output.WriteLine("FOCUS " + (ui.FocusStage == null ? "null" : ui.FocusStage.name));
            ui.OnButtonMainBattleStageLaunchClicked();
            Frames(30);
            PrepareMissionPage page = Panel<PrepareMissionPage>();
            Assert.NotNull(page);
            page.OnButtonAdviceItemClicked();
            Frames(5);
            output.WriteLine(Why());
            page.OnButtonStartClicked();
            Frames(5);
            output.WriteLine("=====================\n" + Screen);
            CanvasControl.Instance.FindPanel<MessageBox>().OnButtonConfirmClicked();
            Assert.True(Run(() => Object.FindObjectOfType<ZalviMex.GameBattleMode>() is ZalviMex.GameBattleMode m && m.IsGameOver, 20000), Why());
            output.WriteLine("GAMEOVER at " + Time.time);
            Frames(60);
            output.WriteLine("=====================\n" + Screen);
            Panel<VictoryPage>().OnNextClick();
            Frames(30);
            output.WriteLine("=====================\n" + Screen);
            if (Panel<DrawingGiftPage>() != null) { Panel<DrawingGiftPage>().OnBoxClick(0); Frames(5); output.WriteLine("=====DRAW\n" + Screen); Panel<DrawingGiftPage>()?.OnNextClick(); Frames(30); }
            output.WriteLine("=====================\n" + Screen);
            Panel<RewardPage>()?.OnNextClick();
            Assert.True(Run(AtHome), Why());
            Frames(60);
            MainGameBasePanel.Instance.OnButtonQuestClicked();
            Frames(30);
            output.WriteLine("=====================\n" + Why());
        }
    }
}
