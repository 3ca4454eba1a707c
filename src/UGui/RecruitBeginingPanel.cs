/*
 * Plays the short run animation shown when a recruit starts, then closes and calls back the
 * opener. Refresh resets any running sequence and loads the recruited character's Spine model. It
 * then picks a random street background, starts the Animator's Start state, plays a voice line and
 * launches ProcessShow. ProcessShow runs both characters, reveals the close button after
 * MayCloseTime seconds and closes the panel once the Animator finishes. The button can close it
 * sooner.
 */
namespace UGui
{
    using System;
    using System.Collections;
    using System.Collections.Generic;

    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    using Util;
    using ZalviMex;
    using ZalviMex.NetworkData;

    public class RecruitBeginingPanel : BaseUiPanel
    {
        public const string Name = "UGuiPrefabs/RecruitBeginingPanel";

        public ImageBackground Background;
        public Button ButtonClose;
        public Animator CharacterAnimator;
        public RecruitSpineCharacter HawkeyeChar;
        public RecruitSpineCharacter RecruitChar;

        protected ImageBackground[] Streets;
        protected Action _closeCallback;

        Coroutine _coroutine;

        public float MayCloseTime = 0.5f;
        public float RunningTimeScale = 1.5f;

        private void Awake()
        {
            // Passing true includes inactive children, so hidden street variants are found too.
            Streets = GetComponentsInChildren<ImageBackground>(true);
        }

        /// <summary>
        /// The empty override replaces the base particle resort with nothing for this panel.
        /// </summary>
        protected override void ParticleRendererResort()
        {
        }

        public override int AddSortOrder(int inLastOrder)
        {
            // The canvas takes the next order and each Spine renderer takes one more above it.
            // Input 5 gives canvas 6, Hawkeye 7 and recruit 8, and returns 8; a missing character
            // uses no slot.
            PanelCanvas.sortingOrder = ++inLastOrder;

            if (HawkeyeChar != null)
                HawkeyeChar.SetLayerOrder(PanelCanvas.sortingLayerID, ++inLastOrder);

            if (RecruitChar != null)
                RecruitChar.SetLayerOrder(PanelCanvas.sortingLayerID, ++inLastOrder);

            return inLastOrder;
        }

        public override void BeforeOpen()
        {
            UIHelper.SetActive(ButtonClose, false);
            UIHelper.SetActive(HawkeyeChar, true);
            UIHelper.SetActive(RecruitChar, true);
        }

        public void Refresh(int inCharacterId, Action inCloseCallback)
        {
            // Stopping the old coroutine first keeps a repeated Refresh from running two sequences
            // that would each close the panel.
            if (_coroutine != null)
                StopCoroutine(_coroutine);
            _coroutine = null;

            _closeCallback = inCloseCallback;
            
            if (RecruitChar != null)
                RecruitChar.SetCharacter(inCharacterId);

            RandomStreet();
            UIHelper.SetActive(Background, true);

            CharacterAnimator.Play("Start");

            var character = new unitCharacter();
            character.SetData(inCharacterId);
            unitCharacterHelper.PlayVoiceLetsGo(character);

            _coroutine = StartCoroutine(ProcessShow());
        }
        
        private void RandomStreet()
        {
            if (Streets == null || Streets.Length == 0)
                return;

            // Every street is hidden and a random one becomes Background, which Refresh then
            // activates. Integer Range excludes Streets.Length, so the index stays in bounds.
            var rnd = UnityEngine.Random.Range(0, Streets.Length);
            for (var i = 0; i < Streets.Length; ++i)
                Streets[i].gameObject.SetActive(false);

            Background = Streets[rnd];
        }

        IEnumerator ProcessShow()
        {
            if (HawkeyeChar != null)
                HawkeyeChar.PlayAnimation(E_Anim.Run, RunningTimeScale);

            if (RecruitChar != null)
                RecruitChar.PlayAnimation(E_Anim.Run, RunningTimeScale);

            // The close button stays hidden until MayCloseTime has passed, 0.5 seconds by default.
            yield return new WaitForSeconds(MayCloseTime);
            UIHelper.SetActive(ButtonClose, true);

            // wait for finish animation
            yield return StartCoroutine(AnimatorHelper.WaitAnimationEnd(CharacterAnimator));

            DoClosePanel();
        }

        #region [Button Event] ===========================================
        public void OnButtonCloseClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);
            DoClosePanel();
        }

        void DoClosePanel()
        {
            UIHelper.SetActive(ButtonClose, false);
            UIHelper.SetActive(HawkeyeChar, false);
            UIHelper.SetActive(RecruitChar, false);
            
            // Stops the show sequence so it cannot close the panel a second time after the button
            // has closed it early.
            StopCoroutine(_coroutine);
            ClosePanel(_closeCallback);
        }
        #endregion

    }
}
