/*
 * Panel that evolves one owned equipment into one of its evolution targets. Refresh finds the
 * equipment by UUID, fills the formula list, and builds a preview unitEquip for the focused
 * target; the material list, coin cost, stat changes and confirm button state are drawn from that
 * preview. Confirm sends an evolution request, and a successful response updates the saved
 * equipment, materials, coins and new-equipment flags. The result is kept in fields and passed to
 * CloseCallback in AfterClose.
 */
using System;
using ZalviMex;
using UnityEngine;
using UnityEngine.UI;
using Util;

namespace UGui
{
    public class EquipEvolutionsPanel : BaseUiPanel
    {
        public const string Name = "UGuiPrefabs/EquipEvolutionsPanel";
        public string EquipUUID { get; protected set; }
        public unitEquip Equip { get; protected set; }
        public Action<bool, unitEquip> CloseCallback { get; protected set; }
        public EquipEvolutionFormulaListUI ListUi;
        public EquipEvolutionMaterialListUI MaterialListUi;
        public unitEquip EvolutionEquip { get; protected set; }
        public GeneralIcon EquipInfo;
        public Text TextCoinCost;
        public Text TextCoin;
        public Text TextStarCount;
        public Text TextAddStar;
        public Text TextAddHp;
        public Text TextAddAtk;
        public Text TextAddDef;
        public Button ButtonConfirm;
        public Image ImageInfoBg;

        /// <summary>
        /// Delegates to the list, so it is only meaningful after ListUi.Refresh has focused an
        /// icon.
        /// </summary>
        public EquipEvolutionFormulaUI FocusIcon
        {
            get { return ListUi.FocusIcon; }
        }

        /// <summary>
        /// Set by confirm or cancel before ClosePanel and handed to CloseCallback in AfterClose.
        /// </summary>
        bool _result;
        unitEquip _resultEquip;

        public override void BeforeOpen()
        {
            // Hides an open EquipReformPanel's description while this panel is shown; BeforeClose
            // shows it again.
            var equipReformPanel = CanvasControl.Instance.FindPanel<EquipReformPanel>();
            if (equipReformPanel != null)
                equipReformPanel.ShowDesc(false);

            UIHelper.SetActive(ImageInfoBg, true);
        }

        public override void BeforeClose()
        {
            var equipReformPanel = CanvasControl.Instance.FindPanel<EquipReformPanel>();
            if (equipReformPanel != null)
                equipReformPanel.ShowDesc(true);

            UIHelper.SetActive(ImageInfoBg, false);
        }

        public void Refresh(string inEquipUUID, Action<bool, unitEquip> inCloseCallback)
        {
            CloseCallback = inCloseCallback;
            EquipUUID = inEquipUUID;
            Equip = ManagerSave.Player.FindEquip(EquipUUID);
            ListUi.Refresh(Equip);
            // RefreshFocus reads the focus that ListUi.Refresh has just put on its first icon.
            RefreshFocus();
        }

        public void OnIconClicked(EquipEvolutionFormulaUI inFormulaUi)
        {
            UIAudioHelper.Play(eAudioType.Select);
            ListUi.SetFocus(inFormulaUi);
            RefreshFocus();
        }
        protected void RefreshFocus()
        {
            // The preview is the target data at level 1 and keeps the source's RandomQuality and
            // RandomType.
            EvolutionEquip = new unitEquip
            {
                Level = 1,
                Info = ManagerData.GameData.GetEquip(FocusIcon.EvolutionId),
                RandomQuality = Equip.RandomQuality,
                RandomType = Equip.RandomType
            };
            MaterialListUi.Refresh(EvolutionEquip);
            EquipInfo.Refresh(Equip);
            // Confirm is only interactable when CheckCanEvolution passes for the current equipment
            // and the preview.
            UIHelper.SetInteractable(ButtonConfirm, CheckCanEvolution(Equip, EvolutionEquip));

            int tPlayerCoin = ManagerSave.Player.PlayerCoin;
            int tCoinCost = EvolutionEquip.Info.EvolutionPrice;
            var tTutorialManager = FrameworkManager.GetFramework<TutorialManager>();
            // Until the EquipReform tutorial is finished, the displayed cost is 0, which matches
            // CheckCanEvolution skipping its coin check in that state.
            bool tIsFirstTime = !tTutorialManager.IsTutorialFinished(E_TutorialFlag.EquipReform);
            if (tIsFirstTime) tCoinCost = 0;
            RefreshCoin();
            UIHelper.SetText(TextCoinCost, string.Format("{0:N0}", tCoinCost));           
            // Example: a cost of 1,000 with 800 coins uses TextRed; with 1,200 coins it uses
            // TextPrice.
            UIHelper.SetColor(TextCoinCost, ColorSetting.Instance.GetTextColor(tCoinCost <= tPlayerCoin ? "TextPrice" : "TextRed"));

            UIHelper.SetText(TextStarCount, Equip.Star.ToString());            
            // Each change is preview minus current, so a target with a lower value shows a
            // negative number.
            UIHelper.SetText(TextAddStar, (EvolutionEquip.Star - Equip.Star).ToString());
            UIHelper.SetText(TextAddHp, (EvolutionEquip.FinalHP - Equip.FinalHP).ToString());
            UIHelper.SetText(TextAddAtk, (EvolutionEquip.FinalAtk - Equip.FinalAtk).ToString());
            UIHelper.SetText(TextAddDef, (EvolutionEquip.FinalDef - Equip.FinalDef).ToString());
            
        }

        public void RefreshCoin()
        {
            UIHelper.SetText(TextCoin, string.Format("{0:N0}", ManagerSave.Player.PlayerCoin));
        }

        /// <summary>
        /// Checks run in order: equipment present, equipment at max level, target present, enough
        /// coins unless the tutorial is unfinished, a non-empty formula, and every formula entry's
        /// owned count at least its cost.
        /// </summary>
        public static bool CheckCanEvolution(unitEquip inEquip, unitEquip inEvolutionEquip)
        {
            var tTutorialManager = FrameworkManager.GetFramework<TutorialManager>();
            bool tIsFirstTime = !tTutorialManager.IsTutorialFinished(E_TutorialFlag.EquipReform);

            if (unitEquip.IsNullOrEmpty(inEquip))
                return false;

            if (!inEquip.IsLevelMax)
                return false;

            if (unitEquip.IsNullOrEmpty(inEvolutionEquip))
                return false;

            if (inEvolutionEquip.Info.EvolutionPrice > ManagerSave.Player.PlayerCoin && !tIsFirstTime)
                return false;

            if (inEvolutionEquip.Info.Formula == null || inEvolutionEquip.Info.Formula.Length == 0)
                return false;

            foreach(var tCost in inEvolutionEquip.Info.Formula)
            {
                if (tCost.GiftCount > tCost.OwnerCount)
                    return false;
            }

            return true;
        }

        public void DoEvoluation(unitEquip inEquip, unitEquip inEvolutaionEquip, Action<bool, unitEquip> inCallback)
        {
            // The request carries the source equipment's UUID and the target's DataID.
            var tEvolutionInfo = new JSONObject();
            tEvolutionInfo.AddField("equipuuid", inEquip.UUID);
            tEvolutionInfo.AddField("evolutionid", inEvolutaionEquip.DataID);

            ManagerConnect.Item.DoEvolution(tEvolutionInfo, _callback =>
            {
                // If the server check fails, the callback gets false and null and no saved data is
                // changed.
                if (!ManagerInfo.ServerCallbackCheck(MessageBox.TitleString(MessageBox.E_MessageBoxTitle.Warning),
                    _callback))
                {
                    inCallback.Invoke(false, null);

                    return;
                }

                // Adds the new equipment from the response, then removes the old one by the uuid
                // in oldinfo.
                var tEquip = ManagerSave.GameSave.AddEquip(_callback["newequip"]);
                ManagerSave.GameSave.DecEquip(_callback["oldinfo"]["equip"].str);
                var tCount = _callback["oldinfo"]["formula"].Count;
                for (var tI = 0; tI < tCount; tI ++)
                {
                    // Response formula entries are matched to the target's Formula by position, so
                    // entry i's count is written to Formula[i].GiftID.
                    ManagerSave.GameSave.UpdateMaterial(inEvolutaionEquip.Info.Formula[tI].GiftID,
                        _callback["oldinfo"]["formula"][tI].IntNum);
                }

                // Coins are set to the server's value rather than reduced locally.
                ManagerSave.Player.PlayerCoin = _callback["coin"].IntNum;
                // Marks the new equipment as new and saves that set.
                ManagerSave.Player.SetNewEquip(_callback["newequip"]["equip_uuid"].str);
                ManagerSave.Player.SaveNewEquips();

                if (inCallback != null)
                    inCallback.Invoke(true, tEquip);
            });
        }

        public void OnButtonConfirmClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);
            // The callback plays the EquipUp sound and closes the panel whether the result is true
            // or false.
            DoEvoluation(Equip, EvolutionEquip, (result, equip) =>
            {
                UIAudioHelper.Play(eAudioType.EquipUp);
                _result = result;
                _resultEquip = equip;
                ClosePanel();
            });
        }

        public void OnButtonCancelClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);
            _result = false;
            _resultEquip = null;
            ClosePanel();
        }

        /// <summary>
        /// CloseCallback is cleared after use, so a second close does not invoke it again.
        /// </summary>
        public override void AfterClose()
        {
            if (CloseCallback != null)
                CloseCallback.Invoke(_result, _resultEquip);

            CloseCallback = null;
        }
    }
}
