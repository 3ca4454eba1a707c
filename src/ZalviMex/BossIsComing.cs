/*
 * Plays a boss entrance sequence and calls back when it is dismissed. Init loads the boss art and
 * name texture, resets texts, particles and the continue button, and hides the panel. ShowBossHud
 * shows the panel, stores the end callback and starts ProcessPerform, a timed run of shakes, voice
 * and fades that ends by enabling the continue button and scheduling LateShowContinue.
 * OnClickContinue, by tap or in auto mode, starts ProcessEnding, which hides the panel and runs
 * the callback once.
 */
namespace ZalviMex
{
    using DG.Tweening;
    using Obrivel;
    using System;
    using System.Collections;
    using UGui;
    using UnityEngine;
    using UnityEngine.UI;
 
    public class BossIsComing : BaseUiPanel
    {
        public const string Name = "UGuiPrefabs/BossIsComing";
        public CS_TweenPlayer BossTween;                    //  角色入場動畫
        public UnityEngine.UI.Image BossImage;              //  角色圖
        public RectTransform BossTran;                      //  角色圖的transform
        public TweenPosition BossMoveTween;                 //  角色圖的移動動畫
        public ParticleSystemRenderer BossNameRenderer;     //  角色名字圖
        public ParticleSystemRenderer BossTitleRenderer;    //  角色稱號圖
        public ParticleSystem Thunder;                      //  雷電動畫
        public ParticleSystem TitleParticle;               //  稱號等待動畫
        public Text Slogan;                                 //  台詞
        public Text TitleText;                              //  顯示角色稱號＋名稱
        public Button ContinueButton;                       //  動畫播完後的點擊按鈕
        public GameObject Continueobject;                   //  畫面中間的ＬＯＧＯ

        int BossID;
        unitCharacter BossData;
        Transform MyTransform;
        /// <summary>
        /// Set by ShowBossHud and cleared after ProcessEnding runs it, so each show fires it at
        /// most once.
        /// </summary>
        private Action EndEvent;


        private void OnDestroy()
        {
            MyTransform = null;
            EndEvent = null;
        }

        //  初始化
        private void Start()
        {
            MyTransform = transform;
        }

        /// <summary>
        /// 設定角色圖、台詞、稱號、名字，並把畫面設為初始化
        /// </summary>
        /// <param name="inChar"></param>
        /// <param name="inTalkText"></param>
        public void Init(unitCharacter inChar, string inTalkText)
        {
            BossID = inChar.DataID;
            BossData = inChar;
            ManagerBundle.GameBundle.GetSpriteAsync(inChar.Picture, E_BundleKind.Characters, BossImage, true);
            BossNameRenderer.gameObject.SetActive(false);
            BossTitleRenderer.gameObject.SetActive(false);

            //取得名字的圖並更換之
            StartCoroutine(ManagerBundle.GameBundle.GetTexture(inChar.ArtName, E_BundleKind.ArtNickName, (Texture callback) =>
           {
               if (callback != null)
               {
                   // One texture goes to both the name and title renderers, which stay hidden
                   // until it arrives.
                   BossNameRenderer.material.mainTexture = BossTitleRenderer.material.mainTexture = callback;
                   BossNameRenderer.gameObject.SetActive(true);
                   BossTitleRenderer.gameObject.SetActive(true);
               }
           }));

            Slogan.SetText(inTalkText);
            TitleText.SetText(inChar.ArtTitle + "\t" + inChar.Name);

            //  台詞及讓字重設為無色
            if (Slogan != null)
                Slogan.DOFade(0, 0);
            if (TitleText != null)
                TitleText.DOFade(0, 0);

            SetContinueButtonActive(false);

            ResetBossImagePosition();

            if (TitleParticle != null)
                TitleParticle.Stop();

            if (Thunder != null)
                Thunder.Stop();

            // Init leaves the panel hidden; ShowBossHud is what makes it visible.
            CanvasControl.Instance.HidePanel<BossIsComing>();
        }

        /// <summary>
        /// 顯示BOSS演出
        /// </summary>
        /// <param name="inCallback"></param>
        public void ShowBossHud(Action inCallback)
        {
            gameObject.SetActive(true);
            SetContinueButtonActive(false);

            //  執行角色圖的入場動畫
            if (BossTween != null)
            {
                BossTween.ResetAll();
                BossTween.PlayForward();
            }

            //  台詞、角色稱號＋角色名的動畫
            if (TitleParticle != null)
                TitleParticle.Play();

            if (Thunder != null)
                Thunder.Stop();

            // Cancels any LateShowContinue still pending from an earlier show.
            ShowContinueImage(false);

            EndEvent = inCallback;
            AudioSingleton.Instance.PlayPool(InfoSP.SfxBossName);
            StartCoroutine(ProcessPerform());           //  執行演出動畫  
        }

        /// <summary>
        /// 執行BOSS面板演出動畫
        /// </summary>
        /// <returns></returns>
        private IEnumerator ProcessPerform()
        {
            //  等待角色圖的入場動畫結束
            yield return new WaitForSeconds(1.2f);
            if (BossData != null)   //  播mainVoice中的VoiceAppear
                unitCharacterHelper.PlayVoiceAppear(BossData);
            
            //  震動
            MyTransform.DOPunchPosition(new Vector3(5, 5, 0), 0.3f, 30, 1f);

            // The second shake comes 0.8 s after the first.
            yield return new WaitForSeconds(0.8f);
            //  震動
            MyTransform.DOPunchPosition(new Vector3(5, 5, 0), 0.3f, 30, 1f);

            yield return new WaitForSeconds(0.5f);

            //  出現台詞
            if (Slogan != null)
                Slogan.DOFade(1, 0.5f).SetEase(Ease.OutSine);

            //  出現角色稱號＋角色名稱
            if (TitleText != null)
                TitleText.DOFade(1, 0.5f).SetEase(Ease.OutSine);

            // Pause freezes the title particle in its current state instead of clearing it.
            if (TitleParticle != null)
                TitleParticle.Pause();

            yield return new WaitForSeconds(0.5f);

            // Reached 3.0 s after ShowBossHud (1.2 + 0.8 + 0.5 + 0.5); the logo and the
            // auto-continue check follow 3 s later through LateShowContinue.
            SetContinueButtonActive(true);
            ShowContinueImage(true);
        }

        /// <summary>
        /// 點擊畫面中間的角色時觸發離場
        /// </summary>
        public void OnClickContinue()
        {
            AudioSingleton.Instance.PlayPool(InfoSP.SfxBossBoom);
            SetContinueButtonActive(false);
            ShowContinueImage(false);
            // Stops the up-and-down motion that LateShowContinue started.
            BossPingPongTween(false);
            StartCoroutine(ProcessEnding());
        }

        /// <summary>
        /// 執行角色離場動畫
        /// </summary>
        /// <returns></returns>
        private IEnumerator ProcessEnding()
        {
            if (Thunder != null)
                Thunder.Play();
            yield return new WaitForSeconds(1.5f);

            // The panel is hidden after 1.5 s of thunder and before the callback runs.
            CanvasControl.Instance.HidePanel<BossIsComing>();

            if (EndEvent != null)
            {
                EndEvent();
                EndEvent = null;
            }
        }

        private void SetContinueButtonActive(bool bActive)
        {

            ContinueButton.SetInteractable(bActive);
        }

        private bool IsContinueInteractable()
        {
            // A missing button counts as not interactable.
            return ContinueButton != null ? ContinueButton.interactable : false;
        }

        public bool CheckIsSameBoss(int inID)
        {
            return BossID == inID;
        }

        /// <summary>
        /// 運作動畫
        /// </summary>
        /// <param name="bShow"></param>
        public void ShowContinueImage(bool bShow)
        {
            if (Continueobject == null)
                return;

            if (bShow)
                Invoke("LateShowContinue", 3f);
            else
            {
                CancelInvoke("LateShowContinue");
                Continueobject.SetActive(bShow);
            }
        }

        /// <summary>
        /// 讓中間角色呈現點擊會出現面板的樣子
        /// </summary>
        private void LateShowContinue()
        {
            //  控制角色上下移動的動畫
            BossPingPongTween(true);
            if (Continueobject != null)
                Continueobject.SetActive(true);
            // In auto mode the sequence dismisses itself; the interactable check skips this once
            // the button has been used.
            if (BattleHelper.IsPlayerPrefAuto() && IsContinueInteractable())
                OnClickContinue();
        }

        public void BossPingPongTween(bool bPlay)
        {
            if (BossMoveTween == null)
                return;

            // Starting plays the tween, while stopping disables the component instead of playing
            // it back; Init's ResetBossImagePosition puts the image back at the origin.
            if (bPlay)
                BossMoveTween.Play(bPlay);
            else
                BossMoveTween.enabled = bPlay;
        }

        public void ResetBossImagePosition()
        {
            if (BossTran != null)
                BossTran.localPosition = Vector3.zero;
        }

        /// <summary>
        /// Empty override, so the base class's back-button handling does not run for this panel.
        /// </summary>
        public override void OnBackButtonClicked()
        {

        }
    }
}
