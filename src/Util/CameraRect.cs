using UnityEngine;
using UnityEngine.UI;

namespace Util
{
    /// <summary>
    /// Sets the camera viewport so the reference resolution keeps its aspect, adding bars top and
    /// bottom or at the sides.
    /// </summary>
    public class CameraRect : MonoBehaviour
    {
        public enum EOrientaion
        {
            Portrait,
            Landscape
        }

        public EOrientaion Orientaion;

        //参考解析度
        public Vector2 Resolution;

        private Camera _camera;

        public bool UpdownBalck { get; protected set; }

        public float StandardRate
        {
            get { return Resolution.x/Resolution.y; }
        }

        private void Awake()
        {
            _camera = gameObject.GetComponent<Camera>();
            float deviceRate = (float)Screen.width/Screen.height;
            // True means bars above and below; in either orientation this happens when the device
            // is narrower than or equal to the reference aspect.
            UpdownBalck = deviceRate <= StandardRate;
            // Four extra reference pixels are added to the width only when side bars are used,
            // slightly narrowing the viewport.
            float currentWidth = Screen.width/((Resolution.x + (UpdownBalck ? 0 : 4)));
            float currentHeight = Screen.height/Resolution.y;
            float normalizedWidth = UpdownBalck ? currentWidth/currentHeight : currentHeight/currentWidth;
            // Centres the viewport by splitting the leftover fraction equally on both sides.
            float x = (1.0f - normalizedWidth)/2.0f;
            Rect rect = UpdownBalck ? new Rect(0, x, 1.0f, normalizedWidth) : new Rect(x, 0, normalizedWidth, 1.0f);
            _camera.rect = rect;
        }

        private void Start()
        {
            CanvasScaler[] cs = FindObjectsOfType<CanvasScaler>();
            if (cs == null) return;
            foreach (CanvasScaler c in cs)
            {
                // Matches canvases to width when bars are top and bottom, otherwise to height,
                // following the fitted axis.
                c.matchWidthOrHeight = UpdownBalck ? 0 : 1;
            }
        }
    }
}
