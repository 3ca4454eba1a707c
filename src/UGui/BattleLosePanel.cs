/*
 * Plays the lose panel's opening animations each time it opens, and ignores the back button.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    public class BattleLosePanel : BaseUiPanel
    {
        public const string Name = "UGuiPrefabs/BattleLosePanel";

        public RectTransform ClawTran;
        public Image LoseImage;
        public DOTweenAnimation LoseFadeTween;

        public List<DOTweenAnimation> Splash;

        public float ClawScaleDuration = .2F;

        public override void OnBackButtonClicked()
        {
        }

        public override void BeforeOpen()
        {
            if (ClawTran != null)
            {
                // Grows the claw from zero width to full width over ClawScaleDuration seconds with
                // an OutSine ease.
                ClawTran.DOScaleX(1f, ClawScaleDuration).SetEase(Ease.OutSine)
                    .ChangeStartValue(new Vector3(0F, 1F, 1F));
            }

            if (LoseFadeTween != null)
            {
                LoseFadeTween.DORestart();
            }

            // Restarting replays each splash from its start on every open; null entries in the
            // list are skipped.
            if(Splash != null)
            {
                foreach (var s in Splash)
                {
                    if (s != null)
                    {
                        s.DORestart();
                    }
                }
            }
        }
    }
}
