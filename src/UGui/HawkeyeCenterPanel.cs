/*
 * Drives the panel where the player picks an officer character and starts, cancels or finishes a
 * timed recruit. Refresh reads the saved recruit and switches the button set: idle shows free and
 * paid recruit plus the base duration, while recruiting shows cancel, the finish-now cost and a
 * countdown. RefreshExplorer resolves which character is the officer, caches it in MyOfficer and
 * PlayerPrefs, and enables the recruit buttons only for a valid character. Requests go through
 * ManagerConnect.Gacha. Their callbacks either redraw this panel or close it and let
 * RecruitHelper.ShowPanel open the panel for the saved status.
 */
namespace UGui
{
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    using Util;
    using ZalviMex;
    using ZalviMex.NetworkData;

    public class HawkeyeCenterPanel : BaseUiPanel
    {
        public const string Name = "UGuiPrefabs/HawkeyeCenterPanel";

        /// <summary>
        /// Parameter keys for game data. Each call site passes a second number with the key: 1000
        /// for the paid recruit cost and 3600 for the recruit time in seconds.
        /// </summary>
        public const string PayRecruitKey = "Recruit_10";
        public const string RecruitTimeKey = "RecruitTime";
        /// <summary>
        /// PlayerPrefs key for the last officer id, so the pick persists between openings.
        /// RefreshExplorer both reads and overwrites it.
        /// </summary>
        public const string PrefLastPickKey = "LastPickCharacter";

        public const string MsgCancelKey = "HawkeyeCenterPanel_CancelCheck";
        
        public CountNumberUI TextPayRecruit;
        public CountNumberUI TextFinishNow;
        public TimerUI WorkTimer;
        public Text NeedTime;

        public Button ButtonPickPet;
        public Button ButtonPalList;
        public Button ButtonFreeRecruit;
        public Button ButtonCancelRecruit;
        public Button ButtonFinishNow;
        public Button ButtonPayRecruit;
        public Button ButtonPickMe;
        public Image ImageCharacter;

        public GameObject EditorObj;
        public GameObject CharacterObj;

        /// <summary>
        /// Id of the officer currently shown, with 0 for none. Every recruit request and the select
        /// panel receive this value.
        /// </summary>
        int MyOfficer;
        
        public override void BeforeOpen()
        {
            FrameworkManager.GetFramework<TutorialManager>().StartTutorial(E_TutorialFlag.HawkeyeCenter);

            // The paid cost label is set once on open; Refresh never touches it.
            var payRecruit = ManagerData.GameData.GetParameterInt(PayRecruitKey, 1000);
            if (TextPayRecruit != null)
                TextPayRecruit.RefreshText(payRecruit);

            Refresh();
        }

        private void Refresh()
        {
            // The buttons come in pairs: while recruiting, cancel and finish-now replace free and
            // paid recruit, and picking an officer is locked.
            RecruitInfo recruit = ManagerSave.Player.MyRecruit;
            var bRecruiting = recruit.IsRecruiting;

            UIHelper.SetInteractable(ButtonPickMe, !bRecruiting);
            UIHelper.SetActive(EditorObj, !bRecruiting);
            UIHelper.SetActive(ButtonFreeRecruit, !bRecruiting);
            UIHelper.SetActive(ButtonCancelRecruit, bRecruiting);
            UIHelper.SetActive(ButtonPayRecruit, !bRecruiting);
            UIHelper.SetActive(ButtonFinishNow, bRecruiting);

            if (bRecruiting)
            {
                // work timer
                UIHelper.SetEnable(WorkTimer, true);
                if (WorkTimer != null)
                    WorkTimer.SetCountdownDateTime(recruit.work_time, RecruitHelper.RecruitTimesUp);

                var needCrystal = recruit.FinishNowCrystal;
                if (TextFinishNow != null)
                    TextFinishNow.RefreshText(needCrystal);
            }
            else
            {
                // work timer
                UIHelper.SetEnable(WorkTimer, false);
                // When idle the timer is zeroed, and NeedTime shows the configured recruit
                // duration formatted by SecondsToTimeStringShort instead.
                if (WorkTimer != null)
                    WorkTimer.SetCountdownSeconds(0f);

                ResetNeedTime();
            }

            // Runs after the toggles above because it sets EditorObj again from whether a valid
            // character exists, overriding the earlier !bRecruiting value.
            RefreshExplorer(recruit.officer);
        }

        public void OnButtonCloseClicked()
        {
            UIAudioHelper.Play(eAudioType.Cancel);
            ClosePanel();
        }

        void ResetNeedTime()
        {
            var parameterRecruit = ManagerData.GameData.GetParameterInt(RecruitTimeKey, 3600);
            var time = DateTimeHelper.SecondsToTimeStringShort(parameterRecruit);
            UIHelper.SetActive(NeedTime, true);
            UIHelper.SetText(NeedTime, time);
        }

        void RefreshExplorer(int inCharacterId)
        {
            // An officer id of 0 falls back to the last pick. PlayerPrefs.GetInt returns 0 for a
            // missing key, so the first visit stays at 0.
            if (inCharacterId == 0)
                inCharacterId = PlayerPrefs.GetInt(PrefLastPickKey);
            // A character out on dispatch, or one the player does not hold, is replaced by 0. For
            // example, a saved id that is dispatching ends as 0 and the editor object shows
            // instead.
            var bDespatch = ManagerSave.Player.IsDespatching(inCharacterId);
            if (bDespatch)
                inCharacterId = 0;
            if (inCharacterId > 0 && !ManagerSave.Player.CheckCharacter(inCharacterId))
                inCharacterId = 0;

            // character.Enable decides between showing the portrait and showing the editor object,
            // and it also gates the three buttons below.
            var character = ManagerData.GameData.GetCharacter(inCharacterId);

            UIHelper.SetActive(CharacterObj, character.Enable);
            UIHelper.SetActive(EditorObj, !character.Enable);

            if (character.Enable)
                ManagerBundle.GameBundle.GetSpriteAsync(character.IconID, E_BundleKind.Icon_Characters, ImageCharacter);
            
            MyOfficer = inCharacterId;
            // The cleaned id is written back, so a rejected saved pick is cleared to 0 here.
            PlayerPrefs.SetInt(PrefLastPickKey, MyOfficer);

            UIHelper.SetInteractable(ButtonFreeRecruit, character.Enable);
            UIHelper.SetInteractable(ButtonPayRecruit, character.Enable);
            UIHelper.SetInteractable(ButtonPalList, character.Enable);
        }

        public void OnButtonSingleRecruitClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);

            // The free recruit sends MyOfficer without a local cost check. On success the start
            // animation plays, and this panel redraws when that animation closes.
            ManagerConnect.Gacha.RequestSingleRecruit(MyOfficer, (bool ret, ResponseRecruitResult response) =>
            {
                if (!ret)
                    return;

                var panel = CanvasControl.Instance.ShowPanel<RecruitBeginingPanel>(RecruitBeginingPanel.Name);
                if (panel != null)
                    panel.Refresh(MyOfficer, () =>
                    {
                        Refresh();
                    });
            });
        }

        public void OnButtonPayRecruitClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);

            var playerCrystal = ManagerSave.Player.PlayerCrystal;
            var cost = ManagerData.GameData.GetParameterInt(PayRecruitKey, 1000);

            // The crystal balance is compared locally before the request is sent, so a shortage
            // shows its dialog without calling the server.
            if (playerCrystal < cost)
            {
                MessageBoxHelper.CrystalNotEnougth(true);
                return;
            }

            ManagerConnect.Gacha.RequestPayRecruit(MyOfficer, (bool ret, ResponseRecruitResult response) =>
            {
                if (!ret)
                    return;

                var panel = CanvasControl.Instance.ShowPanel<RecruitBeginingPanel>(RecruitBeginingPanel.Name);
                if (panel != null)
                    panel.Refresh(MyOfficer, () =>
                    {
                        // Unlike the free recruit, a paid recruit closes this panel after the
                        // animation and lets RecruitHelper open the panel matching the saved
                        // status.
                        ClosePanel();
                        var eStatus = ManagerSave.Player.MyRecruit.Status;
                        RecruitHelper.ShowPanel(eStatus);
                    });
            });
        }

        public void OnButtonCancelRecruitClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);

            MessageBox.ShowConfirmMessage(MessageBox.E_MessageBoxTitle.Warning,
                LocalizeManager.Instance.GetMessage(MsgCancelKey), (bool ret) =>
                {
                    if (!ret)
                        return;

                    // This needs two steps: the warning must be confirmed first, and a false
                    // response leaves the panel as it was.
                    ManagerConnect.Gacha.RequestRecruitCancel(response =>
                    {
                        if (!response)
                            return;

                        Refresh();
                    });
                });
        }

        public void OnButtonFinishNowClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);

            var cost = ManagerSave.Player.MyRecruit.FinishNowCrystal;
            // A cost of 0 or less skips the dialog and sends at once. Otherwise the balance is
            // checked only after the player confirms: a cost of 50 with 30 crystals shows the
            // shortage dialog and sends nothing.
            if (cost > 0)
                MessageBox.ShowConfirmMessage(MessageBox.E_MessageBoxTitle.Question,
                    string.Format(LocalizeManager.Instance.GetMessage("HawkeyeCenterPanel_CostFinishNowDesc"), cost),
                    (bool ret) =>
                    {
                        if (!ret)
                            return;
                        
                        var playerCrystal = ManagerSave.Player.PlayerCrystal;
                        if (playerCrystal < cost)
                        {
                            MessageBoxHelper.CrystalNotEnougth(true);
                            return;
                        }

                        SendRecruitFinishNowToServer();
                    }, new PlayerHaveUI.OwnerKindParam() { Kind = E_OwnerKind.Crystal });
            else
                SendRecruitFinishNowToServer();
        }

        void SendRecruitFinishNowToServer()
        {
            ManagerConnect.Gacha.RequestRecruitFinishNow((bool ret, ResponseRecruitFinishNow response) =>
            {
                if (!ret)
                    return;

                // On success this panel closes and the panel for the status now in the save is
                // opened.
                ClosePanel();
                var eStatus = ManagerSave.Player.MyRecruit.Status;
                RecruitHelper.ShowPanel(eStatus);
            });
        }

        public void OnButtonPalListClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);

            var panel = CanvasControl.Instance.ShowPanel<SelectCharacterPanel>(SelectCharacterPanel.Name);
            if (panel == null)
                return;

            // Lottery mode gets no callback, so this panel is not told of any pick made there.
            panel.Refresh(eSelectCharacterType.Lottery, MyOfficer, null);
        }
        
        public void OnButtonExplorerClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);

            var panel = CanvasControl.Instance.ShowPanel<SelectCharacterPanel>(SelectCharacterPanel.Name);
            if (panel == null)
                return;

            // Gacha mode passes RefreshExplorer as the callback, so a pick is validated, stored
            // and shown here.
            panel.Refresh(eSelectCharacterType.Gacha, MyOfficer, RefreshExplorer);
        }
    }
}
