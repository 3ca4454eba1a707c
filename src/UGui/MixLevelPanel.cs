/*
 * Shows the cost of raising an item's mix to its next level and sends the upgrade request when the
 * player confirms. Refresh stores the item and a callback, then RefreshLevelData compares the
 * needed creative points and material with what the player holds. It marks any shortfall and
 * enables Confirm only when both are enough. Confirm and Cancel both close the panel first and
 * report through the stored callback. The callback gets true only when the server upgrade request
 * succeeds, and false on cancel, on a missing mix table or on a failed request.
 */
using ZalviMex;
using ZalviMex.NetworkData;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    public class MixLevelPanel : BaseUiPanel
    {
        public new const string Name = "UGuiPrefabs/MixLevelPanel";

        public GeneralIcon CurrentLevel;
        public Text TextNextLevel;
        public Text TextNextDesc;
        public GameObject LevelDataRoot;
        public Text TextHaveCp;
        public Text TextNeedCp;
        public Text TextMaterialName;
        public Image ImageMaterial;
        public Text TextHaveMaterial;
        public Text TextNeedMaterial;
        public Button ButtonConfirm;
        public Button ButtonCancel;

        public unitItem CurrentData
        {
            get;
            protected set;
        }

        public unitMix MixTable
        {
            get;
            protected set;
        }

        /// <summary>
        /// Called with the outcome when the panel is left through either button. It may be null,
        /// and every call site checks for that.
        /// </summary>
        private Action<bool> _needRefresh;

        public void Refresh(unitItem inItem, Action<bool> inNeedRefresh)
        {
            _needRefresh = inNeedRefresh;
            CurrentData = inItem;
            CurrentLevel.Refresh(inItem);
            RefreshLevelData();
        }

        public void RefreshLevelData()
        {
            // The whole cost block is hidden when there is no item or the item is at max level.
            // MixTable is then left at whatever value it last had.
            UIHelper.SetActive(LevelDataRoot, CurrentData != null && CurrentData.IsMaxLevel == false);
            if (CurrentData == null || CurrentData.IsMaxLevel)
            {
                // do nothing
                return;
            }

            // set material
            var nextLevel = CurrentData.GetLevelData();
            var material = ManagerData.GameData.GetMaterial(nextLevel.MaterialId);
            var haveMaterial = ManagerSave.Player.FindMaterialCount(nextLevel.MaterialId);
            ManagerBundle.GameBundle.GetSpriteAsync(material.IconID, E_BundleKind.Icon_Materials, ImageMaterial, true);

            // set creative
            UIHelper.SetText(TextNeedCp, nextLevel.CreativePoint.ToString());
            UIHelper.SetText(TextHaveCp, ManagerSave.Player.PlayerCreative.ToString());
            // Example: needing 50 points while holding 40 gives false. That passes true to
            // SetForceColor for the needed text and keeps Confirm disabled.
            var creativeEnough = ManagerSave.Player.PlayerCreative >= nextLevel.CreativePoint;
            UIHelper.SetForceColor(TextNeedCp, !creativeEnough);

            // set material count
            UIHelper.SetText(TextMaterialName, material.Name);
            UIHelper.SetText(TextNeedMaterial, nextLevel.Count.ToString());
            UIHelper.SetText(TextHaveMaterial, haveMaterial.ToString());
            var materialEnough = haveMaterial >= nextLevel.Count;
            UIHelper.SetForceColor(TextNeedMaterial, !materialEnough);

            // set desc
            MixTable = CurrentData.GetMix();
            // The label and description are for Level + 1, the level the upgrade would reach. A
            // null mix table leaves the description empty.
            var nextDesc = MixTable == null ? string.Empty : MixTable.Info.GetLevelDesc(CurrentData.Level + 1);
            UIHelper.SetText(TextNextLevel, "Lv." + (CurrentData.Level + 1));
            UIHelper.SetText(TextNextDesc, nextDesc);

            // set button
            UIHelper.SetInteractable(ButtonConfirm, creativeEnough && materialEnough);
            UIHelper.SetInteractable(ButtonCancel, true);
        }

        public void OnButtonConfirmClicked()
        {
            // update mix level
            UIAudioHelper.Play(eAudioType.Enter, 0f, 1f);
            ClosePanel(null);
            // Without a mix table there is no ID to send, so the callback gets false and no
            // request is made.
            if (MixTable == null)
            {
                // error
                if (_needRefresh != null)
                {
                    _needRefresh.Invoke(false);
                }
                return;
            }
            // The callback fires later, when the server answers, and passes on only the success
            // flag.
            ManagerConnect.Item.RequestMixUpgrade(MixTable.ID, (bool inResult, ResponseMixUpgrade inResponse) =>
            {
                if (_needRefresh != null)
                {
                    _needRefresh.Invoke(inResult);
                }
            });
        }

        public void OnButtonCancelClicked()
        {
            UIAudioHelper.Play(eAudioType.Cancel, 0f, 1f);
            ClosePanel(null);
            if (_needRefresh != null)
            {
                _needRefresh.Invoke(false);
            }
        }
    }
}
