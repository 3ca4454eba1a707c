/*
 * Page-tab header for a main board. Initial builds one PageButton per data entry and sets the
 * title and button spacing. A click toggles the buttons and starts a page change. Without an
 * animator, the title handler and the page handler run straight away. With one, ProcessChangePage
 * only plays and waits for the "ChangePage" clip; it does not call those two handlers itself.
 * _toPageIndex carries the clicked index until ShowPage consumes it and resets it to -1. SetPage
 * switches pages directly without raising OnPageChangedCallback.
 */
namespace UGui
{
    using DG.Tweening;
    using UnityEngine;
    using UnityEngine.UI;
    using Util;
    using System.Collections;
    using System.Collections.Generic;
    using System;

    public class MainBoardUI : MonoBehaviour
    {
        public Image ImageBase;
        public Image ImageOutline;
        public Image ImagePageChange;
        public Text TextTitle;
        public TextLocalize TitleLocalize;
        public Animator AniamtorChanagePage;
        public PageButton PageButtonPrefab;
        public GridLayoutGroup PageButtonRoot;
        public Button ButtonTutorial;

        //提供現在頁面的pageIndex
        public Action<int> OnPageChangedCallback;
        public Action OnPanelCloseCallback;
        public Action<string> OnTitleChangedCallback;

        public int CurrentPageIndex;

        /// <summary>
        /// Pending page target; -1 means none. It starts at 0, so a shake-finished call before any
        /// click shows page 0.
        /// </summary>
        private int _toPageIndex;
        private string _newTitle;
        private string _pageButtonName = string.Empty;

        public List<PageButton> PageButtons
        {
            get;
            protected set;
        }

        public int PageButtonCount
        {
            get
            {
                return PageButtons == null ? 0 : PageButtons.Count;
            }
        }

        public bool PageUseable { get { return PageButtonCount > 0; } }

        private void Awake()
        {
            // Caches the prefab name so the buttons can be named "<prefab>_0", "<prefab>_1" and so
            // on.
            _pageButtonName = PageButtonPrefab.name;

            if (AniamtorChanagePage != null)
            {
                // Kept disabled between page changes; ProcessChangePage enables it only while the
                // clip plays.
                AniamtorChanagePage.enabled = false;
            }
        }

        /// <summary>
        /// 初始化資料並且設置畫面，必須由呼叫者提供主面板所需要的資料。
        /// </summary>
        /// <param name="inInitialData"></param>
        public void Initial(MainBoardInitialData inInitialData)
        {
            InitalPageButtons(inInitialData);
            TitleLocalize.Key = inInitialData.TitleKey;
            TitleLocalize.Refresh();

            // Only the y component is set, so the spacing is vertical between buttons.
            PageButtonRoot.spacing = new Vector2(0, inInitialData.ButtonSpace);
        }

        /// <summary>
        /// 初始化切換頁面的按鈕。
        /// </summary>
        /// <param name="inInitialData"></param>
        public void InitalPageButtons(MainBoardInitialData inInitialData)
        {
            // Must run before the count is read so null entries are not counted.
            inInitialData.CheckData();
            int mDataCount = inInitialData.PageButtonData.Count;

            //設置切換按鈕（Page Button）
            PageButtons = PageButtonRoot.gameObject.GetComponentsInChildren<PageButton>(PageButtonPrefab, mDataCount);

            for (int i = 0; i < mDataCount; i++)
            {
                PageButton mPageButton = PageButtons[i];
                PageButtonData mPageData = inInitialData.PageButtonData[i];

                mPageButton.name = _pageButtonName + "_" + i;
                mPageButton.Initial(mPageData);
            }

            UIHelper.SetActive(ButtonTutorial, false);
        }

        public void DoChangePage(string inNewTitle)
        {
            if (AniamtorChanagePage != null)
            {
                StartCoroutine(ProcessChangePage(inNewTitle));
            }
            else
            {
                // Runs the same steps the animated path leaves to its clip: title, then page
                // switch, then finish.
                _newTitle = inNewTitle;
                OnChagnePageTitleFadeEvent();
                OnChangePageShakeFinished();
                OnChangePageFinished();
            }
        }

        private IEnumerator ProcessChangePage(string inNewTitle)
        {
            AniamtorChanagePage.enabled = true;
            _newTitle = inNewTitle;
            //instead of using transition-launched state.
            //Transition-launched state would be confused when it getting hide/show.
            AniamtorChanagePage.Play("ChangePage");

            // Disables the animator again after the clip ends so it stays idle.
            yield return StartCoroutine(AnimatorHelper.WaitAnimationEnd(AniamtorChanagePage));

            AniamtorChanagePage.enabled = false;
        }

        public void OnChagnePageTitleFadeEvent()
        {
            SetTitle(_newTitle);

            if (OnTitleChangedCallback != null)
            {
                // Passes the localized text now shown, not the key.
                OnTitleChangedCallback(UIHelper.GetText(TextTitle));
            }
        }

        public void OnChangePageShakeFinished()
        {
            if (_toPageIndex >= 0)
            {
                ShowPage(_toPageIndex);
            }
        }

        public void OnChangePageFinished()
        {
        }

        public void OnPageButtonClicked(PageButton inButton)
        {
            // Clicking the page that is already selected does nothing.
            if (inButton.IsOn)
                return;

            UIAudioHelper.Play(eAudioType.Enter, 0f, 1f);

            // FindIndex gives -1 for a button not in the list, and OnChangePageShakeFinished then
            // skips ShowPage.
            _toPageIndex = PageButtonToIndex(inButton);
            UIHelper.SetActive(ButtonTutorial, inButton.Data.ShowTutorialButton);
            //Show Hide Page

            foreach (PageButton mButton in PageButtons)
            {
                if (mButton == inButton)
                {
                    mButton.Toggle(true);
                    DoChangePage(mButton.Data.Title);
                }
                else
                {
                    mButton.Toggle(false);
                }
            }
        }

        private int PageButtonToIndex(PageButton inButton)
        {
            return PageButtons.FindIndex(x => x == inButton);
        }

        /// <summary>
        /// 對MainBoardPanel切換頁面。
        /// </summary>
        /// <param name="inPageIndex"></param>
        public void ShowPage(int inPageIndex)
        {
            // Clears the pending target so a repeated shake-finished call does not switch pages
            // again.
            _toPageIndex = -1;
            CurrentPageIndex = inPageIndex;

            if (OnPageChangedCallback != null)
            {
                OnPageChangedCallback(inPageIndex);
            }
        }

        /// <summary>
        /// 直接切換到某頁面。
        /// </summary>
        /// <param name="inPageIndex"></param>
        public void SetPage(int inPageIndex)
        {
            _toPageIndex = -1;
            CurrentPageIndex = inPageIndex;

            // Unlike ShowPage this updates the buttons, title and tutorial button, but never calls
            // OnPageChangedCallback.
            for (int i = 0; i < PageButtons.Count; i++)
            {
                PageButton mButton = PageButtons[i];

                if (i == inPageIndex)
                {
                    mButton.Toggle(true);
                    SetTitle(mButton.Data.Title);

                    UIHelper.SetActive(ButtonTutorial, mButton.Data.ShowTutorialButton);

                    if (OnTitleChangedCallback != null)
                    {
                        OnTitleChangedCallback(UIHelper.GetText(TextTitle));
                    }
                }
                else
                {
                    mButton.Toggle(false);
                }
            }
        }

        /// <summary>
        /// 設置現在畫面使用的字串。
        /// </summary>
        /// <param name="inTitleKey"></param>
        public void SetTitle(string inTitleKey)
        {
            if (this.TitleLocalize == null)
            {
                return;
            }
            TitleLocalize.Key = inTitleKey;
            TitleLocalize.Refresh();
        }

        public void OnButtonCloseClicked()
        {
            UIAudioHelper.Play(eAudioType.Cancel, 0f, 1f);

            if (OnPanelCloseCallback != null)
            {
                OnPanelCloseCallback();
            }
        }

        /// <summary>
        /// 設置某個頁面啟用與否。
        /// </summary>
        /// <param name="inPage"></param>
        /// <param name="bActive"></param>
        public void SetPageButtonInteractive(int inPage, bool bActive)
        {
            // Only the upper bound is checked.
            if (inPage >= PageButtons.Count)
            {
                Debug.LogWarning("Page button doesen't exist by give page: " + inPage);
                return;
            }
            // bActive also goes to Toggle, so enabling shows the page as selected (button hidden,
            // page image shown) and disabling shows it unselected.
            PageButtons[inPage].Toggle(bActive);
            UIHelper.SetInteractable(PageButtons[inPage].ButtonPage, bActive);
        }
    }
}
