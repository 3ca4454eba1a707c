/*
 * Entry page for guild creation. Refresh works out whether the guild feature is unlocked, then
 * sets the create button, the lock and unlock groups, the description state and the background
 * sprite to match. The create button opens GuildCreatePanel, so the button only becomes usable
 * after Refresh has run.
 */
using System;
using Util;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UGui;
using ZalviMex.NetworkData;

namespace ZalviMex
{
    public class GuildCreatePage : MonoBehaviour
    {
        public const string LockockChapterBgId = "101051";
        public const string UnlockChapterBgId = "104021";

        public int UnlockEventId;
        public bool DebugUnlock = false;

        public Button ButtonCreate;
        public GameObject LockGroup;
        public GameObject UnlockGroup;

        public Image BackgroundImage;

        public Text DescriptionText;
        public EnumText EnumDescription;

        private bool IsUnlocked;

        public void Refresh()
        {
            // A table id above zero overrides the inspector value. Zero or a negative result keeps
            // the serialized UnlockEventId.
            var eventId = EventLockerTableData.GetEventId("EventLockGuild");
            UnlockEventId = eventId > 0 ? eventId : UnlockEventId;

            // DebugUnlock forces the unlocked state whatever the saved flag says.
            IsUnlocked = ManagerSave.Flags.ChcekEvent(UnlockEventId) || DebugUnlock;

            UIHelper.SetInteractable(ButtonCreate, IsUnlocked);
            UIHelper.SetActive(LockGroup, !IsUnlocked);
            UIHelper.SetActive(UnlockGroup, IsUnlocked);

            // Description state 1 is the unlocked text and 0 the locked one.
            UIHelper.SetEnum(EnumDescription, IsUnlocked ? 1 : 0);

            ManagerBundle.GameBundle.GetSpriteAsync(IsUnlocked ? UnlockChapterBgId : LockockChapterBgId, E_BundleKind.Chapters, BackgroundImage);
        }

        
        public void OnButtonCreateClicked()
        {
            UIAudioHelper.Play(UGui.eAudioType.Enter);

            UGui.CanvasControl.Instance.ShowPanel<GuildCreatePanel>(GuildCreatePanel.Name);
        }
    }
}
