using System.Collections.Generic;
using UnityEngine;
using ZalviMex.NetworkData;

namespace ZalviMex
{
    /// <summary>
    /// The flow of one kind of battle, added by GameBattleMode.SetGameMode: it gives the level,
    /// the player's team and items, decides when the battle is won or lost (CheckGame) and, when it
    /// ends, reports the result to the server and shows the result screens (GameEnd).
    /// </summary>
    public abstract class BaseBattleState : MonoBehaviour
    {
        protected GameBattleMode MyGameMode;

        protected virtual void Awake()
        {
            MyGameMode = GetComponent<GameBattleMode>();
        }

        protected virtual void OnDestroy()
        {
            MyGameMode = null;
        }

        protected NewBattleCache Cache { get { return ManagerTempInfo.Temp.NewBattleCache; } }

        /// <summary>The level fought: its waves of enemies, stars, scenery.</summary>
        public abstract unitBattleInfo GetLevelInfo();

        /// <summary>The team the player fights with.</summary>
        public abstract BattleTeamData GetBattleTeam();

        /// <summary>
        /// The battle items: those of the player's item slots (UsingItems) that the player owns,
        /// each with the count owned.
        /// </summary>
        public virtual InitBattleItemData GetInitItem()
        {
            InitBattleItemData result = new InitBattleItemData();
            string[] slots = ManagerSave.Player.UsingItems;
            for (int i = 0; i < slots.Length; i++)
            {
                int id;
                unitItem item = int.TryParse(slots[i], out id) ? ManagerSave.Player.FindItem(id) : null;
                if (item == null || item.OwnerCount <= 0)
                    continue;
                result.Item.Add(item);
                result.Count.Add(item.OwnerCount);
            }
            return result;
        }

        /// <summary>
        /// The battle's starting state, after the cache was loaded: every fighter can be hurt
        /// (mini-game and end-of-battle protection is off).
        /// </summary>
        public virtual void InitSystemBuff()
        {
            BattleHelper.SetFighterSuperMan(MyGameMode.PlayerFighters, false);
            BattleHelper.SetFighterSuperMan(MyGameMode.EnemyFighters, false);
        }

        /// <summary>Lost: no player fighter is left standing.</summary>
        public virtual bool IsLose()
        {
            return BattleHelper.CheckFighterAllDead(MyGameMode.PlayerFighters);
        }

        /// <summary>The wave is over: no enemy is left standing (while a player one is).</summary>
        public virtual bool IsWaveClear()
        {
            return !IsLose() && BattleHelper.CheckFighterAllDead(MyGameMode.EnemyFighters);
        }

        /// <summary>
        /// Whether the battle is decided: lost, or the last wave's enemies are all down (won).
        /// </summary>
        public bool CheckGame()
        {
            return IsLose() || (IsWaveClear() && MyGameMode.IsFinalWave());
        }

        /// <summary>The battle ended won (bWin) or lost.</summary>
        public abstract void GameEnd(bool bWin);

        /// <summary>The player chose to leave the battle from the pause screen: it counts as lost.</summary>
        public abstract void OnExitConfirm();
    }
}
