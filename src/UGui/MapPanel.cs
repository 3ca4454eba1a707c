/*
 * Runs the world map panel. Awake records the big map's start position and collects every
 * MapObject, including inactive ones. Refresh sets the timer text, updates each icon's open state
 * and hints, and places Velnefen after a frame. It then restarts a once-per-second countdown that
 * triggers a lottery update whenever the player needs one. AddSortOrder stacks the canvas,
 * Velnefen and the arrows for drawing. Clicks on icons go to the base, close the panel when the
 * icon is the current scene, or change to that event scene.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using ZalviMex;
using ZalviMex.NetworkData;
using Util;

namespace UGui
{
    /// <summary>
    /// World map panel: sets which places are open, where Velnefen stands and the lottery refresh
    /// countdown, and routes clicks to scenes.
    /// </summary>
    public class MapPanel : BaseUiPanel
    {
        public const string Name = "UGuiPrefabs/MapPanel";
        public const string BaseName = "Base";
        /// <summary>
        /// Spine data and module name passed to VelnefenLoader when the fat Velnefen program is
        /// off.
        /// </summary>
        public const string VelnefenModuleData = "10001 SData(R)";
        public const string VelnefenModuleName = "10001";

        public Image ImageBigMap;
        public GameObject MapObjectRoot;
        public ScrollRect ScrollView;

        public GameObject VelnefenRoot;
        public SourceLoader VelnefenLoader;
        public MeshRenderer VelnefenRenderer;
        public SkeletonAnimation VelnefenAnim;

        public GameObject UpdateTimerRoot;
        public Text TextNextUpdateTimer;

        public Canvas ArrowsCanvas;
        /// <summary>
        /// Restored by every RefreshMap, so a moved big map returns to where it started.
        /// </summary>
        protected Vector3 DefaultMapPos { get; set; }

        /// <summary>
        /// Handle kept so that restarting the countdown can stop the old loop first.
        /// </summary>
        private Coroutine _processUpdate;

        public List<MapObject> MapObjects { get; protected set; }
        public EventManager EventManager { get; protected set; }
        void Awake()
        {
            DefaultMapPos = ImageBigMap.transform.localPosition;

            // true includes inactive icons, so every place is listed even when its object is
            // hidden.
            MapObjects = MapObjectRoot.GetComponentsInChildren<MapObject>(true).ToList<MapObject>();
        }

        public override void AfterOpen()
        {
        }

        /// <summary>
        /// Takes three consecutive orders: the panel canvas, then Velnefen's renderer, then the arrows
        /// canvas. Particles share the last order so they draw with the arrows, above Velnefen. The
        /// highest order used is returned for the next panel.
        /// </summary>
        public override int AddSortOrder(int inLastOrder)
        {
            // Example: an inLastOrder of 10 gives canvas 11, Velnefen 12, arrows and particles 13,
            // and returns 13.
            inLastOrder++;
            PanelCanvas.sortingOrder = inLastOrder;

            inLastOrder++;
            // The mesh is moved onto the panel's layer and sorting layer so its order compares
            // against the canvases.
            VelnefenRenderer.gameObject.layer = this.gameObject.layer;
            VelnefenRenderer.sortingLayerID = PanelCanvas.sortingLayerID;
            VelnefenRenderer.sortingOrder = inLastOrder;

            inLastOrder++;
            ArrowsCanvas.sortingLayerID = PanelCanvas.sortingLayerID;
            ArrowsCanvas.sortingOrder = inLastOrder;

            ParticleSystem[] systems = this.GetComponentsInChildren<ParticleSystem>();
            foreach (ParticleSystem system in systems)
            {
                system.gameObject.layer = gameObject.layer;
                Renderer[] renderers = system.GetComponentsInChildren<Renderer>();

                foreach (Renderer renderer in renderers)
                {
                    renderer.sortingOrder = inLastOrder;
                    renderer.sortingLayerID = PanelCanvas.sortingLayerID;
                }
            }
            return inLastOrder;
        }

        protected override void ParticleRendererResort()
        {
        }

        public void Refresh()
        {
            RefreshTextTime();
            RefreshMap();
            StartCountdown();
        }

        protected void StopCountdown()
        {
            if (_processUpdate != null)
            {
                StopCoroutine(_processUpdate);

                _processUpdate = null;
            }
        }

        protected void StartCountdown()
        {
            // Stopping first keeps a single countdown loop running, no matter how often Refresh is
            // called.
            StopCountdown();

            _processUpdate = StartCoroutine(ProcessCountdownUpdate());
        }

        protected void OnLotterUpdated()
        {
            RefreshLottery();
            RefreshTextTime();
        }

        protected void RefreshLottery()
        {
            foreach (MapObject map in MapObjects)
            {
                map.RefreshLotteryHint();
            }
        }

        protected void RefreshTextTime()
        {
            // Shows the player's seconds until the next lottery update as a time string.
            UIHelper.SetText(TextNextUpdateTimer, DateTimeHelper.SecondsToTimeString(ManagerSave.Player.LotteryUpdateSeconds));
        }


        protected void RefreshMap()
        {
            // The EventManager is looked up only while the reference is unset. It stays null in
            // scenes that have none.
            if (EventManager == null)
            {
                EventManager = GameObject.FindObjectOfType<EventManager>();
            }

            ImageBigMap.transform.localPosition = DefaultMapPos;
            
            foreach (MapObject map in MapObjects)
            {
                // The base icon is always open and only its name is refreshed; it gets no hints.
                if (map.Id == BaseName)
                {
                    map.Active = true;
                    map.RefreshText();
                    continue;
                }
                baseMap data = ManagerData.GameData.GetMap(map.Id);
                if (data == null)
                {
                    map.Active = false;
                }
                else
                {
                    // A place is open when its map has no gating event (EventId 0) or that event's
                    // flag is set.
                    map.Active = data.EventId == 0 || ManagerSave.Flags.ChcekEvent(data.EventId);
                }
                // Refresh runs after Active has been assigned, because the hint check reads the
                // active state.
                map.Refresh();
            }

            StartCoroutine(ProcessVelnefen());
        }

        IEnumerator ProcessVelnefen()
        {
            // The loader's transform is saved before loading and written back afterwards, so the
            // loaded model keeps the placement set in the scene.
            var pos = VelnefenLoader.transform.localPosition;
            var scale = VelnefenLoader.transform.localScale;
            var rotate = VelnefenLoader.transform.localEulerAngles;

            // Waits until the end of the frame so the icons are laid out before Velnefen is placed
            // on one.
            yield return new WaitForEndOfFrame();

            var program = FrameworkManager.GetFramework<FatVelnefenProgram>();
            if (program.CheckProgramEnable)
            {
                program.LoadFatVelnefen(VelnefenAnim);
                VelnefenAnim.PlayAnim(ManagerInfo.Animation(E_Anim.Walk), 1f, true);
            }
            else
            {
                VelnefenLoader.SetLoader(SourceLoader.E_SourceType.SpineData, VelnefenModuleData, VelnefenModuleName);
                VelnefenLoader.SetLoaderAnim(E_Anim.Walk);
            }
            VelnefenLoader.transform.localScale = scale;
            VelnefenLoader.transform.localEulerAngles = rotate;
            VelnefenLoader.transform.localPosition = pos;

            // With no EventManager, Velnefen stands on the base. A library scene places him on the
            // school icon, which also carries the library's events.
            string mapName = EventManager == null ? BaseName : (EventManager._SceneryName != MapObject.LibraryMapId.ToString() ? EventManager._SceneryName : MapObject.SchoolMapId.ToString());
            MapObject mapObject = FindMapObject(mapName);
            // With no matching icon, Velnefen stays where he was.
            if (mapObject != null)
            {
                VelnefenRoot.transform.localPosition = mapObject.transform.localPosition;
            }
        }

        public void GoToBase()
        {
            // Inside the main game the panel just closes and the daily reward and announcement
            // checks run. From any other scene the event cache is reset and the main game scene is
            // loaded.
            if (SceneHelper.CheckScene(E_Scene.MainGame))
            {
                UIAudioHelper.Play(eAudioType.Cancel);
                OnClosePanel(() =>
                {
                    ManagerInfo.CheckOpenDailyRewardPanel();
                    ManagerInfo.CheckAnnouncePanel();
                });
            }
            else
            {
                ManagerTempInfo.Temp.EventCache.Init();
                ManagerMain.GameMain.ChangeScene(E_Scene.MainGame, string.Empty);
            }
        }

        /// <summary>
        /// Map icon clicked
        /// </summary>
        /// <param name="inObject">Clicked map object</param>
        public void OnMapObjectClicked(MapObject inObject)
        {
            if (inObject == null)
            {
                return;
            }

            UIAudioHelper.Play(eAudioType.Enter);

            if (inObject.Id == BaseName)
            {
                GoToBase();
            }
            else
            {
                // With no EventManager the id is empty, so any clicked non-base icon leads to a
                // scene change.
                string mapId = EventManager == null ? string.Empty : EventManager._SceneryName;
                // Clicking the icon of the current scene plays a 0.2 second full screen transition
                // and closes the panel instead of reloading. If the panel cannot be shown, it
                // closes at once.
                if (mapId == inObject.Id)
                {
                    FullScreenPanel panel = CanvasControl.Instance.ShowPanel<FullScreenPanel>("UGuiPrefabs/FullScreenPanel");
                    if (panel != null)
                    {
                        panel.Play(0.2f, () =>
                        {
                            OnClosePanel();
                        });
                    }
                    else
                    {
                        OnClosePanel();
                    }
                }
                else
                {
                    string eventId = inObject.Id;
                    // The icon's Id is used as the event id of the scene to load.
                    ManagerMain.GameMain.ChangeEventScene(eventId);
                }
            }
        }
        #region(GameMainPage control)tempinclude

        public MapObject FindMapObject(string inId)
        {
            return MapObjects.Find(x => x.Id == inId);
        }
        #endregion(GameMainPage control)tempinclude


        protected IEnumerator ProcessCountdownUpdate()
        {
            // Loops until StopCountdown stops it. When a lottery update is due, it waits frame by
            // frame for the update callback before ticking again, so only one update runs at a
            // time.
            while (true)
            {
                RefreshTextTime();
                yield return new WaitForSeconds(1f);
                if (ManagerSave.Player.LotteryNeedUpdate)
                {
                    bool wait = true;
                    ManagerMain.GameMain.CheckMapEventLottery( () =>
                    {
                        OnLotterUpdated();
                        wait = false;
                    });
                    while (wait)
                    {
                        yield return new WaitForEndOfFrame();
                    }
                }
            }
        }

        /// <summary>
        /// Close the panel
        /// </summary>
        /// <param name="inCallback"></param>
        private void OnClosePanel(Action inCallback = null)
        {
            // In the event scene the manager's busy flag is cleared before closing. This relies on
            // EventManager having been found.
            if (SceneHelper.CheckScene(E_Scene.MainEvent))
                EventManager._bEventManagerIsBusy = false;
            ClosePanel(inCallback);
        }

        public void OnButtonGoToBaseClicked()
        {
            GoToBase();
        }
    }
}
