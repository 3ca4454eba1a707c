using System;
using DG.Tweening;
using UGui;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Overlay of a tutorial step: darkens the screen, shows the step's message and tips, and
/// reports the player's click. A step with a TagName waits for the player to press that
/// object's button; any other step takes a click anywhere on the overlay (PanelButton).
/// </summary>
public class TutorialPanel : BaseUiPanel
{
    /// <summary>
    /// Full-screen button that catches the clicks on the overlay.
    /// </summary>
    public Button PanelButton;

    public GameObject DarkMask;
    public GameObject MessageBoard;
    public Text TextMessage;

    /// <summary>
    /// Tip picture, one sprite per tip number, faded in and out with TipGroup.
    /// </summary>
    public EnumIcon TipIcon;
    public CanvasGroup TipGroup;

    /// <summary>
    /// The finger that shows the player to slide the screen.
    /// </summary>
    public GameObject FingerSlide;

    /// <summary>
    /// Stands in, above the dark mask, for a scene object that the step points at (its
    /// character with the same skin, place and turn).
    /// </summary>
    public SkeletonAnimation StandInSkeleton;

    /// <summary>
    /// Runs once when the step's small board (the message) has been shown; then cleared.
    /// </summary>
    public Action OnSamllUiShow;

    private Action _onClick;
    private Button _targetButton;

    void Awake()
    {
        if (PanelButton != null)
        {
            PanelButton.onClick.AddListener(OnPanelButtonClicked);
        }
    }

    /// <summary>
    /// Shows step inData; inOnClick runs once when the player clicks (null: the click does
    /// nothing and the step ends some other way).
    /// </summary>
    public void Refresh(TutorialTableData inData, Action inOnClick)
    {
        _onClick = inOnClick;

        UIHelper.SetActive(DarkMask, !inData.HideDark);

        string message = inData.MessageKey;
        UIHelper.SetActive(MessageBoard, inData.KeepMessageBoard || !string.IsNullOrEmpty(message));
        UIHelper.SetText(TextMessage, message);
        if (OnSamllUiShow != null)
        {
            Action onShow = OnSamllUiShow;
            OnSamllUiShow = null;
            onShow();
        }

        ReleaseTargetButton();
        if (!string.IsNullOrEmpty(inData.TagName))
        {
            GameObject target = GameObject.Find(inData.TagName);
            if (target == null)
            {
                Debug.LogWarning("TutorialPanel: object not found: " + inData.TagName);
                return;
            }
            Button button = target.GetComponent<Button>();
            if (button == null && inData.FindChildButton)
            {
                button = target.GetComponentInChildren<Button>();
            }
            if (button != null)
            {
                _targetButton = button;
                _targetButton.onClick.AddListener(OnTargetButtonClicked);
            }
        }
    }

    /// <summary>
    /// Shows step inData pointing at a scene object: the object's renderer is hidden and
    /// StandInSkeleton shows its character (inData, skin inSkinName) at inPosition turned by
    /// inEulerAngles above the dark mask. The caller turns the renderer back on.
    /// </summary>
    public void Refresh(TutorialTableData inData, Action inOnClick, Renderer inRenderer, SkeletonDataAsset inModule, string inSkinName, Vector3 inPosition, Vector3 inEulerAngles)
    {
        if (inRenderer != null)
        {
            inRenderer.enabled = false;
        }
        if (StandInSkeleton != null)
        {
            UIHelper.SetActive(StandInSkeleton, true);
            StandInSkeleton.Init(inModule, inSkinName);
            StandInSkeleton.transform.position = inPosition;
            StandInSkeleton.transform.eulerAngles = inEulerAngles;
        }
        Refresh(inData, inOnClick);
    }

    public void SetFingerSlideActive(bool inActive)
    {
        UIHelper.SetActive(FingerSlide, inActive);
    }

    /// <summary>
    /// Fades in tip number inTip over inFadeTime seconds.
    /// </summary>
    public void ShowTip(int inTip, float inFadeTime)
    {
        UIHelper.SetEnum(TipIcon, inTip);
        if (TipGroup == null)
        {
            return;
        }
        UIHelper.SetActive(TipGroup, true);
        TipGroup.alpha = 0f;
        TipGroup.DOFade(1f, inFadeTime);
    }

    /// <summary>
    /// Fades the tip out over inFadeTime seconds, then hides it.
    /// </summary>
    public void HideTip(float inFadeTime)
    {
        if (TipGroup == null)
        {
            return;
        }
        CanvasGroup tipGroup = TipGroup;
        tipGroup.DOFade(0f, inFadeTime).OnComplete(delegate
        {
            UIHelper.SetActive(tipGroup, false);
        });
    }

    public override void ClosePanel(Action inCallback = null)
    {
        ReleaseTargetButton();
        base.ClosePanel(inCallback);
    }

    /// <summary>
    /// The player must go through the tutorial, so the back key is ignored.
    /// </summary>
    public override void OnBackButtonClicked()
    {
    }

    private void OnPanelButtonClicked()
    {
        // While a target button is highlighted, only that button counts.
        if (_targetButton != null)
        {
            return;
        }
        Click();
    }

    private void OnTargetButtonClicked()
    {
        ReleaseTargetButton();
        Click();
    }

    private void ReleaseTargetButton()
    {
        if (_targetButton != null)
        {
            _targetButton.onClick.RemoveListener(OnTargetButtonClicked);
            _targetButton = null;
        }
    }

    private void Click()
    {
        Action onClick = _onClick;
        _onClick = null;
        if (onClick != null)
        {
            onClick();
        }
    }
}
