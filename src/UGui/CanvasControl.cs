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
        /// The scene's CanvasControl; one is made when the scene has none. It is not kept across
        /// scene loads, so its panels go with the scene.
        /// </summary>
        public static CanvasControl Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new GameObject("CanvasControl").AddComponent<CanvasControl>();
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
        }

        void OnDestroy()
        {
            if (_instance == this)
            {
                _instance = null;
            }
        }

        /// <summary>
        /// Opens the panel of type T: the one already open, or a new one made from the prefab at
        /// inPrefabPath. It is brought to the top, and the other open panels are told.
        /// Returns null when the prefab is missing or has no T.
        /// </summary>
        public T ShowPanel<T>(string inPrefabPath) where T : BaseUiPanel
        {
            T panel = FindPanel<T>();
            if (panel == null)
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
                if (panelObject.GetComponent<Canvas>() == null)
                {
                    panelObject.AddComponent<Canvas>();
                }
            }

            panel.BeforeOpen();
            panel.gameObject.SetActive(true);
            panel.transform.SetAsLastSibling();
            ResortingPanel();
            panel.AfterOpen();

            // A copy, since a panel may move itself in the hierarchy when told.
            foreach (BaseUiPanel other in GetOpenPanels())
            {
                if (other != panel)
                {
                    other.AfterOtherPanelShow();
                }
            }

            return panel;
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
        /// Closes the open panel of type T, if there is one.
        /// </summary>
        public void HidePanel<T>() where T : BaseUiPanel
        {
            T panel = FindPanel<T>();
            if (panel != null)
            {
                panel.ClosePanel();
            }
        }

        /// <summary>
        /// Gives the open panels rising sorting orders in their child order, so the last child
        /// draws on top.
        /// </summary>
        public void ResortingPanel()
        {
            int order = 0;
            foreach (BaseUiPanel panel in GetOpenPanels())
            {
                order += PanelSortStep;
                Canvas canvas = panel.GetComponent<Canvas>();
                if (canvas != null)
                {
                    canvas.overrideSorting = true;
                    canvas.sortingOrder = order;
                }
            }
        }

        /// <summary>
        /// Puts the particle renderers under inObject on inCanvas's layer and sorting layer,
        /// inOrderOffset orders above the canvas, so they draw over that panel.
        /// </summary>
        public static void ParticleRendererResort(GameObject inObject, Canvas inCanvas, int inOrderOffset = 1)
        {
            if (inObject == null || inCanvas == null)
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
                renderer.gameObject.layer = inCanvas.gameObject.layer;
                renderer.sortingLayerName = inCanvas.sortingLayerName;
                renderer.sortingOrder = inCanvas.sortingOrder + inOrderOffset;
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
