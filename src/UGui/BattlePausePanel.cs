/*
 * Pause screen shown during a battle. Refresh reads the current battle ID and difficulty from the
 * temporary battle cache, fills the condition text, reward grid, stars and background from that
 * battle's data, and then stops game time through the active GameBattleMode. AfterClose restores
 * time scale 1 and tells the battle view that the pause setting was clicked. The retreat button
 * runs the callback given to Refresh once, and the back button is ignored.
 */
namespace UGui
{
    using System;
    using System.Collections.Generic;

    using UnityEngine;
    using UnityEngine.UI;

    using ZalviMex;
    using System.Linq;

    public class BattlePausePanel : BaseUiPanel
    {
        #region Field

        /// <summary>
        /// 提示框預置點名稱
        /// </summary>
        public const string Name = "UGuiPrefabs/BattlePausePanel";

        /// <summary>
        /// 關卡獎勵 UI
        /// </summary>
        public BattleGiftGrid GiftUI;

        /// <summary>
        /// 獲得條件 UI
        /// </summary>
        public BattleConditionText ConditionUI;

        /// <summary>
        /// 星星清單
        /// </summary>
        public EnumIcon[] StarList;

        /// <summary>
        /// 背景圖
        /// </summary>
        public Image BackgroundImage;

        public Sprite DefaultBgSprite;

        public Button ButtonRetreat;

        /// <summary>
        /// 當前戰鬥邏輯
        /// </summary>
        private GameBattleMode MyBattleMode;

        /// <summary>
        /// 重新進入事件
        /// </summary>
        private Action Callback;

        #endregion

        #region Game Framework

        /// <summary>
        /// References are dropped on destroy, so the panel no longer holds the battle mode or the
        /// retreat callback.
        /// </summary>
        private void OnDestroy()
        {
            this.MyBattleMode = null;
            this.Callback = null;
        }

        #endregion

        #region CanvasControl

        public void OnPanelClose()
        {
            this.ClosePanel();
        }

        public override void ClosePanel(Action inCallback = null)
        {
            base.ClosePanel(inCallback);
        }

        /// <summary>
        /// Reverses the SetTimeScale(0) done at the end of Refresh; MyBattleMode must have been set
        /// by Refresh before this runs.
        /// </summary>
        public override void AfterClose()
        {
            this.MyBattleMode.SetTimeScale(1);
            this.MyBattleMode.GetViewSysmte.OnSettingPauseClick();
            base.AfterClose();
        }

        #endregion

        #region IBackButton

        /// <summary>
        /// Left empty so the device back button does not leave the pause screen.
        /// </summary>
        public override void OnBackButtonClicked()
        {
            // do nothing
        }

        #endregion

        #region Refresh

        public void Refresh(Action inCallback)
        {
            UIAudioHelper.Play(eAudioType.Enter);

            // Retreat stays non-interactable until the EditTeam2 tutorial is finished.
            UIHelper.SetInteractable(ButtonRetreat, Util.FrameworkManager.GetFramework<TutorialManager>().IsTutorialFinished(E_TutorialFlag.EditTeam2));

            // The battle mode is found before the update calls below, which read its BattleType
            // and its score keeper.
            this.MyBattleMode = FindObjectOfType<GameBattleMode>();
            this.Callback = inCallback;

            int battleID = ManagerTempInfo.Temp.NewBattleCache.BattleID;
            eBattleDifficulty difficulty = ManagerTempInfo.Temp.NewBattleCache.Difficulty;

            unitBattleInfo battleInfo = ManagerData.GameData.GetNewBattleInfo(battleID, difficulty);

            // For a disabled battle record the method returns before SetTimeScale(0), so the game
            // is not paused and the widgets keep their previous contents.
            if (!battleInfo.Enable)
            {
                Debug.LogError("BattlePausePanel refresh failed by given ID: " + battleID + difficulty);
                return;
            }

            this.UpdateBattleCondition(battleInfo.Stars);
            this.UpdateGift(battleInfo.GiftList);
            this.UpdateStar();
            // Reloading is skipped when the image already shows a sprite whose name equals the
            // requested background.
            if (!this.IsSameBackground(battleInfo.Background))
            {
                this.SetBackground(battleInfo.Background);
            }

            this.MyBattleMode.SetTimeScale(0);
        }

        #endregion

        #region Private

        public void OnRefreatClick()
        {
            UIAudioHelper.Play(eAudioType.Enter);
            if (this.Callback != null)
            {
                // The callback is cleared after one call, so repeated retreat clicks run it only
                // once until Refresh sets a new one.
                this.Callback();
                this.Callback = null;
            }
        }

        public void OnFightClick()
        {
            UIAudioHelper.Play(eAudioType.Enter);
            this.ClosePanel();
        }

        private bool IsSameBackground(string inBg)
        {
            // Without an image, the background counts as already set, which keeps SetBackground
            // from writing to a missing image.
            if (this.BackgroundImage == null)
            {
                return true;
            }

            if (this.BackgroundImage.sprite == null)
            {
                return false;
            }

            return this.BackgroundImage.sprite.name.Equals(inBg);
        }

        private void SetBackground(string inBg)
        {
            // A named background is loaded asynchronously from the chapter bundle; an empty or
            // null name falls back to DefaultBgSprite.
            if (!string.IsNullOrEmpty(inBg))
            {
                ManagerBundle.GameBundle.GetSpriteAsync(inBg, E_BundleKind.Chapters, this.BackgroundImage, false);
                return;
            }

            this.BackgroundImage.sprite = this.DefaultBgSprite;
        }

        /// <summary>
        /// 更新獲得條件描述
        /// </summary>
        /// <param name="inStar"></param>
        private void UpdateBattleCondition(List<StarCondition> inStar)
        {
            // Conditions are shown only in BATTLE_PLAYER battles; for any other battle type, or
            // when the widget is missing, it is hidden instead.
            if (this.ConditionUI != null && this.MyBattleMode.BattleType == ActionEnum.E_BattleState.BATTLE_PLAYER)
            {
                ConditionUI.Refresh(inStar);
                return;
            }

            UIHelper.SetActive(this.ConditionUI, false);
        }

        /// <summary>
        /// 更新戰鬥獎勵清單
        /// </summary>
        /// <param name="giftList"></param>
        private void UpdateGift(List<baseGift> giftList)
        {
            // Rewards follow the same rule: they are shown only in BATTLE_PLAYER battles and
            // hidden otherwise.
            if (this.GiftUI != null && this.MyBattleMode.BattleType == ActionEnum.E_BattleState.BATTLE_PLAYER)
            {
                this.GiftUI.Refresh(giftList);
                return;
            }

            UIHelper.SetActive(this.GiftUI, false);
        }

        /// <summary>
        /// 更新獲得的星數
        /// </summary>
        private void UpdateStar()
        {
            if (this.ConditionUI == null)
            {
                return;
            }

            eBattleDifficulty Difficulty = ManagerTempInfo.Temp.NewBattleCache.Difficulty;
            // These are the stars the running battle has earned so far.
            bool[] inStar = this.MyBattleMode.GetScoreKeeper.GetBattleStar();

            // 目前關卡
            ConditionUI.UpdateStar(inStar.ToList(), Difficulty);

            // 歷史紀錄
            List<bool> status = ManagerSave.Flags.GetBattleFlag(ManagerTempInfo.Temp.NewBattleCache.BattleID, Difficulty).BattleStarList;
            // Saved stars from earlier clears are applied after the current result and only turn
            // stars on. A star earned before stays shown even when the current battle has not
            // earned it.
            ConditionUI.UpdateStarForce(status, Difficulty);
        }
        #endregion
    }
}
