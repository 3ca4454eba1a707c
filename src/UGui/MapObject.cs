/*
 * Drives a single place icon on the world map. The Active setter switches the button, sprite, text
 * background, animated images and particles together. Awake builds EventGroup from game data, or
 * from EventGroupCache as a fallback, and adds the library's groups to the school icon. It then
 * strips events that are already done and drops groups left empty. Refresh hides the hints, waits
 * until the end of the frame, then recomputes the lottery count, the event hint icon and the name.
 * Because CheckShowHint only shows a hint while _active is set, Active should be assigned before
 * Refresh runs.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;
using Util;

namespace UGui
{
    /// <summary>
    /// Pairs a map's event id with its event groups, as returned by GameData.GetMapEventGroupData.
    /// </summary>
    [Serializable]
    public class MapEventGroupData
    {
        public string EventId;
        public List<EventGroupData> EventGroupDatas;
    }
    [Serializable]
    public class EventGroupData
    {
        public string Name;
        public List<string> EventIDs;
        public int CurEventIndex;
    }

    public class MapObject : MonoBehaviour
    {
        #region Const

        /// <summary>
        /// Prefix for the localized name shown when GetMap finds no data for this Id.
        /// </summary>
        public const string LocalizeKey = "Map_Title_";

        /// <summary>
        /// The school icon also carries the library's event groups, and MapPanel puts Velnefen on
        /// it while the library scene is open.
        /// </summary>
        public const int SchoolMapId = 20006;

        public const int LibraryMapId = 20010;

        #endregion
        public string Id;
        public Sprite SpriteActive;
        public Sprite SpriteDeactive;
        public Button ButtonObject;
        public Image ImageObject;
        public Image ImageTextBg;
        public Text TextObject;
        public GameObject Hint;
        public List<EventGroupData> EventGroup;
        public bool bHint;
        public EnumIcon HintTypeIcon;
        public Image RewardHintImage;
        public Text RewardHintText;

        private bool _active;
        public bool Active
        {
            get
            {
                return _active;
            }
            set
            {
                // The backing field is written first, because CheckShowHint later reads _active
                // directly.
                _active = value;
                UIHelper.SetInteractable(ButtonObject, _active);
                UIHelper.SetSprite(ImageObject, _active ? SpriteActive : SpriteDeactive);
                UIHelper.SetActive(ImageTextBg, _active);

                // Entries in AniImageList may be null and are skipped; the list itself must be
                // assigned.
                foreach (Image togameImage in AniImageList)
                {
                    if (togameImage != null)
                        UIHelper.SetActive(togameImage, _active);
                }

                // _parlist stays null until Awake has run, so setting Active earlier skips the
                // particles.
                if (_parlist != null)
                {
                    foreach (ParticleSystem particle in _parlist)
                    {
                        UIHelper.SetActive(particle, _active);
                    }
                }
            }
        }

        private ParticleSystem[] _parlist;

        public List<Image> AniImageList;
        void Awake()
        {
            // Serialized groups are discarded here, so the data always comes from game data or the
            // cache.
            EventGroup = new List<EventGroupData>();
            int id;
            bool tempCheck = int.TryParse(Id, out id);
            // Loading needs an Id that parses as an integer and that also appears in dMap. An Id
            // such as "Base" fails the parse and keeps an empty list.
            if (EventGroup.Count == 0 && tempCheck && CheckMapEventData())
            {                
                MapEventGroupData oMapEventGroupData = ManagerData.GameData.GetMapEventGroupData(Id);
                // Map event data from the game data wins. EventGroupCache is only used when none
                // exists, and it may load a prefab.
                EventGroup = (oMapEventGroupData != null) ? oMapEventGroupData.EventGroupDatas : EventGroupCache.GetData(Id);
            }

            if (tempCheck && id == SchoolMapId && EventGroup != null)
            {
                MapEventGroupData oMapEventGroupData = ManagerData.GameData.GetMapEventGroupData(LibraryMapId.ToString());
                var oDatas = (oMapEventGroupData != null) ? oMapEventGroupData.EventGroupDatas : EventGroupCache.GetData(LibraryMapId.ToString());
                if (oDatas != null)
                {
                    // A copy takes the library's groups, so the shared list of the school's map
                    // data or cache entry does not grow with each rebuild.
                    EventGroup = new List<EventGroupData>(EventGroup);
                    EventGroup.AddRange(oDatas);
                }
            }

            _parlist = GetComponentsInChildren<ParticleSystem>();
            foreach (EventGroupData oData in EventGroup)
            {
                // Done ids are gathered first and removed afterwards, because removing while
                // indexing forward would skip the entry after each removal.
                var tobeRemove = new List<string>();
                for (int i = 0; i < oData.EventIDs.Count; i++)
                {
                    int eventID;
                    // Ids that do not parse as integers are never treated as done, so they stay in
                    // the group.
                    if (int.TryParse(oData.EventIDs[i], out eventID) && EventHelper.CheckEventHasDone(eventID))
                    {
                        tobeRemove.Add(oData.EventIDs[i]);
                    }                    
                }
                for (int i = 0; i < tobeRemove.Count; i++)
                {
                    oData.EventIDs.Remove(tobeRemove[i]);
                }
                
            }
            // Groups left with no events are removed.
            EventGroup.RemoveAll(x => x.EventIDs.Count == 0);
        }

        /// <summary>
        /// Compares each map Id's string form with Id. Example: map 20006 matches "20006", but
        /// would not match "020006".
        /// </summary>
        private bool CheckMapEventData()
        {
            foreach (var map in ManagerData.GameData.dMap)
            {
                if (map.Id.ToString().Equals(Id))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Chooses one hint icon across all groups. A battle or locked event gives Warning and
        /// stops the loop. A Reciprocation event overrides any earlier choice. A mission-type event
        /// only sets MissionIntroduction when nothing has been chosen yet. Example: a mission group
        /// followed by a reciprocation group gives Reciprocation.
        /// </summary>
        public void CheckShowHint()
        {
            if (ButtonObject == null || !ButtonObject.IsInteractable())
            {
                this.bHint = false;
                return;
            }
            int nHint = -1;
            foreach (EventGroupData data in EventGroup)
            {
                // Runs before the current event is read, so the lookup sees whatever this call
                // updates on the group.
                EventHelper.CheckPrerequisites(data);
                baseEvent ev = ManagerData.GameData.GetEvent(int.Parse(data.EventIDs[data.CurEventIndex]));
                // An event id of 0 means no event was found and the group is skipped.
                if (ev.ID == 0)
                {
                    continue;
                }

                if (EventHelper.CheckEventHasDone(ev.ID))
                {
                    continue;
                }

                if (!EventHelper.CheckEventPreCondition(ev))
                {
                    continue;
                }

                if (ev.Kind == E_EventKind.Battle || ev.LockEventStatus.Equals("1"))
                {
                    nHint = EnumIcon.Warning;
                    
                    break;
                }
                else
                {
                    if (ev.Kind == E_EventKind.Reciprocation)
                    {
                        nHint = EnumIcon.Reciprocation;
                    }
                    else if (nHint == -1)
                    {
                        // Activity events count only when they are not daily.
                        if (ev.Kind == E_EventKind.MixMission || (ev.Kind == E_EventKind.Activity && ev.bDailyEvent == false) || ev.Kind == E_EventKind.UpdateMissionStep)
                        {
                            nHint = EnumIcon.MissionIntroduction;
                        }
                    }
                }

            }

            // No hint is shown while the icon is inactive, even if an event qualifies.
            if (nHint != -1 && _active)
            {
                this.bHint = true;
                UIHelper.SetEnum(HintTypeIcon, nHint);
                // Set to native size because each hint icon can have a different size.
                HintTypeIcon.MyImage.SetNativeSize();
            }
            else
                this.bHint = false;
        }

        /// <summary>
        /// Refresh lottery reward hint
        /// </summary>
        public void RefreshLotteryHint()
        {
            if (ButtonObject == null || !ButtonObject.IsInteractable())
            {
                UIHelper.SetActive(RewardHintImage, false);
                return;
            }

            var info = ManagerSave.Player.GetEventLotteryInfo(Id);
            if (info == null)
            {
                UIHelper.SetActive(RewardHintImage, false);
            }
            else
            {
                // The badge hides once every lottery reward has been taken. Otherwise the text
                // shows how many remain; for example max 3 with 1 taken shows "2".
                UIHelper.SetActive(RewardHintImage, info.CurrentGotEventLottery == info.MaxEventLottery ? false : true);
                UIHelper.SetText(RewardHintText, (info.MaxEventLottery - info.CurrentGotEventLottery).ToString());
            }
        }

        /// <summary>
        /// Refresh hint and text
        /// </summary>
        public void Refresh()
        {
            // Both hints are hidden at once, and the coroutine shows them again once they have
            // been recomputed. StartCoroutine needs this GameObject to be active.
            UIHelper.SetActive(RewardHintImage, false);
            UIHelper.SetActive(Hint, false);
            StartCoroutine(ProcessRefresh());
        }

        IEnumerator ProcessRefresh()
        {
            yield return new WaitForEndOfFrame();
            RefreshLotteryHint();
                        
            CheckShowHint();
            // The Hint object follows the bHint value that CheckShowHint has just set.
            UIHelper.SetActive(Hint, bHint);

            RefreshText();
        }

        /// <summary>
        /// Refresh map name text
        /// </summary>
        public void RefreshText()
        {
            baseMap data = ManagerData.GameData.GetMap(Id);
            // The map's Location is used when the map data exists; otherwise the localized
            // "Map_Title_" + Id is used.
            UIHelper.SetText(TextObject, data != null ? data.Location : LocalizeManager.Instance.GetMessage(LocalizeKey + Id));
        }
    }
}
