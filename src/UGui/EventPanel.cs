/*
 * Runs the event-map HUD. On Start it finds the scene's EventManager, fades in from transparent
 * and shows the explore-gift counter. Every frame it fades out while any event object is acting
 * and fades back in afterwards. About every tenth of a second it rebuilds the edge hints that
 * point to off-screen event objects, split into right and left containers. Buttons that leave the
 * map or open dialogs raise EManager._bEventManagerIsBusy first. Some paths clear that flag when
 * the user cancels or a scene change fails.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Util;

namespace UGui
{
    /// <summary>
    /// Most handlers check EManager for null, because Start leaves it null if the EventManager
    /// object lacks that component.
    /// </summary>
    public class EventPanel : BaseUiPanel
    {
        public const string Name = "UGuiPrefabs/EventPanel";
        public UnityEngine.CanvasGroup canvasGroup;
        public UnityEngine.GameObject FingerSlider;
        public UnityEngine.GameObject ExploreRoot;
        public UnityEngine.UI.Text ExpoleEventText;
        public DG.Tweening.DOTweenAnimation ExpoleTween;
        public UGui.FocusEffectUI EffectUI;
        public UnityEngine.UI.GridLayoutGroup RightHintContainer;
        public UGui.GeneralEventHintInfo RightHintInfoPrefab;
        public UnityEngine.UI.GridLayoutGroup LeftHintContainer;
        public UGui.GeneralEventHintInfo LeftHintInfoPrefab;
        public UGui.CanvasGroupFade HintImage;
        /// <summary>
        /// Interval in seconds between hint rebuilds, set to 0.1 in the constructor.
        /// </summary>
        private float fUpdateTimeStamp;
        /// <summary>
        /// True while the panel is faded out, so each fade starts once per transition rather than
        /// every frame.
        /// </summary>
        private bool bFadeOuting;
        private System.Collections.Generic.List<UGui.GeneralEventHintInfo> RightHintInfos;
        private System.Collections.Generic.List<UGui.GeneralEventHintInfo> LeftHintInfos;
        private System.Collections.Generic.List<UGui.EventHintData> eventhintdatas;
        /// <summary>
        /// Time accumulated since the last hint rebuild.
        /// </summary>
        private float fUpdateDelta;
        private EventManager EManager;
        
        public EventPanel()
        {
            this.fUpdateTimeStamp = 0.1f;
        }
        
        /// <summary>
        /// Left empty, so the back button has no effect on this panel.
        /// </summary>
        public override void OnBackButtonClicked()
        {
        }
        
        private void Start()
        {
            // Expects a GameObject named "EventManager" in the scene.
            this.EManager = UnityEngine.GameObject.Find("EventManager").GetComponent< EventManager >();
            // Alpha starts at zero so the fade-in that follows begins from fully transparent.
            this.canvasGroup.alpha = 0f;
            this.EventPanelFadeIn();
            this.UpdateExploreGift();
        }
        
        public void OnOpenMapButtonClicked()
        {
            UGui.UIAudioHelper.Play(eAudioType.Enter, 0f, 1f);
            if(this.EManager != null)
            {
                // The flag is raised here and is not cleared by this method.
                this.EManager._bEventManagerIsBusy = true;
            }
            MapPanelHelper.ShowMapPanel();
        }
        
        public void OnGotoMainStoryButtonClicked()
        {
            if(this.EManager == null)
            {
                return;
            }
            this.EManager._bEventManagerIsBusy = true;
            string mapid = Util.EventHelper.GetGotoMainStoryEventMap();
            // Keeps only the digits, so "Map_012" becomes "012". An empty result means there is no
            // main-story map to go to.
            mapid = System.Text.RegularExpressions.Regex.Replace(mapid, "[^0-9]", string.Empty);
            if(string.IsNullOrEmpty(mapid))
            {
                MessageBox.ShowMessage(MessageBox.E_MessageBoxTitle.Tips, LocalizeManager.Instance.GetMessage("EventPanel_FinishedAllMainStoryEvent"), () =>
                {
                    this.EManager._bEventManagerIsBusy = false;
                });
                return;
            }
            // Compares the digits-only id with the current scenery name, so it matches only when
            // that name is itself all digits.
            if(this.EManager._SceneryName.Equals(mapid))
            {
                MessageBox.ShowMessage(MessageBox.E_MessageBoxTitle.Tips, LocalizeManager.Instance.GetMessage("EventPanel_AlreadyAtMainStoryMap"), () =>
                {
                    this.EManager._bEventManagerIsBusy = false;
                });
                return;
            }
            // The busy flag stays raised while the dialog is open. It is cleared if the user
            // declines or if the scene change reports failure, and stays set when the change
            // succeeds.
            MessageBox.ShowConfirmMessage(MessageBox.E_MessageBoxTitle.Question, LocalizeManager.Instance.GetMessage("EventPanel_RequestToMainStoryMap"), (bool inResult) =>
            {
                if(inResult)
                {
                    ManagerMain.GameMain.ChangeEventScene(mapid, (bool inNetResult) =>
                    {
                        if(inNetResult == false)
                        {
                            this.EManager._bEventManagerIsBusy = false;
                        }
                    });
                }
                else
                {
                    this.EManager._bEventManagerIsBusy = false;
                }
            }, null);
        }
        
        public void OnReturnToBaseButtonClicked()
        {
            if(this.EManager != null)
            {
                this.EManager._bEventManagerIsBusy = true;
            }
            UGui.UIAudioHelper.Play(eAudioType.Enter, 0f, 1f);
            TutorialManager tutorialManager = Util.FrameworkManager.GetFramework< TutorialManager >();
            // The confirmation is asked only after both tutorial parts are finished; before that,
            // the player is sent home at once.
            if(tutorialManager.IsTutorialFinished(E_TutorialFlag.MainPart2) && tutorialManager.IsTutorialFinished(E_TutorialFlag.MainPart3))
            {
                MessageBox.ShowConfirmMessage(LocalizeManager.Instance.GetMessage("ExitEventMapConfirmTitle"), LocalizeManager.Instance.GetMessage("RequestBackMainBase"), (bool result) =>
                {
                    if(result)
                    {
                        this.DoGoHome();
                    }
                    else if(this.EManager != null)
                    {
                        this.EManager._bEventManagerIsBusy = false;
                    }
                }, null);
            }
            else
            {
                this.DoGoHome();
            }
        }
        
        protected void DoGoHome()
        {
            // The event cache is reset before leaving the event map for the main game scene.
            ManagerTempInfo.Temp.EventCache.Init();
            ManagerMain.GameMain.ChangeScene(E_Scene.MainGame, string.Empty);
        }
        
        public void OnOpenMissionTrackerButtonClicked()
        {
            UGui.UIAudioHelper.Play(eAudioType.Enter, 0f, 1f);
            UGui.GameQuestHintPanel questHintPanel = UGui.CanvasControl.Instance.ShowPanel< UGui.GameQuestHintPanel >("UGuiPrefabs/GameQuestHintPanel", null);
            questHintPanel.SetDefaultPage(GameQuestHintPanel.eGameQuestHintPage.MissionTracker);
        }
        
        public void OnButtonHintClicked()
        {
            if(this.HintImage != null)
            {
                this.HintImage.Show();
            }
        }
        
        public void EventPanelFadeIn()
        {
            // Fade-in and fade-out both take 0.6 seconds.
            float duration = 0.6f;
            float alpha = 0f;
            Util.CanvasGrouopExtensions.FadeIn(this.canvasGroup, duration, alpha);
        }
        
        public void EventPanelFadeOut()
        {
            float duration = 0.6f;
            float alpha = 0f;
            Util.CanvasGrouopExtensions.FadeOut(this.canvasGroup, duration, alpha);
        }
        
        private void Update()
        {
            this.CheckFadeInFadeOutStatus();
            this.UpdateEventHint();
        }
        
        /// <summary>
        /// Fades out when any event object starts acting and fades back in once none is acting. The
        /// flag makes each fade start only on the change, not every frame.
        /// </summary>
        private void CheckFadeInFadeOutStatus()
        {
            if(this.EManager != null)
            {
                if(this.EManager.CheckHasEventObjectActioning() != false)
                {
                    if(this.bFadeOuting == false)
                    {
                        this.EventPanelFadeOut();
                        this.bFadeOuting = true;
                    }
                }
                else if(this.bFadeOuting != false)
                {
                    this.EventPanelFadeIn();
                    this.bFadeOuting = false;
                }
            }
        }
        
        /// <summary>
        /// Throttled by accumulated frame time. At 60 fps (about 0.0167 s per frame) the total
        /// passes 0.1 on roughly every seventh frame, so the rebuild runs at about that rate.
        /// </summary>
        private void UpdateEventHint()
        {
            this.fUpdateDelta += UnityEngine.Time.deltaTime;
            if(this.fUpdateDelta > this.fUpdateTimeStamp)
            {
                // Reset to zero instead of subtracting the interval, so any leftover time past 0.1
                // s is dropped.
                this.fUpdateDelta = 0f;
                if(this.EManager != null)
                {
                    this.eventhintdatas = this.EManager.GetOutofRangeScreenEventObject();
                    SortOption inOption = new SortOption();
                    inOption.FieldNames = new string[]
                    {
                    "fdist"};
                    System.Collections.Generic.List< UGui.EventHintData > list_Right = new System.Collections.Generic.List< UGui.EventHintData >();
                    System.Collections.Generic.List< UGui.EventHintData > list_Left = new System.Collections.Generic.List< UGui.EventHintData >();
                    // Sorted ascending by the "fdist" field named in the sort option.
                    this.eventhintdatas = SortHelper.Sort< UGui.EventHintData >(this.eventhintdatas, inOption, ESortDirection.Asc);
                    System.Collections.Generic.List< UGui.EventHintData >.Enumerator enumerator = this.eventhintdatas.GetEnumerator();
                    while(enumerator.MoveNext() != false)
                    {
                        // Only entries whose hintkind is 3 get an edge hint; all other kinds are
                        // skipped.
                        if(enumerator.Current.hintkind != 3)
                        {
                            continue;
                        }
                        if(enumerator.Current.bRight != false)
                        {
                            list_Right.Add(enumerator.Current);
                            continue;
                        }
                        list_Left.Add(enumerator.Current);
                    }
                    // The right list is sorted descending and the left ascending, so the nearest
                    // hint is last in the right container and first in the left.
                    list_Right = SortHelper.Sort< UGui.EventHintData >(list_Right, inOption, ESortDirection.Desc);
                    list_Left = SortHelper.Sort< UGui.EventHintData >(list_Left, inOption, ESortDirection.Asc);
                    int num_Right = list_Right.Count;
                    int num_Left = list_Left.Count;
                    // Requests num_Right hint entries under the container, built from the prefab.
                    // The loop indexes the returned list up to num_Right, so the list must hold at
                    // least that many entries whenever it is non-empty.
                    this.RightHintInfos = Extension.GetComponentsInChildren< UGui.GeneralEventHintInfo >(this.RightHintContainer.gameObject, this.RightHintInfoPrefab, num_Right);
                    if(this.RightHintInfos.Count > 0)
                    {
                        for(int i = 0;
                        i < num_Right;
                        i = i + 1)
                        {
                            this.RightHintInfos[i].RefreshGeneralEventHintInfo(list_Right[i].hintkind, list_Right[i].EventObjTrans);
                        }
                    }
                    this.LeftHintInfos = Extension.GetComponentsInChildren< UGui.GeneralEventHintInfo >(this.LeftHintContainer.gameObject, this.LeftHintInfoPrefab, num_Left);
                    if(this.LeftHintInfos.Count > 0)
                    {
                        for(int j = 0;
                        j < num_Left;
                        j = j + 1)
                        {
                            this.LeftHintInfos[j].RefreshGeneralEventHintInfo(list_Left[j].hintkind, list_Left[j].EventObjTrans);
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Ignored while there is no event manager or while the player is inside a teleport area.
        /// Otherwise it scrolls the event view to the hinted object and opens the navigation panel.
        /// </summary>
        public void OnGotoEventHint(UGui.GeneralEventHintInfo hintinfo)
        {
            if(this.EManager == null)
            {
                return;
            }
            if((ZalviMex.TeleportSingleton.Instance != null) && (ZalviMex.TeleportSingleton.Instance.InTeleportArea != false))
            {
                return;
            }
            EventScrollController.Controller.RollToTarget(hintinfo.EventObjectPos);
            UGui.CanvasControl.Instance.ShowPanel< NavigationPanel >("UGuiPrefabs/NavigationPanel", null);
        }
        
        public void ReceiveExploreUpdate(UnityEngine.Vector3 inEventPos)
        {
            // Converts the world position to a screen point with the main camera, then into the UI
            // canvas camera's world space. The z value is dropped so the effect can start from a
            // 2D point.
            UnityEngine.Vector3 vector = UnityEngine.Camera.main.WorldToScreenPoint(inEventPos);
            UnityEngine.Vector3 vector2 = UGui.CanvasControl.Instance.Canvas.worldCamera.ScreenToWorldPoint(vector);
            this.PlayExploreEffect(new UnityEngine.Vector2(vector2.x, vector2.y));
        }
        
        private void PlayExploreEffect(UnityEngine.Vector2 inFrom)
        {
            if(this.EffectUI != null)
            {
                // When the flying effect ends, the counter is pulsed: it scales to 1.2 over 0.2 s,
                // and two yoyo loops return it to its starting scale. The count is then refreshed.
                this.EffectUI.Play(inFrom, () =>
                {
                    if(this.ExpoleTween != null)
                    {
                        DG.Tweening.ShortcutExtensions.DOScale(this.ExpoleTween.transform, 1.2f, 0.2f).SetLoops(2, DG.Tweening.LoopType.Yoyo).SetEase(DG.Tweening.Ease.OutQuad);
                    }
                    this.UpdateExploreGift();
                });
            }
        }
        
        private void UpdateExploreGift()
        {
            if(this.EManager == null)
            {
                return;
            }
            int inCount = ManagerSave.Player.GetCurrentEventLotteryCount(this.EManager._SceneryName);
            int maxCount = ManagerSave.Player.GetMaxEventLotteryCount(this.EManager._SceneryName);
            // The explore counter is shown only when the maximum is zero or more, so a negative
            // maximum hides it.
            UGui.UIHelper.SetActive(this.ExploreRoot, maxCount >= 0);
            this.SetExploreGiftCount(inCount, maxCount);
        }
        
        private void SetExploreGiftCount(int inCount, int inTotal)
        {
            // For example, 3 of 10 is shown as "3 / 10".
            UGui.UIHelper.SetText(this.ExpoleEventText, string.Format("{0} / {1}", inCount, inTotal));
        }
        
        public void OnButtonChatClicked()
        {
            UGui.ChatPanel chatPanel = UGui.CanvasControl.Instance.FindPanel< UGui.ChatPanel >();
            // Toggles the chat panel: it is hidden if found and active, otherwise shown.
            if((chatPanel != null) && (chatPanel.isActiveAndEnabled != false))
            {
                UGui.UIAudioHelper.Play(eAudioType.Cancel, 0f, 1f);
                UGui.CanvasControl.Instance.HidePanel< UGui.ChatPanel >(null);
            }
            else
            {
                UGui.UIAudioHelper.Play(eAudioType.Enter, 0f, 1f);
                UGui.CanvasControl.Instance.ShowPanel< UGui.ChatPanel >("UGuiPrefabs/ChatPanel", null);
            }
        }
    }
}
