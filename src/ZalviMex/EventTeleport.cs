using UnityEngine;

namespace ZalviMex
{
    /// <summary>
    /// A teleport placed on an event map: a door inside the map (Teleport) or an exit to another
    /// map (ChangeMap). It is known to TeleportSingleton while it exists.
    /// </summary>
    public class EventTeleport : MonoBehaviour
    {
        public enum eTeleportType
        {
            Teleport,
            ChangeMap,
        }

        public int TeleportId;
        public eTeleportType Type;

        /// <summary>Only a root entry is recorded as the area the player entered.</summary>
        public bool IsRootEntry;

        /// <summary>The map that ChangeMap goes to.</summary>
        public string MapId;

        /// <summary>Message key of the exit question; empty for the panel's default.</summary>
        public string TeleportMessage;

        /// <summary>Message key of the place name shown on entering; empty for the map's own.</summary>
        public string LocalizeMapName;

        /// <summary>Where the camera goes, and the camera's x range around it.</summary>
        public Transform TeleportTraget;
        public Vector2 CameraRange;

        /// <summary>Where the player's character stands after the teleport, its facing and scale.</summary>
        public Transform AvatarTran;
        public bool AvatarLookRight = true;
        public float AvatarScale = 1f;

        void Awake()
        {
            TeleportSingleton.Instance.AddTeleport(this);
        }

        void OnDestroy()
        {
            TeleportSingleton.Instance.RemoveTeleport(this);
        }

        /// <summary>
        /// The player's tap on the entry (NGUI's click message), while no event runs. A door
        /// (Teleport) takes the player's characters and the camera into its area behind a fade,
        /// keeps the area in the TeleportCache pref and shows EventTeleportPanel, whose exit brings
        /// them back out; an exit to another map (ChangeMap) shows EventTeleportPanel, whose exit
        /// changes the map.
        /// </summary>
        public void OnClick()
        {
            if (EventManager.Manager != null && EventManager.Manager.CheckHasEventObjectActioning())
            {
                return;
            }

            TeleportSingleton teleport = TeleportSingleton.Instance;
            teleport.SaveEntryInfo(this);
            if (Type == eTeleportType.ChangeMap)
            {
                UGui.CanvasControl.Instance.ShowPanel<UGui.EventTeleportPanel>(UGui.EventTeleportPanel.Name);
                return;
            }

            teleport.SetControlActive(false);
            System.Action enter = () =>
            {
                teleport.LoadTeleportInfo(this);
                teleport.SaveLocalCache();
            };
            System.Action entered = () =>
            {
                teleport.SetControlActive(true);
                UGui.CanvasControl.Instance.ShowPanel<UGui.EventTeleportPanel>(UGui.EventTeleportPanel.Name);
            };
            UGui.FullScreenPanel fade = UGui.CanvasControl.Instance.ShowPanel<UGui.FullScreenPanel>("UGuiPrefabs/FullScreenPanel");
            if (fade != null)
            {
                fade.Play(0.5f, enter, entered);
            }
            else
            {
                enter();
                entered();
            }
        }
    }
}
