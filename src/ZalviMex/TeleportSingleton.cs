/*
 * Holds teleport state for an event scene. Teleports register in a list looked up by id, and
 * SaveEntryInfo records the root entry the player came through. LoadTeleportInfo and LoadEntryInfo
 * move the character, the Choko character and the main camera into a teleport area or back out.
 * While inside, the save methods write SaveData to PlayerPrefs as JSON under TeleportPref, and
 * LoadLocalCache reads it back, deletes it and re-enters the saved teleport. Leaving through
 * LoadEntryInfo also counts toward FatVelnefenProgram's threshold and clears the cache.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ZalviMex;

namespace ZalviMex
{
    public class TeleportSingleton : Singleton<TeleportSingleton>
    {
        public const string TeleportPref = "TeleportCache";
        public Vector3 VelnefenDefaultPos = new Vector3(0, -1.6f, 23);
        public float VelnefenDefaultScale = 1.1f;
        public Vector3 CameraDefaultPos = new Vector3(0, 2.8f, -3.5f);
        public Vector2 CameraDefaultRange = new Vector2(-31, 31);

        protected TeleportSingleton()
        {
        }

        // Instance member fields

        protected List<EventTeleport> mTeleportList;
        protected EventTeleport mTeleportEvent;

        protected GameObject VelnefenObject;
        protected GameObject ChokoObject;

        /// <summary>
        /// The list is created on first access, so the add, remove and lookup methods never see a
        /// null list.
        /// </summary>
        protected List<EventTeleport> TeleportList
        {
            get
            {
                if (mTeleportList == null)
                {
                    mTeleportList = new List<EventTeleport>();
                }
                return mTeleportList;
            }
        }

        public EventTeleport GetEventTeleport()
        {
            return mTeleportEvent;
        }

        //Auto Save Data.
        protected TeleportSaveData mSaveData;

        // Getters & Setters

        public EventTeleport.eTeleportType SaveType
        {
            get
            {
                // Stored in SaveData as the int value of eTeleportType.
                return (EventTeleport.eTeleportType)this.SaveData.TeleportType;
            }

            protected set
            {
                this.SaveData.TeleportType = (int)value;
            }
        }

        public TeleportSaveData SaveData
        {
            get
            {
                // SaveData is created lazily, so reading it never gives null. Assigning null makes
                // the next read create a fresh empty record.
                return mSaveData ?? (mSaveData = new TeleportSaveData());
            }

            set
            {
                mSaveData = value;
            }
        }

        /// <summary>
        /// Serialized with JsonUtility, which writes these public fields.
        /// </summary>
        public class TeleportSaveData
        {
            public int TeleportID;
            public int TeleportType;
            public string MapId;
        }

        // Instance member methods

        public void AddTeleport(EventTeleport inEntry)
        {
            TeleportList.Add(inEntry);
        }

        public void RemoveTeleport(EventTeleport inEntry)
        {
            TeleportList.Remove(inEntry);
        }

        public void ClearTeleport()
        {
            TeleportList.Clear();
        }

        /// <summary>
        /// get teleport by id
        /// </summary>
        public EventTeleport GetTeleport(int inID)
        {
            // Returns the first match, or null when no registered teleport has that id.
            return TeleportList.Find(x => x.TeleportId == inID);
        }

        public List<EventTeleport> GetIndoorTeleport()
        {
            // Returns only entries whose type is Teleport.
            return TeleportList.FindAll(x => x.Type == EventTeleport.eTeleportType.Teleport);
        }

        public bool InTeleportArea
        {
            get
            {
                return mTeleportEvent != null && mTeleportEvent.Type == EventTeleport.eTeleportType.Teleport;
            }
        }

        /// <summary>
        /// Event Transfer
        /// </summary>
        public void SaveEntryInfo(EventTeleport inTeleport)
        {
            // Only root entries are recorded; other teleports leave mTeleportEvent and SaveData
            // unchanged. Nothing is written to PlayerPrefs here.
            if (inTeleport == null || !inTeleport.IsRootEntry) return;
            mTeleportEvent = inTeleport;

            // Save Panel Information
            SaveData.TeleportID = mTeleportEvent.TeleportId;
            SaveData.TeleportType = (int)mTeleportEvent.Type;
            SaveData.MapId = mTeleportEvent.MapId;
        }

        public void SaveTeleportId(int inId)
        {
            // Negative ids are ignored, but zero is accepted. Unlike SaveLocalCache, this writes
            // the whole SaveData to PlayerPrefs at once, whatever the current event's type.
            if (inId < 0) return;
            SaveData.TeleportID = inId;

            // Save Cache
            PlayerPrefs.SetString(TeleportPref, JsonUtility.ToJson(SaveData));
        }

        /// <summary>
        /// Event Return
        /// </summary>
        public void LoadEntryInfo()
        {
            Vector3 pos = VelnefenDefaultPos;
            // Adjust player position near to up/down elevator
            pos.x = mTeleportEvent.transform.position.x;
            Vector3 posChoko = pos;
            // The Choko character stands 2 units further from the centre. At x = 5 it goes to 7,
            // at x = -3 to -5, and at x = 0 to -2.
            posChoko.x += pos.x > 0 ? 2 : -2;
            GameObject velnefen = GetEventCharacter();
            if (velnefen != null)
            {
                velnefen.transform.position = pos;
                velnefen.transform.localScale = VelnefenDefaultScale * Vector3.one;
                var ec = velnefen.GetComponent<EventCharacter>();
                if (ec != null)
                {
                    // EventCharacter's _tranScale is kept equal to the new scale.
                    ec._tranScale = VelnefenDefaultScale * Vector3.one;
                }

                FatVelnefenProgram inst = Util.FrameworkManager.GetFramework<FatVelnefenProgram>();
                if (inst != null)
                {
                    //Check the stack finished or not
                    inst.CheckThreshold(mTeleportEvent);
                    // The event being left is counted before the flag is read, so the exit that
                    // reaches the threshold already swaps the look.
                    if (inst.CheckProgramEnable)
                    {
                        FatVelnefenLoader fat = velnefen.GetComponent<FatVelnefenLoader>();
                        if (fat != null)
                        {
                            fat.TryLoadFatVelnefen();
                        }
                    }
                }
            }
            GameObject choko = GetEventChokoCharacter();
            if (choko != null)
            {
                choko.transform.position = posChoko;
            }

            Vector3 cameraPos = CameraDefaultPos;
            // With the default range, an event at x = 40 puts the camera at x = 31, while one at x
            // = 10 keeps the camera at x = 10.
            cameraPos.x = Mathf.Clamp(mTeleportEvent.transform.position.x, CameraDefaultRange.x, CameraDefaultRange.y);
            Camera.main.transform.position = cameraPos;

            SetControlRange(CameraDefaultRange);

            // Reset Teleport Event: out of the area, no cache to restore
            mTeleportEvent = null;
            DeleteLocalCache();
        }

        /// <summary>
        /// Teleport Transfer
        /// </summary>
        public void LoadTeleportInfo(EventTeleport inTeleport)
        {
            GameObject velnefen = GetEventCharacter();
            if (velnefen != null)
            {
                // The avatar is placed at AvatarTran when it is set, otherwise at the teleport
                // itself, and it keeps its own z depth.
                Vector3 pos = inTeleport.AvatarTran != null ? inTeleport.AvatarTran.transform.position : inTeleport.transform.position;
                pos.z = velnefen.transform.position.z;
                // When the avatar faces left, the scale x is flipped so the character turns left.
                Vector3 scale = inTeleport.AvatarScale * Vector3.one;
                scale.x *= inTeleport.AvatarLookRight ? 1f : -1f;

                velnefen.transform.position = pos;
                velnefen.transform.localScale = scale;
                var ec = velnefen.GetComponent<EventCharacter>();
                if (ec != null)
                {
                    // The follow offset is zeroed here, while LoadEntryInfo leaves it unchanged.
                    ec.FollowOffsetX = 0;
                    ec._tranScale = inTeleport.AvatarScale * Vector3.one;
                }
            }
            GameObject choko = GetEventChokoCharacter();
            if (velnefen != null && choko != null)
            {
                Vector3 chokoPos = velnefen.transform.position;
                // The Choko character stands 2 units behind the avatar's facing direction, which
                // is to its left when the avatar looks right.
                chokoPos.x += inTeleport.AvatarLookRight ? -2 : 2;
                choko.transform.position = chokoPos;
            }
            if (inTeleport.TeleportTraget != null)
            {
                Vector3 pos = inTeleport.TeleportTraget.position;
                // The camera keeps its own depth and takes only the target's x and y.
                pos.z = Camera.main.transform.position.z;
                Camera.main.transform.position = pos;
            }
            // The scroll limits become the teleport's own range, and LoadEntryInfo later sets
            // CameraDefaultRange again.
            SetControlRange(inTeleport.CameraRange);
        }

        public GameObject GetEventCharacter()
        {
            if (VelnefenObject == null)
            {
                // GameObject.Find returns only active objects. A failed lookup is retried on the
                // next call, because null fails the cache check.
                VelnefenObject = GameObject.Find("EventCharacter");
            }
            return VelnefenObject;
        }

        public GameObject GetEventChokoCharacter()
        {
            if (ChokoObject == null)
            {
                ChokoObject = GameObject.Find("EventCharacterChoko");
            }
            return ChokoObject;
        }

        public void SetControlActive(bool bActive)
        {
            // The control methods do nothing when no EventScrollController exists, and
            // GetControlRange then returns zero.
            if (EventScrollController.Controller == null) return;
            EventScrollController.Controller.CanDrag = bActive;
        }

        public void SetControlRange(Vector2 inVec2)
        {
            if (EventScrollController.Controller == null) return;
            EventScrollController.Controller.LeftLimit = inVec2.x;
            EventScrollController.Controller.RightLimit = inVec2.y;
        }

        public Vector2 GetControlRange()
        {
            if (EventScrollController.Controller == null) return Vector2.zero;
            return new Vector2(EventScrollController.Controller.LeftLimit, EventScrollController.Controller.RightLimit);
        }

        #region Local Cache
        public void SaveLocalCache()
        {
            // Writes nothing at a root entry or outside any area; only a Teleport-type event is
            // cached.
            if (mTeleportEvent == null) return;
            if (mTeleportEvent.Type != EventTeleport.eTeleportType.Teleport) return;

            // Save Cache
            PlayerPrefs.SetString(TeleportPref, JsonUtility.ToJson(SaveData));
        }

        public void LoadLocalCache()
        {
            if (!PlayerPrefs.HasKey(TeleportPref)) return;

            // The cached copy replaces SaveData before the key is deleted, so a failed load is not
            // retried on the next start.
            SaveData = JsonUtility.FromJson<TeleportSaveData>(PlayerPrefs.GetString(TeleportPref));

            // Load Cache
            DeleteLocalCache();

            mTeleportEvent = GetTeleport(SaveData.TeleportID);
            // Teleports must be registered before this runs, or the lookup fails and only a
            // warning is logged.
            if (mTeleportEvent != null)
            {
                LoadTeleportInfo(mTeleportEvent);
                UGui.CanvasControl.Instance.ShowPanel<UGui.EventTeleportPanel>(UGui.EventTeleportPanel.Name);
            }
            else
            {
                Debug.LogWarning("Load teleport cache failed by given id: " + SaveData.TeleportID);
            }
        }

        public void DeleteLocalCache()
        {
            if (PlayerPrefs.HasKey(TeleportPref))
            { 
                PlayerPrefs.DeleteKey(TeleportPref);
            }
        }
        #endregion

    }
}
