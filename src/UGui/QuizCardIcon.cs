/*
 * Shows a quiz card whose Data holds a character icon key. OnRefresh hides the images when there
 * is no data and otherwise loads the icon sprite asynchronously. Other methods fade a cover frame,
 * toggle input and set the hint state.
 */
using UnityEngine;

using UnityEngine.UI;
using DG.Tweening;


namespace UGui
{
    public class QuizCardIcon : BaseChildComponent
    {
        public Image        ImageIcon;
        public Image        ImageHide;
        public Image        ImageHint;

        public EnumIcon     EnumHint;
        public Button       ButtonCard;

        public ClickFeedback ClickEffect;

        /// <summary>
        /// The cast throws InvalidCastException if Data holds a non-string.
        /// </summary>
        public string CharacterIcon
        {
            get
            {
                return (string)Data;
            }
        }


        public override void OnRefresh()
        {
            bool bData = !(Data == null);

            UIHelper.SetActive(ImageIcon, bData);
            UIHelper.SetActive(ImageHide, bData);
            UIHelper.SetActive(ImageHint, bData);

            // The hint is reset to state 2 on every refresh, even when there is no data;
            // SetHintAnswer later picks 1 or 0.
            UIHelper.SetEnum(EnumHint, 2);

            if(!bData)
            {
                return;
            }

            ManagerBundle.GameBundle.GetSpriteAsync(this.CharacterIcon, E_BundleKind.Icon_Characters, ImageIcon);
        }



        public void ShowHideFrame(bool bShow)
        {
            if (ImageHide != null)
            {
                // Showing snaps the alpha to 0.75 at once. Hiding waits 0.2s and then fades to 0
                // over 0.3s.
                ImageHide.DOFade(bShow ? 0.75f : 0f, bShow ? 0f : 0.3f).SetEase(Ease.OutSine).SetDelay(bShow ? 0f : 0.2f);
            }
        }


        /// <summary>
        /// The click feedback and the button are switched together, so a disabled card gives no
        /// visual response either.
        /// </summary>
        public void SetButtonInteractive(bool bActive)
        {
            UIHelper.SetEnable(ClickEffect, bActive);
            UIHelper.SetInteractable(ButtonCard, bActive);
        }


        public void SetHintAnswer(bool bAnswer)
        {
            UIHelper.SetEnum(EnumHint, bAnswer ? 1 : 0);
        }

    }

}
