using UnityEngine;
using System.Collections.Generic;

namespace Util
{
    /// <summary>
    /// Drives the shared scroll offset for every BackgroundController among its children; the most
    /// recently awakened instance backs the static OffsetValue.
    /// </summary>
    public class Background : MonoBehaviour
    {
        static Background _stInstance;

        public List<BackgroundController> BgCtrlList;

        [Tooltip("移動速度")]
        public float Speed;
        public float Offset;

        public static float OffsetValue
        {
            // Reads as 0 and ignores writes while no instance is alive.
            get { return _stInstance != null ? _stInstance.Offset : 0; }
            set { if (_stInstance != null) _stInstance.Offset = value; }
        }

        void Awake()
        {
            _stInstance = this;
            BgCtrlList = new List<BackgroundController>(GetComponentsInChildren<BackgroundController>());
        }

        // Use this for initialization
        void Start()
        {
        }

        // Update is called once per frame
        void LateUpdate()
        {
            if (BgCtrlList == null) return;
            // Offset grows without bound; each controller wraps it by its own sprite width.
            Offset += Speed * Time.deltaTime;
            for (int i = 0; i < BgCtrlList.Count; i++)
            {
                BackgroundController obj = BgCtrlList[i];
                if (obj == null) continue;
                obj.Offset = Offset;
            }
        }

        void OnDestroy()
        {
            if (_stInstance == this) _stInstance = null;
        }



    }
}
