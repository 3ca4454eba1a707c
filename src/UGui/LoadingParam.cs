/*
 * Settings object that LoadingPanel.Refresh reads to choose the paw transition, which loading
 * widgets to show, and the callbacks to run after enter or leave transitions. The static fields
 * are ready-made combinations that are shared, mutable instances; a field changed on one preset,
 * including a callback, is seen by every later user of it.
 */
namespace UGui
{
    using System;
    using UnityEngine;
    public class LoadingParam
    {
        public static readonly LoadingParam WaveEnterParam = new LoadingParam { Transition = ETransition.EnterScene, ShowTips = false, ShowLoading = false, ShowLoadingAni = false, ShowLoadingBar = false, ShowBackground = false };
        public static readonly LoadingParam WaveLeaveParam = new LoadingParam { Transition = ETransition.LeaveScene, ShowTips = false, ShowLoadingAni = false, ShowBackground = false, ShowLoading = false, ShowLoadingBar = false };
        /// <summary>
        /// Leave-scene transition that afterwards shows only the spinner and loading root.
        /// </summary>
        public static readonly LoadingParam OnlyLoadingParam = new LoadingParam { Transition = ETransition.LeaveScene, ShowTips = false, ShowLoading = true, ShowLoadingAni = true, ShowLoadingBar = false, ShowBackground = false };
        public static readonly LoadingParam EnterSceneParam = new LoadingParam { Transition = ETransition.EnterScene, ShowLoading = false, ShowLoadingAni = false, ShowTips = false, ShowLoadingBar = false, ShowBackground = false };
        public static readonly LoadingParam LeaveSceneParam = new LoadingParam { Transition = ETransition.LeaveScene, ShowLoading = true, ShowLoadingAni = true, ShowTips = true, ShowLoadingBar = false, ShowBackground = true };
        /// <summary>
        /// Black transition, with the loading view shown before and after its animation.
        /// </summary>
        public static readonly LoadingParam BlackParam = new LoadingParam { Transition = ETransition.Black, ShowTips = false, ShowLoading = true, ShowLoadingAni = true, ShowLoadingBar = false, ShowBackground = false };
        /// <summary>
        /// No transition, so ProcessTransition hides the paw and the full loading view with the bar
        /// follows at once.
        /// </summary>
        public static readonly LoadingParam AssetBundleParam = new LoadingParam { Transition = ETransition.None, ShowLoading = true, ShowLoadingAni = true, ShowTips = true, ShowLoadingBar = true, ShowBackground = true };
        public static readonly LoadingParam LeaveLoadingBarParam = new LoadingParam { Transition = ETransition.LeaveScene, ShowTips = false, ShowLoading = true, ShowLoadingAni = true, ShowLoadingBar = true, ShowBackground = false };
        public static readonly LoadingParam SigninParam = new LoadingParam { Transition = ETransition.None, ShowLoading = true, ShowLoadingAni = true, ShowTips = true, ShowLoadingBar = false, ShowBackground = true };
        /// <summary>
        /// Picks the case taken in LoadingPanel.ProcessTransition.
        /// </summary>
        public ETransition Transition;
        public bool ShowLoading;
        public bool ShowTips;
        public bool ShowLoadingAni;
        public bool ShowLoadingBar;
        public bool ShowBackground;
        /// <summary>
        /// Run after the paw animation ends for EnterScene or LeaveScene respectively; either may
        /// be null.
        /// </summary>
        public Action OnTransitionEnterDone;
        public Action OnTransitionLeaveDone;
    }
}
