/*
 * A memory-match card cell. OnRefresh shows or hides the front icon based on Data, which is a
 * sprite name loaded asynchronously, and clears any disappear pose. TurnOverCard flips the card by
 * squashing its X scale to zero, swapping the back image at the edge-on midpoint, then scaling
 * back, and runs an optional callback at the end. PlayDissappear spins and shrinks the card. All
 * tweens act on the transform cached in Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using DG.Tweening;

namespace UGui
{
    public class MemoryCardIcon : BaseChildComponent
    {
        public Image ImageIcon;
        public Image ImageBack;
        public Button ButtonCard;
        public ClickFeedback ClickEffect;
        public float TurnTime = 0.2f;
        public float RotateTime = 0.5f;
        public float DissappearTime = 0.2f;
        public float TurnBackDelay = 0.2f;
        private Transform MyTransform;
        private Action Callback;

        /// <summary>
        /// Data is cast directly, so it must hold a string or null.
        /// </summary>
        public string CharacterIcon { get { return (string)Data; } }

        void OnDestroy()
        {
            MyTransform = null;
            Callback = null;
        }

        void Awake()
        {
            MyTransform = transform;
        }

        public override void OnRefresh()
        {
            // An empty card still gets its transform reset by PlayDissappear(false) before the
            // early return.
            bool isShow = Data != null;
            UIHelper.SetActive(ImageIcon, isShow);

            PlayDissappear(false);
            if (!isShow) return;
            ManagerBundle.GameBundle.GetSpriteAsync(CharacterIcon, E_BundleKind.Icon_Characters, ImageIcon, true);
        }

        public void SetButtonInteractive(bool bActive)
        {
            UIHelper.SetEnable(ClickEffect, bActive);
            UIHelper.SetInteractable(ButtonCard, bActive);
        }

        public void SetBackCardActive(bool bShow)
        {
            UIHelper.SetActive(ImageBack, bShow);
        }

        public void TurnOverCard(bool bTurn, Action inCallback = null)
        {
            // Only one pending callback is kept, so a second flip started mid-tween replaces the
            // first one's callback.
            Callback = inCallback;
            // Input stays off after a face-up flip; only the face-down path turns it back on.
            SetButtonInteractive(false);

            if (bTurn)
            {
                // Scale X goes 1 to 0 in TurnTime, the back is hidden while edge-on, then 0 back
                // to 1, so the whole flip takes 2 × TurnTime.
                MyTransform.DOScaleX(0, TurnTime).SetEase(Ease.OutSine).OnComplete(delegate 
                {
                    SetBackCardActive(false);
                    MyTransform.DOScaleX(1, TurnTime).SetEase(Ease.OutSine).OnComplete(delegate 
                    {
                        if (Callback != null)
                        {
                            Callback();
                            Callback = null;
                        }
                    });
                });
            }
            else
            {
                // The face-down flip first waits TurnBackDelay so the revealed face stays visible;
                // with defaults it totals 0.2 + 0.2 + 0.2 = 0.6 s.
                MyTransform.DOScaleX(0, TurnTime).SetEase(Ease.OutSine).SetDelay(TurnBackDelay).OnComplete(delegate
                {
                    SetBackCardActive(true);
                    MyTransform.DOScaleX(1, TurnTime).SetEase(Ease.OutSine).OnComplete(delegate
                    {
                        SetButtonInteractive(true);
                        if (Callback != null)
                        {
                            Callback();
                            Callback = null;
                        }
                    });
                });
            }
        }

        public void PlayDissappear(bool bPlay, float inAngle = 0)
        {
            if (bPlay)
            {
                // The spin takes RotateTime while shrinking takes DissappearTime + RotateTime, so
                // with defaults the spin stops at 0.5 s and the card vanishes at 0.7 s.
                MyTransform.DOLocalRotate(Vector3.forward * inAngle, RotateTime, RotateMode.FastBeyond360).SetEase(Ease.OutSine);
                MyTransform.DOScale(0, DissappearTime + RotateTime).SetEase(Ease.InQuad);
            }
            else
            {
                // Restores a neutral pose so a reused card starts upright and at full size.
                MyTransform.localScale = Vector3.one;
                MyTransform.localRotation = Quaternion.identity;
            }
        }
    }
}
