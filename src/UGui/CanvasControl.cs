using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace UGui
{
    /// <summary>
    /// Root of the UI panels of the current scene. Panels are prefabs under Resources, made
    /// by ShowPanel as children of this object; the last child is the top panel.
    /// </summary>
    public class CanvasControl : MonoBehaviour
    {
        /// <summary>
        /// Each open panel draws this many sorting orders above the one below it, leaving room
        /// for the particle effects a panel sorts above itself.
        /// </summary>
        private const int PanelSortStep = 10;

        private static CanvasControl _instance;

        /// <summary>
        /// The root canvas the panels are drawn on; its own Canvas when the scene leaves it unset.
        /// </summary>
        public Canvas Canvas;

        /// <summary>
        /// The root canvas's rect, in which canvas positions are measured.
        /// </summary>
        public RectTransform CanvasRect;

        /// <summary>
        /// The sorting order of the top panel after the last ResortingPanel.
        /// </summary>
        public int LastSortOrder { get; private set; }

        /// <summary>
        /// Told the prefab name of each panel that ShowPanel shows.
        /// </summary>
        private Action<string> mOnShowPanel;

        /// <summary>
        /// The scene's CanvasControl; one is made when the scene has none. It is not kept across
        /// scene loads, so its panels go with the scene.
        /// </summary>
        /// <summary>The panels that HidePanel hid, kept for their next ShowPanel.</summary>
        private readonly List<BaseUiPanel> mHiddenPanels = new List<BaseUiPanel>();

        public static CanvasControl Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new GameObject("CanvasControl", typeof(RectTransform)).AddComponent<CanvasControl>();
                }
                return _instance;
            }
        }

        void Awake()
        {
            if (_instance == null)
            {
                _instance = this;
            }
            if (Canvas == null)
            {
                Canvas = GetComponent<Canvas>();
                if (Canvas == null)
                {
                    Canvas = gameObject.AddComponent<Canvas>();
                }
            }
            if (CanvasRect == null)
            {
                CanvasRect = transform as RectTransform;
            }
            if (Canvas.worldCamera == null)
            {
                // The camera the canvas is drawn with, which its callers turn screen points into
                // canvas points with; it is not the scene's main camera.
                GameObject uiCamera = new GameObject("UICamera");
                uiCamera.transform.SetParent(transform, false);
                Canvas.worldCamera = uiCamera.AddComponent<Camera>();
                Canvas.worldCamera.enabled = false;
            }
        }

        void OnDestroy()
        {
            if (_instance == this)
            {
                _instance = null;
            }
        }

        /// <summary>
        /// Opens the panel of type T: the one already open, the one hidden by HidePanel, or a new
        /// one made from the prefab at inPrefabPath. It is brought to the top, the other open panels
        /// and the show-panel listeners are told, then inOnShown gets the panel. Returns null when
        /// the prefab is missing or has no T.
        /// </summary>
        public T ShowPanel<T>(string inPrefabPath, Action<T> inOnShown = null) where T : BaseUiPanel
        {
            T panel = FindPanel<T>();
            if (panel == null)
            {
                panel = mHiddenPanels.OfType<T>().FirstOrDefault(x => x != null);
                mHiddenPanels.Remove(panel);
            }
            bool isNew = panel == null;
            if (isNew)
            {
                GameObject prefab = Resources.Load<GameObject>(inPrefabPath);
                if (prefab == null)
                {
                    Debug.LogError("CanvasControl.ShowPanel: prefab not found: " + inPrefabPath);
                    return null;
                }

                GameObject panelObject = Instantiate(prefab);
                panelObject.name = prefab.name;
                panelObject.transform.SetParent(transform, false);

                panel = panelObject.GetComponent<T>();
                if (panel == null)
                {
                    Debug.LogError("CanvasControl.ShowPanel: " + inPrefabPath + " has no " + typeof(T).Name);
                    Destroy(panelObject);
                    return null;
                }

                // Each panel draws on its own canvas so that ResortingPanel can order it.
                panel.GetPanelCanvas();
            }

            panel.BeforeOpen();
            panel.gameObject.SetActive(true);
            panel.transform.SetAsLastSibling();
            ResortingPanel();
            if (panel.PanelAnimator != null)
            {
                StartCoroutine(AfterOpenAnimation(panel));
            }
            else
            {
                panel.AfterOpen();
            }
            panel.OnTop(isNew);

            // A copy, since a panel may move itself in the hierarchy when told.
            foreach (BaseUiPanel other in GetOpenPanels())
            {
                if (other != panel)
                {
                    other.AfterOtherPanelShow();
                }
            }

            if (mOnShowPanel != null)
            {
                mOnShowPanel(panel.name);
            }
            if (inOnShown != null)
            {
                inOnShown(panel);
            }

            return panel;
        }

        /// <summary>
        /// A panel with an open animation is told AfterOpen once the animation has played, after
        /// the caller of ShowPanel has filled it (the engine stand-in's animations end within the
        /// frame). A panel closed meanwhile is not told.
        /// </summary>
        private System.Collections.IEnumerator AfterOpenAnimation(BaseUiPanel inPanel)
        {
            yield return null;
            if (inPanel != null && inPanel.gameObject.activeInHierarchy)
            {
                inPanel.AfterOpen();
            }
        }

        /// <summary>
        /// The open panel of type T, the topmost one if there are several, or null.
        /// </summary>
        public T FindPanel<T>() where T : BaseUiPanel
        {
            for (int i = transform.childCount - 1; i >= 0; i--)
            {
                Transform child = transform.GetChild(i);
                if (!child.gameObject.activeSelf)
                {
                    continue;
                }
                T panel = child.GetComponent<T>();
                if (panel != null)
                {
                    return panel;
                }
            }
            return null;
        }

        /// <summary>
        /// Hides the open panel of type T, if there is one: it is kept as it is, and the next
        /// ShowPanel of T shows it again; inCallback runs after it is hidden.
        /// </summary>
        public void HidePanel<T>(Action inCallback = null) where T : BaseUiPanel
        {
            T panel = FindPanel<T>();
            if (panel != null)
            {
                panel.gameObject.SetActive(false);
                mHiddenPanels.RemoveAll(x => x == null);
                mHiddenPanels.Add(panel);
                ResortingPanel();
                if (inCallback != null)
                {
                    inCallback();
                }
            }
        }

        /// <summary>
        /// The open panel drawn on top, or null.
        /// </summary>
        public BaseUiPanel GetTopPanel()
        {
            List<BaseUiPanel> panels = GetOpenPanels();
            return panels.Count > 0 ? panels[panels.Count - 1] : null;
        }

        /// <summary>
        /// Gives the open panels rising sorting orders in their child order, so the last child
        /// draws on top: each panel sorts itself after the orders the one below it used.
        /// </summary>
        public void ResortingPanel()
        {
            int order = 0;
            foreach (BaseUiPanel panel in GetOpenPanels())
            {
                order = panel.Resort(order + PanelSortStep);
            }
            LastSortOrder = order;
        }

        /// <summary>
        /// inCallback is told the name of each panel shown from now on.
        /// </summary>
        public void RegisterOnShowPanelNotify(Action<string> inCallback)
        {
            mOnShowPanel -= inCallback;
            mOnShowPanel += inCallback;
        }

        public void UnRegisterOnShowPanelNotify(Action<string> inCallback)
        {
            mOnShowPanel -= inCallback;
        }

        /// <summary>
        /// Before a scene change: hides the open panels, so that none of them reacts while the
        /// scene goes (the panels go with the scene).
        /// </summary>
        public void DoPanelCache()
        {
            foreach (BaseUiPanel panel in GetOpenPanels())
            {
                panel.gameObject.SetActive(false);
            }
            LastSortOrder = 0;
        }

        /// <summary>
        /// A world position seen by inCamera, as a position in the root canvas's rect.
        /// </summary>
        public Vector2 WorldToCanvasPoint(Camera inCamera, Vector3 inWorldPosition)
        {
            Vector3 screenPoint = inCamera.WorldToScreenPoint(inWorldPosition);
            Vector2 localPoint;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(CanvasRect, screenPoint, inCamera, out localPoint);
            return localPoint;
        }

        /// <summary>
        /// Puts the particle renderers under inObject on inCanvas's layer and sorting layer,
        /// inOrderOffset orders above the canvas, so they draw over that panel.
        /// </summary>
        public static void ParticleRendererResort(GameObject inObject, Canvas inCanvas, int inOrderOffset = 1)
        {
            if (inCanvas == null)
            {
                return;
            }
            ParticleRendererResort(inObject, inCanvas.gameObject.layer, inCanvas.sortingLayerName, inCanvas.sortingOrder + inOrderOffset);
        }

        /// <summary>
        /// Puts the particle renderers under inObject on layer inLayer and sorting layer
        /// inSortingLayerName at order inSortingOrder (without one, they keep their orders).
        /// </summary>
        public static void ParticleRendererResort(GameObject inObject, int inLayer, string inSortingLayerName, int? inSortingOrder = null)
        {
            if (inObject == null)
            {
                return;
            }

            foreach (ParticleSystem particle in inObject.GetComponentsInChildren<ParticleSystem>(true))
            {
                Renderer renderer = particle.GetComponent<Renderer>();
                if (renderer == null)
                {
                    continue;
                }
                renderer.gameObject.layer = inLayer;
                renderer.sortingLayerName = inSortingLayerName;
                if (inSortingOrder.HasValue)
                {
                    renderer.sortingOrder = inSortingOrder.Value;
                }
            }
        }

        /// <summary>
        /// The active panels, bottom to top.
        /// </summary>
        private List<BaseUiPanel> GetOpenPanels()
        {
            List<BaseUiPanel> panels = new List<BaseUiPanel>();
            for (int i = 0; i < transform.childCount; i++)
            {
                Transform child = transform.GetChild(i);
                if (!child.gameObject.activeSelf)
                {
                    continue;
                }
                BaseUiPanel panel = child.GetComponent<BaseUiPanel>();
                if (panel != null)
                {
                    panels.Add(panel);
                }
            }
            return panels;
        }
    }
}
