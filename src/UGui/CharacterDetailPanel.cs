/*
 * Shows one character's art, info, skills, equipment and leader skill, and can cycle through a
 * list of characters. The list overload shows the cycle buttons only when the list holds more than
 * one character. The single-character overload hides them and stores a callback that AfterClose
 * runs once when the panel closes. Both end in RefreshData, which fills every sub-view that is
 * assigned.
 */
namespace UGui
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using UGui;
    using UnityEngine.UI;
    using UnityEngine.UI.Extensions;

    public class CharacterDetailPanel : BaseUiPanel
    {
        public const string Name = "UGuiPrefabs/CharacterDetailPanel";
        #region Variable
        public Image ImageCharacter;
        public Image ImageName;
        public CharacterInfoUI CharacterInfo;
        public SkillInfoUI SkillInfoUi;
        public EquipmentIcon EquipIcon;
        public LeaderSkillInfoUI LeaderUi;
        public GameObject CycleButtons;

        // Protected & Private member
        private System.Action _closeCallback;
        #endregion Variable

        #region Property

        public unitCharacter Data { get; protected set; }
        /// <summary>
        /// Characters and CurrentIndex drive the next and previous buttons.
        /// </summary>
        protected List<unitCharacter> Characters;
        protected int CurrentIndex;
        #endregion Property

        #region Function
        public void Refresh(unitCharacter inData, List<unitCharacter> inCharacters)
        {
            Characters = inCharacters;

            CurrentIndex = 0;
            UIHelper.SetActive(CycleButtons, Characters != null && Characters.Count > 1);
            if (Characters != null && Characters.Count > 1)
                CurrentIndex = Characters.FindIndex(x => x == inData);
            RefreshData(inData);
        }

        public void Refresh(unitCharacter inData, Action inCloseCallback = null)
        {
            Characters = new List<unitCharacter>();

            CurrentIndex = 0;
            // A single character never cycles, so the list is left empty and the buttons are
            // hidden.
            UIHelper.SetActive(CycleButtons, false);
            this._closeCallback = inCloseCallback;
            RefreshData(inData);
        }



        protected void RefreshData(unitCharacter inData)
        {
            Data = inData;

            ManagerBundle.GameBundle.GetSpriteAsync(Data.Picture, E_BundleKind.Characters, ImageCharacter, true);
            ManagerBundle.GameBundle.GetSpriteAsync(Data.ArtName, E_BundleKind.ArtNickName, ImageName, true);

            // Each sub-view is optional, so a prefab without one still refreshes the rest.
            if (CharacterInfo != null)
            {
                CharacterInfo.Refresh(Data, false);
            }
            if (SkillInfoUi != null)
            {
                SkillInfoUi.Refresh(Data);
            }
            if (EquipIcon != null)
            {
                EquipIcon.Refresh(inData.Equip);
            }
            if (LeaderUi != null)
            {
                LeaderUi.Refresh(Data);
            }
        }

        public void OnButtonCloseClicked()
        {
            UIAudioHelper.Play(eAudioType.Cancel);
            ClosePanel();
        }



        public override void AfterClose()
        {
            // The callback is cleared after it runs, so it fires at most once for each stored
            // callback.
            if (this._closeCallback != null)
            {
                this._closeCallback();
            }
            this._closeCallback = null;
        }

        public void OnButtonNextClicked()
        {
            UIAudioHelper.Play(eAudioType.Select);
            if (Characters == null || Characters.Count <= 1)
                return;
            // Wraps forward: with 3 characters, index 2 goes to 0.
            CurrentIndex = ++CurrentIndex % Characters.Count;
            RefreshData(Characters[CurrentIndex]);
        }

        public void OnButtonPrevClicked()
        {
            UIAudioHelper.Play(eAudioType.Select);
            if (Characters == null || Characters.Count <= 1)
                return;
            // Adding Count before the modulo keeps the result non-negative: with 3 characters,
            // index 0 goes to (-1+3)%3 = 2.
            CurrentIndex = (--CurrentIndex + Characters.Count) % Characters.Count;
            RefreshData(Characters[CurrentIndex]);
        }
        #endregion Function
    }
}
