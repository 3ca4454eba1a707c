/*
 * Data and view for one main-board page tab. PageButtonData holds a title key, sprites, flags and
 * an optional event-lock name. PageButton applies that data. When the data resolves to a positive
 * event id, the button's editor-set click target is held back behind a lock check until the event
 * unlocks.
 */
namespace UGui
{
    using ZalviMex;

    using System;
    using UnityEngine;
    using UnityEngine.UI;

    [Serializable]
    public class PageButtonData
    {
        public string Title;
        public Sprite SprtePage;
        public bool ShowTutorialButton;
        public Sprite TutorialImage;
        public bool DefaultEnable = true;

        public string UnlockEventLocker = string.Empty;

        public int EventId
        {
            get
            {
                // An empty lock name gives 0, which PageButton treats as having no lock.
                return string.IsNullOrEmpty(UnlockEventLocker) ? 0 : EventLockerTableData.GetEventId(UnlockEventLocker);
            }
        }
    }

    public class PageButton : BaseEventListener
    {
        public Button ButtonPage;
        public Image ImagePage;
        public Image ImagePageIcon;
        public Text TextPage;
        public Util.TextLocalize Localize;
        public Image HintImage;

        public PageButtonData Data { get; private set; }

        public bool IsOn { get; protected set; }

        public void Initial(PageButtonData inData)
        {
            Data = inData;
            EventId = Data.EventId;
            ImagePageIcon.sprite = Data.SprtePage;
            SetTitle(Data.Title);
            Toggle(false);
            UIHelper.SetActive(HintImage, false);
            UIHelper.SetInteractable(ButtonPage, Data.DefaultEnable);

            // Registers for event updates and applies the current state. It then turns off
            // persistent listener 0 and routes clicks to the lock check, so the button needs at
            // least one persistent listener.
            if (EventId > 0)
            {
                DoRegist();

                OnEventRefreshed();

                ButtonPage.onClick.SetPersistentListenerState(0, UnityEngine.Events.UnityEventCallState.Off);
                ButtonPage.onClick.RemoveAllListeners();
                ButtonPage.onClick.AddListener(OnEventLockClicked);
            }
        }

        public void OnEventLockClicked()
        {
            if (Locked)
            {
                ShowLockMessage();
            }
            else
            {
                // Once unlocked, this turns persistent listener 0 back on, drops the lock-check
                // listener and replays the click; later clicks go straight to that listener.
                ButtonPage.onClick.SetPersistentListenerState(0, UnityEngine.Events.UnityEventCallState.RuntimeOnly);
                ButtonPage.onClick.RemoveAllListeners();
                ButtonPage.onClick.Invoke();
            }
        }

        public void SetTitle(string inTitleKey)
        {
            if (this.Localize == null)
            {
                return;
            }
            Localize.Key = inTitleKey;
            Localize.Refresh();
        }

        public void Toggle(bool inOnOff)
        {
            IsOn = inOnOff;
            // Selected hides the button and shows the page image with the icon at full alpha;
            // unselected shows the button with the icon at half alpha.
            UIHelper.SetActive(ButtonPage, !inOnOff);
            UIHelper.SetActive(ImagePage, inOnOff);
            UIHelper.SetAlpha(ImagePageIcon, inOnOff ? 1.0f : 0.5f);
        }

        public void SetPageButtonHintActive(bool bActive)
        {
            UIHelper.SetActive(HintImage, bActive);
        }
    }
}
