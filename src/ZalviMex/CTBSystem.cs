using System;
using System.Collections.Generic;
using UnityEngine;

namespace ZalviMex
{
    /// <summary>
    /// The turn order of a battle (conditional turn-based): every fighter in the system fills an
    /// action gauge at its speed, and the one that fills ActionGauge first acts (ties: the faster,
    /// then players before enemies, then the one added first); its gauge then starts again from
    /// zero. A round ends once every living fighter has acted; WaveRound counts the rounds of the
    /// wave and TotalRound those of the battle. After each action the battle state decides: all
    /// players down ends the game lost, all enemies down ends the wave. While the status is
    /// STARTROUND and the battle is not paused, Update runs one action and then waits for its
    /// animation.
    /// </summary>
    public class CTBSystem : MonoBehaviour
    {
        public const float ActionGauge = 1000f;

        public int WaveRound;
        public int TotalRound;

        public eBattleStatus Status { get; private set; }
        /// <summary>The fighter acting now; null between actions.</summary>
        public FighterCommander Attacker { get; private set; }
        /// <summary>The enemy the player marked: player fighters aim their attacks at it.</summary>
        public FighterCommander SignTarget { get; private set; }

        readonly List<FighterCommander> mPlayers = new List<FighterCommander>();
        readonly List<FighterCommander> mEnemies = new List<FighterCommander>();
        readonly Dictionary<FighterCommander, float> mGauge = new Dictionary<FighterCommander, float>();
        float mWait;
        bool mExited;

        GameBattleMode mGameMode;
        BaseBattleState mState;

        /// <summary>A fighter's skill was launched (after the CTB counted it).</summary>
        public event Action<FighterCommander, baseSkill> OnSkillLaunched;

        public List<FighterCommander> Players { get { return mPlayers; } }
        public List<FighterCommander> Enemies { get { return mEnemies; } }

        void Awake()
        {
            mGameMode = GetComponent<GameBattleMode>();
        }

        void OnDestroy()
        {
            mGameMode = null;
            mState = null;
        }

        BaseBattleState State
        {
            get
            {
                if (mState == null)
                    mState = GetComponent<BaseBattleState>();
                return mState;
            }
        }

        #region - Fighters -
        public void AddPlayer(FighterCommander inFighter)
        {
            Add(mPlayers, inFighter);
        }

        public void AddEnemy(FighterCommander inFighter)
        {
            Add(mEnemies, inFighter);
        }

        void Add(List<FighterCommander> inList, FighterCommander inFighter)
        {
            if (inFighter == null || inFighter.IsEmpty || inList.Contains(inFighter))
                return;
            inList.Add(inFighter);
            mGauge[inFighter] = 0f;
            mExited = false;
        }

        void Remove(FighterCommander inFighter)
        {
            mPlayers.Remove(inFighter);
            mEnemies.Remove(inFighter);
            mGauge.Remove(inFighter);
            if (SignTarget == inFighter)
                SignTarget = null;
        }

        /// <summary>Takes the given enemies out of the turn order (a skipped wave).</summary>
        public void ClearEnemyList(List<FighterCommander> inList)
        {
            for (int i = 0; i < inList.Count; i++)
                Remove(inList[i]);
        }

        public void ClearAttacker()
        {
            Attacker = null;
            mWait = 0f;
        }

        public void SetSignTarget(FighterCommander inTarget)
        {
            SignTarget = inTarget != null && mEnemies.Contains(inTarget) ? inTarget : null;
        }

        public void ClearSignSymbol()
        {
            SignTarget = null;
        }

        /// <summary>
        /// The battle is over: no more turns until a fight starts again (a revived team goes on
        /// against the enemies still standing).
        /// </summary>
        public void ExitSystem()
        {
            Status = eBattleStatus.WAITING;
            ClearAttacker();
            SignTarget = null;
            mExited = true;
        }
        #endregion

        #region - Events -
        public void RegisterOnAttackEvent(FighterCommander inFighter)
        {
            inFighter.OnAttack -= HandleAttack;
            inFighter.OnAttack += HandleAttack;
        }

        public void UnRegisterOnAttackEvent(FighterCommander inFighter)
        {
            inFighter.OnAttack -= HandleAttack;
        }

        public void RegisterOnDeadEvent(FighterCommander inFighter)
        {
            inFighter.OnDead -= HandleDead;
            inFighter.OnDead += HandleDead;
        }

        public void UnRegisterOnDeadEvent(FighterCommander inFighter)
        {
            inFighter.OnDead -= HandleDead;
        }

        public void RegisterOnLaunchSkillEvent(FighterCommander inFighter)
        {
            inFighter.OnLaunchSkill -= HandleLaunchSkill;
            inFighter.OnLaunchSkill += HandleLaunchSkill;
        }

        public void UnRegisterOnLaunchSkillEvent(FighterCommander inFighter)
        {
            inFighter.OnLaunchSkill -= HandleLaunchSkill;
        }

        void HandleAttack(FighterCommander inFighter)
        {
            CheckRoundEnd();
        }

        /// <summary>A fallen fighter leaves the turn order; a fallen enemy may drop a gift.</summary>
        void HandleDead(FighterCommander inFighter)
        {
            bool isEnemy = mEnemies.Contains(inFighter);
            Remove(inFighter);
            if (isEnemy && mGameMode != null)
                mGameMode.PerformDropItem(inFighter);
        }

        /// <summary>A player's skill counts for the star conditions (and whether it hit a boss).</summary>
        void HandleLaunchSkill(FighterCommander inFighter, baseSkill inSkill)
        {
            if (mGameMode != null && inFighter.IsPlayer)
            {
                bool toBoss = inSkill.SkillTarget == E_Skill_Target.OtherSide && mEnemies.Exists(x => x.IsBoss && !x.IsDead);
                mGameMode.AddUseSkillList(inSkill.ID, toBoss);
            }
            if (OnSkillLaunched != null)
                OnSkillLaunched(inFighter, inSkill);
        }
        #endregion

        #region - Turns -
        public void ResetRoundCount()
        {
            WaveRound = 0;
        }

        /// <summary>STARTROUND starts the wave's fight at its first round; WAITING holds the turns.</summary>
        public void SetSystemStatus(eBattleStatus inStatus)
        {
            Status = inStatus;
            if (inStatus == eBattleStatus.STARTROUND)
            {
                mExited = false;
                if (WaveRound == 0)
                    StartRound();
            }
        }

        void StartRound()
        {
            ++WaveRound;
            ++TotalRound;
            BattleHelper.ResetAttackCountRound(mPlayers);
            BattleHelper.ResetAttackCountRound(mEnemies);
        }

        /// <summary>A round ends once every fighter still standing has acted in it.</summary>
        void CheckRoundEnd()
        {
            List<FighterCommander> alive = new List<FighterCommander>();
            alive.AddRange(BattleHelper.PickAvailableFighter(mPlayers));
            alive.AddRange(BattleHelper.PickAvailableFighter(mEnemies));
            if (alive.Count > 0 && alive.TrueForAll(x => x.AttackCount > 0))
                StartRound();
        }

        /// <summary>
        /// The fighter that acts next, moving every gauge on to that moment; null when nobody can
        /// act.
        /// </summary>
        public FighterCommander PickNextAttacker()
        {
            FighterCommander best = null;
            float bestTime = float.MaxValue;
            List<FighterCommander> order = new List<FighterCommander>();
            order.AddRange(mPlayers);
            order.AddRange(mEnemies);
            for (int i = 0; i < order.Count; i++)
            {
                FighterCommander f = order[i];
                if (f.IsDead)
                    continue;
                float time = (ActionGauge - mGauge[f]) / Mathf.Max(1, f.Speed);
                if (time < bestTime - 1e-4f || (Mathf.Abs(time - bestTime) <= 1e-4f && f.Speed > best.Speed))
                {
                    best = f;
                    bestTime = time;
                }
            }
            if (best == null)
                return null;
            for (int i = 0; i < order.Count; i++)
            {
                if (!order[i].IsDead)
                    mGauge[order[i]] += bestTime * Mathf.Max(1, order[i].Speed);
            }
            mGauge[best] = 0f;
            return best;
        }

        /// <summary>
        /// One turn: the next fighter acts, then the battle state checks the battle. Returns the
        /// fighter that acted, or null when no turn could run.
        /// </summary>
        public FighterCommander RunTurn()
        {
            if (mExited || Status != eBattleStatus.STARTROUND)
                return null;
            FighterCommander attacker = PickNextAttacker();
            if (attacker == null)
                return null;
            Attacker = attacker;
            attacker.DoAction(attacker.IsPlayer ? SignTarget : null);
            mWait = attacker.GetAnimationDuration(E_Anim.Atk) / BattleHelper.GetNowSpeed;
            CheckBattle();
            return attacker;
        }

        /// <summary>All players down: the game is lost; all enemies down: the wave is over.</summary>
        void CheckBattle()
        {
            BaseBattleState state = State;
            if (state == null || mGameMode == null)
                return;
            if (state.IsLose())
            {
                Status = eBattleStatus.WAITING;
                mGameMode.GameEnd(false);
            }
            else if (state.IsWaveClear())
            {
                Status = eBattleStatus.WAITING;
                mGameMode.EndFighting();
            }
        }

        void Update()
        {
            if (mExited || Status != eBattleStatus.STARTROUND)
                return;
            if (mGameMode != null && (mGameMode.IsPause || mGameMode.IsGameOver))
                return;
            if (Attacker != null)
            {
                mWait -= Sys_TimeUtility.DeltaTime;
                if (mWait > 0f)
                    return;
                Attacker = null;
            }
            RunTurn();
        }
        #endregion
    }
}
