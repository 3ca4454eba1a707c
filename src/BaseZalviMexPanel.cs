/*
 * Hosts a MainBoardUI page board for a panel and routes its page, title, close and tutorial events
 * to virtual hooks that subclasses override. Awake locates or instantiates the board, moves
 * PanelRoot under it, wires the callbacks and calls OnAwake. Start marks the panel initialized,
 * shows the page stored in PageIndex and calls OnStart. SetDefaultPage may be called before or
 * after Start: before, it only records the index for Start to show; after, it shows the page at
 * once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalviMex;
using UGui;
using UnityEngine;
using UnityEngine.UI;

public class BaseZalviMexPanel : BaseUiPanel
{
    [Header("BaseZalviMexPanel")]
    public MainBoardUI MainBoardUiPrefab;
    public GameObject PanelRoot;

    public MainBoardInitialData InitialData;

    public MainBoardUI MainBoardUi { get; protected set; }
    public int PageIndex { get; protected set; }

    public bool Initialized { get; protected set; }

    /// <summary>
    /// Cleared by Start after it shows the pending page, and by SetDefaultPage once the panel is
    /// initialized.
    /// </summary>
    protected bool NeedShowPage = true;

    private void Awake()
    {
        Initialized = false;
        LookupMainBoard();
    }

    /// <summary>
    /// A MainBoardUI already among the children is used as is; only a board created from the prefab
    /// is reparented, hooked to the tutorial handler and activated. If neither exists, the method
    /// logs and returns before wiring the callbacks, so OnAwake is not called.
    /// </summary>
    private void LookupMainBoard()
    {
        MainBoardUi = GetComponentInChildren<MainBoardUI>();
        if (MainBoardUi == null)
        {
            if (MainBoardUiPrefab != null)
            {
                MainBoardUi = Instantiate(MainBoardUiPrefab);
            }

            if (MainBoardUi == null)
            {
                Debug.LogError("MainBoardUI not found. Please set MainboardUiPrefab");
                return;
            }

            MainBoardUi.transform.SetParent(transform, false);
            MainBoardUi.ButtonTutorial.onClick.AddListener(OnButtonTutorialClicked);
            MainBoardUi.SetActive(true);
        }

        if (PanelRoot != null)
        {
            PanelRoot.transform.SetParent(MainBoardUi.transform, false);
        }

        MainBoardUi.OnPageChangedCallback = OnPageShow;
        MainBoardUi.OnPanelCloseCallback = OnPanelClose;
        MainBoardUi.OnTitleChangedCallback = OnTitleChanged;
        MainBoardUi.Initial(InitialData);

        OnAwake();
    }

    private void Start()
    {
        Initialized = true;

        if (NeedShowPage)
        {
            if (MainBoardUi != null)
            {
                MainBoardUi.SetPage(PageIndex);
            }

            OnPageShow(PageIndex);

            NeedShowPage = false;
        }

        OnStart();
    }

    public void Close()
    {
        OnPanelClose();
    }

    protected virtual void OnAwake()
    {
    }

    protected virtual void OnStart()
    {
    }

    protected virtual void DoPageInitial()
    {
    }

    protected virtual void OnTitleChanged(string inTitle)
    {
    }

    protected virtual void OnPageShow(int inPageIndex)
    {
    }

    protected virtual void OnButtonTutorialClicked()
    {
        UIAudioHelper.Play(eAudioType.Enter, 0, 1);

        // Opens the help panel only when the current page's PageButtonData entry has a tutorial
        // image; the click sound and the log happen either way.
        if (InitialData != null && InitialData.PageButtonData[MainBoardUi.CurrentPageIndex].TutorialImage != null)
        {
            var panel = CanvasControl.Instance.ShowPanel<ImageHelpPanel>("UGuiPrefabs/ImageHelpPanel");
            panel.Refresh(InitialData.PageButtonData[MainBoardUi.CurrentPageIndex].TutorialImage);
        }

        Debug.Log("BaseZalviMexPanel.OnButtonTutorialClicked");
    }

    protected virtual void OnPanelClose()
    {
        ClosePanel();
    }

    /// <summary>
    /// Example: called with 2 before Start, it stores PageIndex = 2 and returns; Start then sets
    /// the board to page 2 and calls OnPageShow(2).
    /// </summary>
    public void SetDefaultPage(int inPageIndex)
    {
        PageIndex = inPageIndex;
        if (Initialized == false) return;

        NeedShowPage = false;
        if (MainBoardUi != null)
        {
            MainBoardUi.SetPage(PageIndex);
        }

        OnPageShow(inPageIndex);
    }
    
    protected void SetPageButtons(List<bool> inEnables)
    {
        // A null or empty list shows every page button. Otherwise entry i sets button i, entries
        // past the button count are ignored, and buttons past the list's end keep their state.
        // Hidden buttons are also toggled off.
        if (inEnables == null || inEnables.Count == 0)
        {
            foreach (PageButton pageButton in MainBoardUi.PageButtons)
            {
                pageButton.gameObject.SetActive(true);
            }
        }
        else
        {
            for (int i = 0; i < inEnables.Count; i++)
            {
                if (i < MainBoardUi.PageButtons.Count)
                {
                    MainBoardUi.PageButtons[i].gameObject.SetActive(inEnables[i]);
                    if (inEnables[i] == false)
                    {
                        MainBoardUi.PageButtons[i].Toggle(false);
                    }
                }
            }
        }
    }
}
