/*
 * Shows an NPC speech panel with a portrait, a name and a line of text. BeforeOpen hides the panel
 * and its text at once, and AfterOpen fades the panel in and the text in after ContextDelay.
 * Refresh fills in content from the character data.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UGui;
using Util;

namespace ZalviMex
{
    /// <summary>
    /// 談話角色
    /// </summary>
    public class LittleGameNpcTalk : BaseUiPanel
    {
        #region Const Value
        /// <summary>
        /// Prefab path passed to CanvasControl.ShowPanel to open this panel.
        /// </summary>
        public const string Name = "UGuiPrefabs/LittleGameUI/LittleGameNpcTalk";
        #endregion

        #region Static Value
        #endregion

        #region Inspector
        public Image NpcImage;
        public Text NpcName;
        public Text ContextText;

        public CanvasGroup MyCg;
        public float FadeTime = 0.3f;
        /// <summary>
        /// Seconds the text waits after the panel starts fading in before its own fade begins.
        /// </summary>
        public float ContextDelay;
        #endregion

        #region Runtime Value
        #endregion

        #region Message
        public override void BeforeOpen()
        {
            if (MyCg != null)
            {
                MyCg.alpha = 0.0f;
            }
            if (ContextText != null)
            {
                // A zero-length fade makes the text transparent at once, so AfterOpen always fades
                // it in from 0.
                ContextText.DOFade(0f, 0f);
            }
        }

        public override void AfterOpen()
        {
            if (MyCg != null)
            {
                MyCg.FadeIn(FadeTime);
            }
            if(ContextText != null)
            {
                ContextText.DOFade(1f, FadeTime).SetDelay(ContextDelay).SetEase(Ease.OutSine);
            }
        }
        #endregion //Message


        #region External
        /// <summary>
        /// Looks up the character by id for its portrait sprite (loaded asynchronously) and its
        /// display name; inText is shown as given, already localized.
        /// </summary>
        public void Refresh(int inCharacterId, string inText)
        {
            var setting = ManagerData.GameData.GetCharacter(inCharacterId);
            ManagerBundle.GameBundle.GetSpriteAsync(setting.PictureID, E_BundleKind.Characters, NpcImage, true);
            UIHelper.SetText(NpcName, setting.Name);
            UIHelper.SetText(ContextText, inText);
        }
        #endregion //External

    }
}
