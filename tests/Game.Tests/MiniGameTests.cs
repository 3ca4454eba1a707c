using System.Linq;
using UGui;
using UnityEngine;
using Xunit;
using ZalviMex;

namespace Game.Tests
{
    /// <summary>
    /// The six mini-games of the playground: each NPC's event opens its game in
    /// the little-game panel; the game is played through its own handlers, and a perfect result
    /// goes back to the event, which counts a step of the playground mission (Event_Trigger).
    /// </summary>
    public class MiniGameTests : StorySession
    {
        /// <summary>
        /// Play sets this field so that Won checks the same server player.
        /// </summary>
        GameServer.Player me;

        /// <summary>A team that has opened the playground, on it; the NPC inNpc's game started after its talk.</summary>
        T Play<T>(string inNpc) where T : LittleGameBase
        {
            me = Start("Momo");
            // Event 1006 done on the server opens the playground, and the next sign-in loads it.
            me.EventsDone.Add(1006);
            SignInAgain();
            DebugTutorialMenu.ByPassAll();
            OpenMap();
            Assert.True(EnterMap("20002"), Why());
            Talk(inNpc);
            // Waits up to 600 frames for the talk to end and the game to reach PLAYING.
            Assert.True(Run(() => Panel<LittleGamePanel>() != null && Panel<LittleGamePanel>().eStatus == eLittleGameStatus.PLAYING, 600), Why());
            // The game starts when the panel's "go" has shown for half a second.
            Frames(20);
            return Panel<T>();
        }

        /// <summary>The game's end: its won talk, then the mission step it counts.</summary>
        void Won(string inTitle)
        {
            Assert.True(Run(() => Panel<TalkBubbleUI>() != null, 900), Why());
            Assert.Contains("TextBubble \"Perfect! Well played.\"", Screen);
            TalkThrough();
            Assert.True(Run(() => Panel<QuestResultPanel>() != null, 120), Why());
            Assert.Equal(inTitle, Panel<QuestResultPanel>().TextTitle.text);
            // One perfect game counts one of the six steps of mission 5002.
            Assert.Equal(": 1/6", Panel<QuestResultPanel>().TextInfo.text);
            Assert.Equal(1, me.Missions[5002].Count);
        }

        [Fact]
        public void ChickTappingPerfectAfterFifteenTaps()
        {
            LittleGameChick game = Play<LittleGameChick>("Chick");
            Assert.Contains("HintText \"Tap as fast as you can!\"", Screen);
            // Fifteen taps are enough for Perfect.
            for (int i = 0; i < 15; i++)
                game.OnClick();
            Assert.Equal(eLittleGameResult.Perfect, game.GetResult());
            Won("Chick Tapping");
        }

        [Fact]
        public void FastQuizPerfectOnTheRightPet()
        {
            LittleGameFastQuiz game = Play<LittleGameFastQuiz>("Quiz");
            Assert.Contains("TextQuiz \"Which pet is Pepper?\"", Screen);
            // Only the "(Clone)" instances are dealt cards; the template card is left out of the
            // count.
            QuizCardIcon[] cards = Object.FindObjectsOfType<QuizCardIcon>().Where(x => x.name.EndsWith("(Clone)")).ToArray();
            Assert.Equal(3, cards.Length);
            // Pepper's card is the one showing icon C11002.
            game.OnCardClicked(cards.Single(x => x.CharacterIcon == "C11002"));
            Won("Fast Quiz");
        }

        [Fact]
        public void MemorySearchPerfectWhenEveryPairIsFoundWithTheNpcTalk()
        {
            LittleGameMemorySearch game = Play<LittleGameMemorySearch>("Memory");
            MemoryCardIcon[] cards = Object.FindObjectsOfType<MemoryCardIcon>().Where(x => x.name.EndsWith("(Clone)")).ToArray();
            Assert.Equal(4, cards.Length);
            // Four cards make two pairs grouped by icon. The 30 frames after each pair let it
            // settle before the next flip.
            foreach (IGrouping<string, MemoryCardIcon> pair in cards.GroupBy(x => x.CharacterIcon))
            {
                game.OnCardClicked(pair.First());
                Frames(2);
                game.OnCardClicked(pair.Last());
                Frames(30);
            }
            Assert.True(Run(() => game.GetResult() == eLittleGameResult.Perfect, 60));
            Assert.Equal("You found them all!", Panel<LittleGameNpcTalk>().ContextText.text);
            Assert.Equal("Mochi", Panel<LittleGameNpcTalk>().NpcName.text);
            Won("Memory Search");
        }

        [Fact]
        public void GiftAttackPerfectWhenTheGiftBreaksThenReturnsOnTheTap()
        {
            LittleGameGiftAttack game = Play<LittleGameGiftAttack>("GiftAttack");
            // Twenty taps break the gift.
            for (int i = 0; i < 20; i++)
                game.OnButtonTapClicked();
            Assert.Equal(eLittleGameResult.Perfect, game.GetResult());
            // The panel is still open after the result, so the return is made by hand here.
            Frames(60);
            Assert.NotNull(Panel<LittleGamePanel>());
            Panel<LittleGamePanel>().DoManualReturn();
            Won("Gift Attack");
        }

        [Fact]
        public void ParkourPerfectOnThreeGoodToysCaughtAcrossTheLanes()
        {
            LittleGameParkour game = Play<LittleGameParkour>("Parkour");
            Transform runner = game.ChracterTran;
            // The loop ends once the game leaves PLAYING, or after 900 frames at most.
            for (int f = 0; f < 900 && Panel<LittleGamePanel>().eStatus == eLittleGameStatus.PLAYING; f++)
            {
                // The player drags towards the lane of the next good toy, and out of a bad toy's lane.
                ParkourToy[] coming = Object.FindObjectsOfType<ParkourToy>().Where(t => t.name.EndsWith("(Clone)") && t.transform.position.x > runner.position.x - 0.3f).OrderBy(t => t.transform.position.x).ToArray();
                // Toys more than 0.3 behind the runner count as passed and are ignored.
                ParkourToy good = coming.FirstOrDefault(t => t.GetToyType() == eParkourToyType.Goal);
                ParkourToy bad = coming.FirstOrDefault(t => t.GetToyType() == eParkourToyType.BadStuff && Mathf.Abs(t.transform.position.y - runner.position.y) < 0.5f);
                // The runner heads for the next good toy. Failing that, from a bad toy's lane it
                // moves to lane 0 if it is off the middle and to 1 if it is on it. Otherwise it
                // stays put.
                float lane = good != null ? good.transform.position.y : bad != null ? (Mathf.Abs(runner.position.y) > 0.5f ? 0f : 1f) : runner.position.y;
                // Within half a unit of the target the runner counts as in lane, so no drag is
                // made.
                if (Mathf.Abs(lane - runner.position.y) > 0.5f)
                    game.OnDraging(new UnityEngine.EventSystems.PointerEventData(null) { delta = new Vector2(0f, lane > runner.position.y ? 20f : -20f) });
                Frames(1);
            }
            Assert.Equal(eLittleGameResult.Perfect, game.GetResult());
            // All three good toys caught: 3/3.
            Assert.Equal("3/3", game.TextScore.text);
            Won("Parkour");
        }

        [Fact]
        public void SaveTheDogPerfectWhenTheTimerRunsOutBeforeThreeHits()
        {
            LittleGameSaveDog game = Play<LittleGameSaveDog>("SaveDog");
            Transform dog = game.CharacterTran;
            ParkourBarrier jumped = null;
            for (int f = 0; f < 900 && Panel<LittleGamePanel>().eStatus == eLittleGameStatus.PLAYING; f++)
            {
                // One tap for each barrier, half a second before it reaches the dog.
                ParkourBarrier next = Object.FindObjectsOfType<ParkourBarrier>().Where(t => t.name.EndsWith("(Clone)") && t.transform.position.x > dog.position.x).OrderBy(t => t.transform.position.x).FirstOrDefault();
                // Once no barrier is within 4 units, the marker resets so the next barrier gets
                // its own jump.
                if (next == null || next.transform.position.x - dog.position.x > 4f)
                    jumped = null;
                else if (next != jumped)
                {
                    game.Jump();
                    jumped = next;
                }
                Frames(1);
            }
            Assert.Equal(eLittleGameResult.Perfect, game.GetResult());
            // The score may open with a color tag; without it, the text starts with 0 hits.
            Assert.StartsWith("0/3", game.TextScore.text.Replace("<color=#E84C3D>", string.Empty));
            Won("Save the Dog");
        }

        [Fact]
        public void SaveTheDogLostOnThreeHitsWithoutJumps()
        {
            LittleGameSaveDog game = Play<LittleGameSaveDog>("SaveDog");
            Assert.True(Run(() => Panel<LittleGamePanel>().eStatus != eLittleGameStatus.PLAYING, 900), Why());
            // Three hits end the game, with the hit count shown in red.
            Assert.Equal("<color=#E84C3D>3</color>/3", game.TextScore.text);
            Assert.True(Run(() => Panel<TalkBubbleUI>() != null, 900), Why());
            Assert.Contains("TextBubble \"Not quite. Try again any time.\"", Screen);
            TalkThrough();
            // A lost game counts no mission step.
            Assert.False(me.Missions.ContainsKey(5002) && me.Missions[5002].Count > 0);
        }
    }
}
