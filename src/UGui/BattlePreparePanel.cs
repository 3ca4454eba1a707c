/*
 * Battle preparation panel. It shows its mission page on request and plays a cancel sound on
 * close. After opening, it drives the story tutorial: until MainPart2 is finished, it empties the
 * five item slots and starts that tutorial; once MainPart2 is done, it starts MainPart3 if that
 * one is still unfinished.
 */
using System;
using ZalviMex;
using UnityEngine;

namespace UGui
{
    /// <summary>
    ///  準備出擊界面
    /// </summary>
    public class BattlePreparePanel : BaseUiPanel
    {
        #region Field

        /// <summary>
        /// 提示框預置點名稱
        /// </summary>
        public const string Name = "UGuiPrefabs/BattlePreparePanel";

        public PrepareMissionPage MissionPage;

        #endregion

        #region CanvasControl

        public void ShowPage()
        {
            MissionPage.Refresh();
        }

        public void OnPanelClose()
        {
            this.ClosePanel();
        }

        public override void ClosePanel(Action inCallback = null)
        {
            // The sound plays before the base close runs its callback.
            UIAudioHelper.Play(eAudioType.Cancel);

            base.ClosePanel(inCallback);
        }

        /// <summary>
        /// AfterOpen
        /// </summary>
        public override void AfterOpen()
        {
            TutorialManager framework = Util.FrameworkManager.GetFramework<TutorialManager>();

            if (!framework.IsTutorialFinished(E_TutorialFlag.MainPart2))
            {
                // While MainPart2 is unfinished, the player's five item slots are replaced with
                // empty strings, so the tutorial starts with no items set.
                string[] itemSetting = new string[5];

                for (int i = 0; i < itemSetting.Length; ++i)
                {
                    itemSetting[i] = string.Empty;
                }

                ManagerSave.Player.UsingItems = itemSetting;
            }

            // 教學: 回顧劇情, 點擊OK後, 進入準備戰鬥頁面
            if (!framework.IsTutorialFinished(E_TutorialFlag.MainPart2))
            {
                // Because of the else-if, at most one tutorial is started per opening.
                framework.StartTutorial(E_TutorialFlag.MainPart2);
            }
            else if (!framework.IsTutorialFinished(E_TutorialFlag.MainPart3))
            {
                framework.StartTutorial(E_TutorialFlag.MainPart3);
            }
        }
        #endregion
    }
}
