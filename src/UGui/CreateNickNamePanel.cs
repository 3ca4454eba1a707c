/*
 * Collects a new team's name, gender and picture choice, and hands them back through the callback
 * set by Refresh when the panel closes. Data starts with an empty name, gender 0 and IconCode -2,
 * which confirmation treats as no picture chosen. An IconCode of -1 selects the Facebook profile
 * picture, and values from 0 up are player picture table ids. The toggle, random and pick handlers
 * edit Data and redraw the matching widgets, while the name is read from the input field only on
 * confirm. The back button is ignored, so OnButtonConfirmClicked is the handler here that closes
 * the panel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Util;

namespace UGui
{
    public class CreateNickNamePanel : BaseUiPanel
    {
        public const string Name = "UGuiPrefabs/CreateNickNamePanel";
        public const int LegalTeamLength = 12;

        public InputField InputFieldTeam;
        public Text TextTeamName;
        public Image ImageFemaleOk;
        public Image ImageMaleOk;
        public DOTweenAnimation FemaleTween;
        public DOTweenAnimation MaleTween;
        public Button ButtonConfirm;
        public Button ButtonRandomName;
        public Button ButtonRandomIcon;
        public Image ImagePickMe;
        public Text TextPick;

        /// <summary>
        /// Invoked at most once, by ClosePanel, and then cleared. OnDestroy also clears it so a
        /// destroyed panel keeps no reference to the caller.
        /// </summary>
        private Action<CreateTeamData> mCallback;
        private CreateTeamData Data;

        protected void OnDestroy()
        {
            mCallback = null;
        }

        private void Awake()
        {
            Data.TeamName = string.Empty;
            Data.Gender = 0;
            // -2 is below the Facebook value of -1, so it reads as nothing picked and keeps
            // ImagePickMe hidden.
            Data.IconCode = -2;
            UIHelper.SetText(InputFieldTeam, Data.TeamName);
            UIHelper.SetActive(ImagePickMe, Data.IconCode >= 0);
        }

        public override void BeforeOpen()
        {
            RefreshSexualToggle();
        }

        /// <summary>
        /// Must be called after opening; without it, ClosePanel reports nothing.
        /// </summary>
        public void Refresh(Action<CreateTeamData> inCallback)
        {
            mCallback = inCallback;
        }

        public override void OnBackButtonClicked()
        {

        }

        protected override void ParticleRendererResort()
        {

        }

        public override void ClosePanel(Action inCallback = null)
        {
            if (null != mCallback)
            {
                // Cleared after the call so a second close does not report twice.
                mCallback(Data);
                mCallback = null;
            }
            base.ClosePanel(inCallback);
        }

        public void OnButtonConfirmClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);
            // The name is read here rather than kept in sync, so a typed or random name only
            // counts once the player confirms.
            Data.TeamName = UIHelper.GetText(InputFieldTeam);
            if (string.IsNullOrEmpty(Data.TeamName))
            {
                MessageBox.ShowMessage(LocalizeManager.Instance.GetMessage("System_CreateTeam"), LocalizeManager.Instance.GetMessage("System_TeamNameEmpty"), () => { });
                return;
            }

            // Only the initial -2 fails this check; -1 (Facebook picture) and table ids pass.
            if (Data.IconCode < -1)
            {
                MessageBox.ShowMessage(LocalizeManager.Instance.GetMessage("System_CreateTeam"), LocalizeManager.Instance.GetMessage("CreateNickName_PickMeNone"), () => { });
                return;
            }

            ClosePanel();
        }

        public void OnButtonRandomNameClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);
            // Writes to the input field only; Data.TeamName changes on confirm.
            var name = LazyPlayerNameTableData.GetRandomName();
            UIHelper.SetText(InputFieldTeam, name);
        }

        public void OnToggleFemaleClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);
            Data.Gender = 0;
            RefreshSexualToggle();
        }

        public void OnToggleMaleClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);
            Data.Gender = 1;
            RefreshSexualToggle();
        }

        public void OnButtonPickMeClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);
            var panel = CanvasControl.Instance.ShowPanel<PickPlayerPicturePanel>("UGuiPrefabs/PickPlayerPicturePanel");
            if (null != panel)
            {
                // The picker receives the current IconCode and reports back the chosen code, which
                // is stored before redrawing.
                panel.Refresh(ret =>
                {
                    Data.IconCode = ret;
                    RefreshPicture();
                }, Data.IconCode);
            }
        }

        public void OnButtonRandomPickClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);
            Data.IconCode = ManagerData.GameData.GetPlayerPictureRandom().ID;
            RefreshPicture();
        }

        private void RefreshPicture()
        {
            // -1 loads the Facebook profile picture into ImagePickMe and hides the prompt text.
            if (Data.IconCode == -1)
            {
                Singleton<ZalviMex.FacebookSingleton>.Instance.RequestPlayerPicture(ImagePickMe);
                UIHelper.SetActive(ImagePickMe, true);
                UIHelper.SetActive(TextPick, false);
            }
            else
            {
                var table = ManagerData.GameData.GetPlayerPictureById(Data.IconCode);
                if (null != table)
                {
                    // The sprite loads asynchronously into the image, while visibility is set
                    // right away below.
                    ManagerBundle.GameBundle.GetSpriteAsync(table.Icon, E_BundleKind.Icon_Characters, ImagePickMe);
                }
                // The image shows only for an id of 0 or more that has a table row with a
                // non-empty icon name. The prompt text shows in every other case, so exactly one
                // of the two is active.
                UIHelper.SetActive(ImagePickMe, Data.IconCode >= 0 && null != table && false == string.IsNullOrEmpty(table.Icon));
                UIHelper.SetActive(TextPick, Data.IconCode < 0 || null == table || string.IsNullOrEmpty(table.Icon));
            }
        }

        private void RefreshSexualToggle()
        {
            // Gender 0 is female and 1 is male; the selected side's tween plays and the other
            // side's tween pauses.
            var isFemale = Data.Gender == 0;
            var isMale = Data.Gender == 1;
            UIHelper.SetActive(ImageFemaleOk, isFemale);
            UIHelper.SetActive(ImageMaleOk, isMale);

            if (null != FemaleTween)
            {
                if (isFemale)
                {
                    FemaleTween.DOPlay();
                }
                else
                {
                    FemaleTween.DOPause();
                }
            }
            if (null != MaleTween)
            {
                if (isMale)
                {
                    MaleTween.DOPlay();
                }
                else
                {
                    MaleTween.DOPause();
                }
            }
        }
    }
}
