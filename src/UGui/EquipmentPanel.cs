/*
 * Panel where the player chooses the equipment one character wears. Refresh clones the character
 * and deep-clones its allowed equipment, so icon clicks change only these copies: the copy's
 * EquipUUID and each copied item's CharacterID. Confirm compares the copy's EquipUUID with
 * OldEquipUUID, sends an equip or unequip request when they differ, and closes after the reply is
 * applied to the save data. Closing without confirming drops the copies unchanged.
 */
using ZalviMex;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    public class EquipmentPanel : BaseUiPanel
    {

        public const string Name = "UGuiPrefabs/EquipmentPanel";

        public GeneralIcon InfoIcon;
        public GeneralIconListUI GeneralIconListUi;
        public CharacterInfoUI CharacterInfoUi;

        public SortUI SortUi;

        public Text TextCarryMax;

        /// <summary>
        /// Caller-set callback that OnClosePanel runs before ClosePanel, on both the confirm and
        /// close paths.
        /// </summary>
        public Action OnCloseCallback;

        public EquipmentIcon EquipedIcon { get; private set; }

        public unitCharacter TempCharacter { get; protected set; }

        public List<GeneralIcon> Icons {
            get { return GeneralIconListUi.Icons; }
        }

        public List<unitEquip> Equips {
            get; protected set;
        }

        /// <summary>
        /// Taken at Refresh only when a character is given; confirm compares against it to see if
        /// anything changed.
        /// </summary>
        public string OldEquipUUID { get; protected set; }

        public GeneralIcon FocusIcon {
            get { return GeneralIconListUi.FocusIcon; }
            set { GeneralIconListUi.FocusIcon = value; }
        }

        public void Refresh(unitCharacter inCharacter)
        {
            // Works on a clone, so temporary choices do not touch the saved character until the
            // server confirms them.
            TempCharacter = inCharacter == null ? null : inCharacter.Clone();

            var allowEquips = TempCharacter == null ? new List<unitEquip>() : TempCharacter.GetAllowEquips();
            // Cloned items keep CharacterID edits from DoTempEquipOn and DoTempEquipOff local to
            // this panel.
            Equips = DeepCloneEquips(allowEquips);

            if (TempCharacter != null)
            {
                OldEquipUUID = TempCharacter.EquipUUID;
            }

            SortUi.Initial(ESortType.SortEquip);

            SortUi.OnSortCallback = OnSortButtonClicked;
            SortUi.gameObject.SetActive(true);

            GeneralIconListUi.Refresh(Equips);
            GeneralIconListUi.Sort<unitEquip>(SortUi.CurrentOption, SortUi.SortDir);

            foreach (var icon in Icons)
            {
                // Marks the icons whose equipment is worn by this character.
                icon.Selected = icon.EquipData.CharacterID == TempCharacter.DataID;
            }

            // The sort control is shown only when there is at least one item to list.
            UIHelper.SetActive(SortUi, Equips.Count > 0);
            InfoIcon.Refresh(TempCharacter == null ? null : TempCharacter.Equip);
            CharacterInfoUi.Refresh(TempCharacter, true);
        }

        /// <summary>
        /// Returns null for a null source and an empty list for an empty one; otherwise a new list
        /// holding Clone() of each item.
        /// </summary>
        public List<unitEquip> DeepCloneEquips(List<unitEquip> inSource)
        {
            if (inSource == null)
                return null;

            List<unitEquip> ret = new List<unitEquip>();
            foreach (var equip in inSource)
            {
                ret.Add(equip.Clone());
            }
            return ret;
        }

        protected void OnSortButtonClicked(SortOption inSortOption, ESortDirection inSortDir)
        {
            UIAudioHelper.Play(eAudioType.Enter);
            GeneralIconListUi.Sort<unitEquip>(inSortOption, inSortDir);
        }

        /// <summary>
        /// An unchanged choice just closes. Otherwise the copy's IsEquiped picks the request: old
        /// "A" and new "B" sends an equip, and "A" with nothing sends an unequip.
        /// </summary>
        public void OnButtonConfirmClicked()
        {
            if (TempCharacter == null || OldEquipUUID == TempCharacter.EquipUUID)
            {
                UIAudioHelper.Play(eAudioType.Enter);
                OnClosePanel();
                return;
            }

            if (TempCharacter.IsEquiped)
            {
                UIAudioHelper.Play(eAudioType.Equip);
                EquipOn(OnClosePanel);
            }
            else
            {
                UIAudioHelper.Play(eAudioType.Enter);
                EquipOff(OnClosePanel);
            }
        }

        public void OnButtonCloseClicked()
        {
            UIAudioHelper.Play(eAudioType.Cancel);

            OnClosePanel();
        }

        public void OnButtonDetailClicked()
        {
            if (TempCharacter == null)
                return;

            UIAudioHelper.Play(eAudioType.Enter);

            var panel = CanvasControl.Instance.ShowPanel<CharacterDetailPanel>("UGuiPrefabs/CharacterDetailPanel");
            panel.Refresh(TempCharacter, ManagerSave.Player.Characters);
        }

        /// <summary>
        /// Runs OnCloseCallback before ClosePanel.
        /// </summary>
        private void OnClosePanel()
        {
            if (OnCloseCallback != null)
            {
                OnCloseCallback();
            }

            ClosePanel();
        }

        protected void DoTempEquipOff(unitEquip inEquip)
        {
            // Clears the copy's EquipUUID even when inEquip is null.
            TempCharacter.EquipUUID = string.Empty;
            if (inEquip == null)
            {
                return;
            }
            inEquip.CharacterID = 0;
            var icon = GeneralIconListUi.GetIcon(inEquip);
            if (icon != null)
            {
                icon.Selected = false;
            }

            CharacterInfoUi.Refresh(TempCharacter, false);
            InfoIcon.Refresh(TempCharacter == null ? null : TempCharacter.Equip);
        }

        /// <summary>
        /// First frees the item the copy wore before and deselects its icon, so at most one listed
        /// item stays marked for this character, then assigns inEquip.
        /// </summary>
        protected void DoTempEquipOn(unitEquip inEquip)
        {
            if (inEquip == null)
                return;

            if (TempCharacter.IsEquiped)
            {
                var oldEquip = Equips.Find(x => x.UUID == TempCharacter.EquipUUID);
                if (oldEquip != null)
                {
                    oldEquip.CharacterID = 0;
                    var oldIcon = GeneralIconListUi.GetIcon(oldEquip);
                    if (oldIcon != null)
                    {
                        oldIcon.Selected = false;
                    }
                }
            }

            inEquip.CharacterID = TempCharacter.DataID;
            var icon = GeneralIconListUi.GetIcon(inEquip);
            if (icon != null)
            {
                icon.Selected = true;
            }

            TempCharacter.EquipUUID = inEquip.UUID;

            CharacterInfoUi.Refresh(TempCharacter, false);
            InfoIcon.Refresh(TempCharacter == null ? null : TempCharacter.Equip);
        }

        protected unitEquip FindTempEquip(string inUUID)
        {
            return Equips == null ? null : Equips.Find(x => x.UUID == inUUID);
        }

        public void OnIconClicked(GeneralIcon inIcon)
        {
            UIAudioHelper.Play(eAudioType.Select);
            if (inIcon == null || inIcon.EquipData == null)
                return;

            // Clicking the item the character wears now removes it; clicking any other item swaps
            // to it.
            if (inIcon.EquipData.CharacterID == TempCharacter.DataID)
            {
                DoTempEquipOff(inIcon.EquipData);
            }
            else
            {
                DoTempEquipOn(inIcon.EquipData);
            }
        }

        public void OnButtonRemoveClicked()
        {
            UIAudioHelper.Play(eAudioType.Select);

            // Does nothing when there is no character or the copy wears nothing.
            if (TempCharacter == null || !TempCharacter.IsEquiped)
                return;

            var oldEquip = FindTempEquip(TempCharacter.EquipUUID);
            DoTempEquipOff(oldEquip);
        }

        /// <summary>
        /// Sends {"equip": {"character_id", "equip_uuid"}}. On success EquipBack applies the reply
        /// and inCallback runs. A failed server check returns without the callback, so the panel
        /// stays open.
        /// </summary>
        private void EquipOn(System.Action inCallback)
        {
            JSONObject jsonObj = new JSONObject();
            jsonObj.AddField("equip", new JSONObject());
            jsonObj["equip"].AddField("character_id", TempCharacter.DataID);
            jsonObj["equip"].AddField("equip_uuid", TempCharacter.EquipUUID);

            ManagerConnect.Revision.DoEquip(jsonObj, (_callback) =>
            {
                const string server_err_title = "EquipFitOut";
                if (!ManagerInfo.ServerCallbackCheck(server_err_title, _callback))
                {
                    return;
                }

                ManagerSave.GameSave.EquipBack(_callback);

                if (inCallback != null)
                {
                    inCallback();
                }
            });
        }

        /// <summary>
        /// Sends {"character_id"} only. On success UnEquip applies the reply before inCallback
        /// runs; a failed server check skips the callback.
        /// </summary>
        private void EquipOff(System.Action inCallback)
        {
            JSONObject jsonObj = new JSONObject();
            jsonObj.AddField("character_id", TempCharacter.DataID);
            ManagerConnect.Revision.DoUnEquip(jsonObj, (_callback) =>
            {
                const string server_err_title = "EquipFitOut";
                if (!ManagerInfo.ServerCallbackCheck(server_err_title, _callback))
                {
                    return;
                }

                ManagerSave.GameSave.UnEquip(_callback);

                if (inCallback != null)
                {
                    inCallback();
                }
            });
        }

    }
}
