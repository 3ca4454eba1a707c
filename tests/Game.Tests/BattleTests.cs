using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using ZalviMex;

namespace Game.Tests
{
    /// <summary>
    /// The battle's rules: turn order (CTBSystem), damage and skill targets, the win and lose
    /// conditions (BaseBattleState.CheckGame) and the end-of-battle report (Battle_End).
    /// </summary>
    public class BattleTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test starts from a fresh engine.
        /// </summary>
        public BattleTests()
        {
            TestEngine.Fresh();
            EngineHost.ResourcesPath = null;
            // A ManagerData is added only when GameData is still null.
            if (ManagerData.GameData == null)
                new GameObject("ManagerData").AddComponent<ManagerData>();
        }

        /// <summary>
        /// Runs after every test, so no engine state carries into the next one.
        /// </summary>
        public void Dispose() { EngineHost.Reset(); }

        /// <summary>A fighter of a character with these base stats (no equipment).</summary>
        static FighterCommander Fighter(List<FighterCommander> inTeam, List<FighterCommander> inEnemies, int inId, int inHp, int inAtk, int inDef, int inSpeed, bool bPlayer)
        {
            unitCharacter character = new unitCharacter();
            character.Info.Init();
            character.Info.ID = inId;
            character.Info.BaseHP = inHp;
            character.Info.BaseAtk = inAtk;
            character.Info.BaseDef = inDef;
            character.Info.BaseSpeed = inSpeed;
            FighterCommander fighter = new GameObject("F" + inId).AddComponent<FighterCommander>();
            fighter.IsPlayer = bPlayer;
            fighter.TeamList = inTeam;
            fighter.EnemyList = inEnemies;
            fighter.SetInfo(character, null);
            // The fighter joins the first list, so passing (enemies, players) makes an enemy
            // fighter.
            inTeam.Add(fighter);
            return fighter;
        }

        static CTBSystem Ctb(List<FighterCommander> inPlayers, List<FighterCommander> inEnemies)
        {
            CTBSystem ctb = new GameObject("CTB").AddComponent<CTBSystem>();
            // The dead event is what takes a fighter whose HP reaches 0 out of the turn order.
            foreach (var f in inPlayers) { ctb.RegisterOnAttackEvent(f); ctb.RegisterOnDeadEvent(f); ctb.AddPlayer(f); }
            foreach (var f in inEnemies) { ctb.RegisterOnAttackEvent(f); ctb.RegisterOnDeadEvent(f); ctb.AddEnemy(f); }
            // The round count is reset before the status is set, so the first RunTurn opens round
            // 1.
            ctb.ResetRoundCount();
            ctb.SetSystemStatus(eBattleStatus.STARTROUND);
            return ctb;
        }

        [Fact]
        public void FighterActsByItsSpeedAndARoundEndsWhenEveryoneActed()
        {
            var players = new List<FighterCommander>();
            var enemies = new List<FighterCommander>();
            FighterCommander slow = Fighter(players, enemies, 1, 100000, 1, 0, 50, true);
            FighterCommander fast = Fighter(enemies, players, 2, 100000, 1, 0, 100, false);
            CTBSystem ctb = Ctb(players, enemies);

            Assert.Equal(1, ctb.WaveRound);
            // Speed 100 against 50: the fast gauge fills twice for each fill of the slow one.
            Assert.Same(fast, ctb.RunTurn());
            Assert.Equal(1, ctb.WaveRound);
            // Both gauges fill at the same moment: the faster goes first (even an enemy), then the slower.
            Assert.Same(fast, ctb.RunTurn());
            Assert.Same(slow, ctb.RunTurn());
            // The round ends only once the slower fighter has also acted; TotalRound counts the
            // same rounds.
            Assert.Equal(2, ctb.WaveRound);
            Assert.Equal(2, ctb.TotalRound);
            Assert.Same(fast, ctb.RunTurn());
        }

        [Fact]
        public void AtEqualSpeedPlayersActFirstAndTheFallenLeaveTheTurnOrder()
        {
            var players = new List<FighterCommander>();
            var enemies = new List<FighterCommander>();
            FighterCommander player = Fighter(players, enemies, 1, 100000, 1, 0, 60, true);
            FighterCommander enemy = Fighter(enemies, players, 2, 100000, 1, 0, 60, false);
            FighterCommander other = Fighter(enemies, players, 3, 100000, 1, 0, 60, false);
            CTBSystem ctb = Ctb(players, enemies);

            // At speed 60 each, the player goes first, then the enemies in the order they were
            // added.
            Assert.Same(player, ctb.RunTurn());
            Assert.Same(enemy, ctb.RunTurn());
            // Setting HP to 0 fires the dead event registered in Ctb.
            enemy.Hp = 0;
            Assert.DoesNotContain(enemy, ctb.Enemies);
            Assert.Same(other, ctb.RunTurn());
            // The order goes on without the fallen enemy: other, player, other.
            Assert.Same(player, ctb.RunTurn());
            Assert.Same(other, ctb.RunTurn());
        }

        [Fact]
        public void NormalAttackHitsOneLivingEnemyForAttackLessDefence()
        {
            var players = new List<FighterCommander>();
            var enemies = new List<FighterCommander>();
            // Attack 200 against defence 50 gives damage from 170 - 50 = 120 up to 230 - 50 = 180.
            FighterCommander attacker = Fighter(players, enemies, 1, 1000, 200, 0, 60, true);
            // The dead enemy comes first in the list, so the attack has to pass over it.
            FighterCommander dead = Fighter(enemies, players, 2, 1000, 1, 50, 60, false);
            FighterCommander target = Fighter(enemies, players, 3, 1000, 1, 50, 60, false);
            dead.Hp = 0;

            // The attack is random, so it is tried several times.
            for (int i = 0; i < 20; i++)
            {
                int before = target.Hp;
                attacker.DoAction();
                int damage = before - target.Hp;
                // AttackPoint is attack times 0.85..1.15, less the target's defence.
                Assert.InRange(damage, Mathf.FloorToInt(attacker.Atk * 0.85f) - target.Def, Mathf.FloorToInt(attacker.Atk * 1.15f) - target.Def);
                Assert.Equal(0, dead.Hp);
                // Full HP again, so every attack starts from the same HP.
                target.Hp = target.TempTotalHP;
            }

            // Defence above the attack still leaves 1 damage.
            FighterCommander wall = Fighter(enemies, players, 4, 1000, 1, 100000, 60, false);
            // With the target at 0 HP, the wall is the only living enemy.
            target.Hp = 0;
            attacker.DoAction();
            // Attack 200 against defence 100000 is still 1 damage.
            Assert.Equal(wall.TempTotalHP - 1, wall.Hp);
            // A super man takes none.
            wall.IsSuperMan = true;
            attacker.DoAction();
            Assert.Equal(wall.TempTotalHP - 1, wall.Hp);
        }

        [Fact]
        public void SkillsReachTheirSideAndRangeAndHealOrHurtByTheirAmount()
        {
            var players = new List<FighterCommander>();
            var enemies = new List<FighterCommander>();
            FighterCommander caster = Fighter(players, enemies, 1, 1000, 1, 0, 60, true);
            FighterCommander mate = Fighter(players, enemies, 2, 2000, 1, 0, 60, true);
            FighterCommander e1 = Fighter(enemies, players, 3, 1000, 1, 0, 60, false);
            FighterCommander e2 = Fighter(enemies, players, 4, 1000, 1, 0, 60, false);
            FighterCommander e3 = Fighter(enemies, players, 5, 1000, 1, 0, 60, false);
            e3.Hp = 0;

            baseSkill all = new baseSkill();
            all.SkillTarget = E_Skill_Target.OtherSide;
            all.SkillRange = E_Skill_Range.All;
            // e3 is dead, so it is left out of the targets.
            Assert.Equal(new[] { e1, e2 }, BattleHelper.PickSkillTargets(caster, all, null, false));
            all.SkillTarget = E_Skill_Target.OurSide;
            Assert.Equal(new[] { caster, mate }, BattleHelper.PickSkillTargets(caster, all, null, false));
            // A confused fighter aims at its own team, never at itself.
            Assert.Equal(new[] { mate }, BattleHelper.PickSkillTargets(caster, all, null, true));

            // Heal 10 percent of the full HP; hurt 10 percent of the current HP; a plain amount.
            mate.Hp = 500;
            baseSkill heal = new baseSkill();
            heal.SkillKind = E_SkillKind.Promotion;
            heal.SkillKindTraget = E_SkillKind_Target.TotalHP;
            heal.SkillValueAmount = E_Skill_Amount.Percent;
            heal.SkillValue = 10;
            BattleHelper.ProcessSkillEffect(heal, new List<FighterCommander> { mate, e3 }, E_Property.None);
            // For a full HP of 2000 this is 500 + 200 = 700.
            Assert.Equal(500 + mate.TempTotalHP / 10, mate.Hp);
            // A dead fighter is not healed.
            Assert.Equal(0, e3.Hp);

            // hurt keeps heal's Percent amount and its value of 10.
            baseSkill hurt = heal;
            hurt.SkillKind = E_SkillKind.Reduction;
            hurt.SkillKindTraget = E_SkillKind_Target.HP;
            e1.Hp = 800;
            BattleHelper.ProcessSkillEffect(hurt, new List<FighterCommander> { e1 }, E_Property.None);
            // 10 percent of the current 800 is 80, so 800 - 80 = 720.
            Assert.Equal(720, e1.Hp);
            hurt.SkillValueAmount = E_Skill_Amount.Unit;
            hurt.SkillValue = 25;
            BattleHelper.ProcessSkillEffect(hurt, new List<FighterCommander> { e1 }, E_Property.None);
            // A Unit amount takes the value as it is: 720 - 25 = 695.
            Assert.Equal(695, e1.Hp);

            // A sure confusion for 2 rounds, worn off by the fighter's own actions.
            baseSkill confuse = new baseSkill();
            confuse.EffectKind = E_SkillKind.Reduction;
            confuse.EffectKindTraget = E_SkillKind_Target.Confusion;
            // A success of 100 makes the confusion certain.
            confuse.EffectSuccess = 100;
            confuse.EffectRound = 2;
            BattleHelper.ProcessSkillEffect(confuse, new List<FighterCommander> { e2 }, E_Property.None);
            Assert.True(e2.IsIdiot);
            int mateHp = mate.Hp;
            e2.DoAction();
            // The confused enemy aims at its own side, so the player's mate is not hurt.
            Assert.Equal(mateHp, mate.Hp);
            e2.DoAction();
            // Two actions use up the two rounds.
            Assert.False(e2.IsIdiot);
        }

        GameBattleMode Battle(int inWaves, out PveBattleState outState)
        {
            // As in a scene: every component is there before any wakes; the object is then put
            // to sleep so that the scene flow (Start) does not run.
            GameObject go = new GameObject("Battle");
            go.SetActive(false);
            GameBattleMode mode = go.AddComponent<GameBattleMode>();
            go.AddComponent<ScoreKeeper>();
            outState = go.AddComponent<PveBattleState>();
            go.SetActive(true);
            go.SetActive(false);
            mode.PlayerFighters = new List<FighterCommander>();
            mode.EnemyFighters = new List<FighterCommander>();
            // CurWave counts from 0, so wave 1 is the last of two.
            mode.BattleInfo = new BattleInfo { CurWave = 0, TotalWave = inWaves };
            // Two players and one enemy, so one fall on each side can be tested apart.
            Fighter(mode.PlayerFighters, mode.EnemyFighters, 1, 1000, 10, 0, 60, true);
            Fighter(mode.PlayerFighters, mode.EnemyFighters, 2, 1000, 10, 0, 60, true);
            Fighter(mode.EnemyFighters, mode.PlayerFighters, 3, 1000, 10, 0, 60, false);
            return mode;
        }

        [Fact]
        public void TheBattleIsLostWhenAllPlayersFallAndWonWhenTheLastWaveIsCleared()
        {
            GameBattleMode mode = Battle(2, out PveBattleState state);
            Assert.False(state.CheckGame());

            mode.PlayerFighters[0].Hp = 0;
            // One player down is not yet a loss.
            Assert.False(state.CheckGame());
            mode.PlayerFighters[1].Hp = 0;
            Assert.True(state.IsLose());
            Assert.True(state.CheckGame());

            // The players are revived so that only the enemy side decides the rest.
            mode.PlayerFighters.ForEach(x => x.Revive());
            mode.EnemyFighters[0].Hp = 0;
            // The first of two waves cleared: the wave ends, the battle goes on.
            Assert.True(state.IsWaveClear());
            Assert.False(state.CheckGame());
            mode.BattleInfo.CurWave = 1;
            // CurWave 1 is the last of the two waves, so clearing it wins the battle.
            Assert.True(state.CheckGame());
            Assert.False(state.IsLose());
        }

        [Fact]
        public void TheEndReportCarriesTheResultStarsAndRounds()
        {
            using var server = new ReplyServer();
            new GameObject("ManagerMain").AddComponent<ManagerMain>().GameServerIp = server.Url;
            ManagerMain.GameMain.Token = "t-1";
            new GameObject("ManagerConnect").AddComponent<ManagerConnect>();
            new GameObject("ManagerTempInfo").AddComponent<ManagerTempInfo>();
            // These cache values must come back in the report as battle_id, event_id and
            // difficulty.
            NewBattleCache cache = ManagerTempInfo.Temp.NewBattleCache;
            cache.EventID = 7;
            cache.BattleID = 1201;
            cache.Difficulty = eBattleDifficulty.Hard;

            GameBattleMode mode = Battle(1, out PveBattleState state);
            unitBattleInfo level = new unitBattleInfo();
            level.Stars.Add(new StarCondition { EndType = E_BattleEndCondition.AllPassed_Star });
            level.Stars.Add(new StarCondition { EndType = E_BattleEndCondition.AllSurvive });
            level.Stars.Add(new StarCondition { EndType = E_BattleEndCondition.RoundCount, ConditionValue = 3 });
            mode.SetLevelData(level);
            CTBSystem ctb = mode.GetComponent<CTBSystem>();
            // Two rounds is within the 3-round star condition.
            ctb.TotalRound = 2;
            // One fallen player loses the AllSurvive star.
            mode.PlayerFighters[1].Hp = 0;
            mode.EnemyFighters[0].Hp = 0;
            // Each used skill id goes into use_skills.
            mode.UseSkillList.Add(40001);

            // Error code "0" is a success reply.
            server.Reply = "{\"error\":{\"code\":\"0\"}}";
            state.GameEnd(true);
            // The report is sent asynchronously, so the engine is stepped until the server has the
            // body.
            Assert.True(Run(() => server.LastBody != null));
            Assert.Equal("/Battle/Battle_End", server.LastPath);
            JSONObject report = new JSONObject(server.LastBody);
            Assert.Equal(1201, report.GetIntValue("battle_id"));
            Assert.Equal(7, report.GetIntValue("event_id"));
            Assert.Equal((int)eBattleDifficulty.Hard, report.GetIntValue("difficulty"));
            Assert.Equal(1, report.GetIntValue("win"));
            Assert.Equal(2, report.GetIntValue("round"));
            // Passed, not everyone survived, within 3 rounds.
            Assert.Equal(new[] { 1, 0, 1 }, report["stars"].list.ConvertAll(x => (int)x.n).ToArray());
            Assert.Equal(40001, (int)report["use_skills"].list[0].n);

            // The stars won are read again after the report.
            Assert.True(Run(() => server.LastPath == "/Info/Info_FlagBattle"));

            // Leaving from the pause screen reports a loss.
            server.LastBody = null;
            cache.BattleID = 1201;
            state.OnExitConfirm();
            Assert.True(Run(() => server.LastBody != null));
            report = new JSONObject(server.LastBody);
            Assert.Equal(0, report.GetIntValue("win"));
            Assert.Equal(new[] { 0, 0, 0 }, report["stars"].list.ConvertAll(x => (int)x.n).ToArray());
        }

        /// <summary>
        /// Steps the engine for up to 10 seconds and returns the final check, so the caller asserts
        /// it.
        /// </summary>
        static bool Run(Func<bool> inDone)
        {
            DateTime limit = DateTime.Now.AddSeconds(10);
            while (!inDone() && DateTime.Now < limit)
            {
                EngineHost.Step();
                // The short sleep leaves time for the server thread to answer.
                System.Threading.Thread.Sleep(1);
            }
            return inDone();
        }
    }
}
