/*
 * Keeps on/off notification settings in PlayerPrefs, one int per notification type under the key
 * "<Type>OptionPrefs", with 1 (on) as the default. OptionImageOnOff binds one type to its button
 * and its on/off images. NotifyOptionPanel loads those options; when All is toggled, it writes the
 * same value to every option and enables the other buttons only while All is on. Switching an
 * option off also calls NotificationHelper.CancelByType for that type. NotifyTween separately
 * moves an object up and back forever.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    [System.Serializable()]
    public class OptionImageOnOff
    {
        public NotificationHelper.ENofiticationType Type;
        public Button OptionButton;
        public EnumIcon OptionButtonBg;
        public Image OptionOnStatus;
        public Image OptionOffStatus;

        public string OptionPrefsKey
        {
            get
            {
                return Type.ToString() + "OptionPrefs";
            }
        }

        /// <summary>
        /// Uses the same key scheme as OptionPrefsKey but needs no instance. A missing key reads as
        /// 1.
        /// </summary>
        public static int GetOptionPrefs(NotificationHelper.ENofiticationType inType)
        {
            return PlayerPrefs.GetInt(inType.ToString() + "OptionPrefs", 1);
        }

        /// <summary>
        /// 1 shows the on image and 0 shows the off image; any other value hides both. The status
        /// is also passed as the enum index for the background.
        /// </summary>
        public void SetStatus(int inStatus)
        {
            UIHelper.SetEnum(OptionButtonBg, inStatus);
            UIHelper.SetActive(OptionOnStatus, inStatus == 1 ? true : false);
            UIHelper.SetActive(OptionOffStatus, inStatus == 0 ? true : false);
        }

        public int OnOptionImageButtonClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter, 0f, 1f);

            // Flips 1 to 0 and any other stored value to 1, then saves the result and redraws.
            var opt = PlayerPrefs.GetInt(OptionPrefsKey, 1);
            if (opt == 1)
            {
                opt = 0;
                // Cancelling happens only when switching off; switching on cancels nothing.
                NotificationHelper.CancelByType(Type);
            }
            else
            {
                opt = 1;
            }
            SetOptionStatus(opt);
            return opt;
        }

        public void SetOptionStatus(int inStatus)
        {
            PlayerPrefs.SetInt(OptionPrefsKey, inStatus);
            // Saved at once, so the value is written to storage now rather than only when the
            // application quits.
            PlayerPrefs.Save();
            SetStatus(inStatus);
        }
    }

    public class NotifyOptionPanel : BaseUiPanel
    {
        public new const string Name = "UGuiPrefabs/NotifyOptionPanel";
        public List<OptionImageOnOff> NotifyOptions = new List<OptionImageOnOff>();
        public NotifyOptionPanel()
        {

        }

        public void Refresh()
        {
            // load current setting
            var optAll = OptionImageOnOff.GetOptionPrefs(NotificationHelper.ENofiticationType.All);
            foreach (var item in NotifyOptions)
            {
                var opt = PlayerPrefs.GetInt(item.OptionPrefsKey, 1);
                item.SetStatus(opt);

                // Other buttons are disabled while All is off, though each keeps and shows its own
                // stored value.
                if (item.Type != NotificationHelper.ENofiticationType.All)
                {
                    // 需要配合 All 的設定
                    UIHelper.SetInteractable(item.OptionButton, optAll == 1);
                }
            }



        }

        #region NGUI button events

        /// <summary>
        /// [Attribute] NGUI 按下按鈕時會執行的 function
        /// </summary>
        public void OnButtonClosedClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter, 0f, 1f);
            OnClosePanel();
        }

        private void OnClosePanel()
        {
            ClosePanel(null);
        }

        public void OnOptionImageButtonClicked(int inType)
        {
            // Matched against the integer value of each option's Type; when nothing matches, the
            // click does nothing.
            var opt = NotifyOptions.Find(x => (int)x.Type == inType);
            if (opt != null)
            {
                if (opt.Type == NotificationHelper.ENofiticationType.All)
                {
                    // Toggles All first, then copies its new value into every option, All
                    // included, so all saved settings match.
                    var optStatus = opt.OnOptionImageButtonClicked();
                    foreach (var item in NotifyOptions)
                    {
                        item.SetOptionStatus(optStatus);

                        // 需要配合 All 的設定
                        if (item.Type != NotificationHelper.ENofiticationType.All)
                        {
                            UIHelper.SetInteractable(item.OptionButton, optStatus == 1);
                        }
                    }
                }
                else
                {
                    opt.OnOptionImageButtonClicked();
                }
            }
        }

        #endregion NGUI button events
    }

    public class NotifyTween : MonoBehaviour
    {
        public GameObject TargetObject;
        public Tweener CurrentTweener;
        public float MoveYPosition = 10f;
        private void Start()
        {
            if (TargetObject == null)
            {
                TargetObject = this.gameObject;
            }

            // The target is the start position raised by MoveYPosition. For example, y = 0 with
            // the default 10 moves between 0 and 10, taking 0.3 seconds each way.
            DoTween(new Vector2(TargetObject.transform.localPosition.x, TargetObject.transform.localPosition.y + this.MoveYPosition), 0.3f, Ease.OutQuad);
        }

        protected void DoTween(Vector3 inMove, float inDuration, Ease inEase)
        {
            if (CurrentTweener != null)
            {
                CurrentTweener.Pause();
                CurrentTweener.Kill();
            }

            if (TargetObject == null)
            {
                // do nothing
                return;
            }

            // A Yoyo loop count of -1 never ends on its own. A new call pauses and kills the
            // previous tween first, so only one runs at a time.
            CurrentTweener = TargetObject.transform.DOLocalMove(inMove, inDuration).SetEase(inEase).SetLoops(-1, LoopType.Yoyo);
        }
    }
}
