/*
 * Panel where the player picks other equipment as material to feed experience into one target
 * equipment. Refresh loads the target and a clone of it, and lists the candidates, which exclude
 * equipped items and the target itself. RefreshReinforceInfo totals experience, count and coin
 * cost over MaterialEquips, then previews the new level and stat gains through ExpBar. Icon clicks
 * and the one-button auto select change MaterialEquips. Confirm sends the target and material
 * UUIDs to the server, applies the reply to the save data and calls Refresh again, which clears
 * the selection. While the EquipReform tutorial is unfinished the coin cost is zero and the
 * confirm checks are skipped.
 */
using DG.Tweening;
using ZalviMex;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Util;

namespace UGui
{
    public class EquipReinforcePanel : BaseUiPanel
    {
        public const string Name = "UGuiPrefabs/EquipReinforcePanel";

        public GeneralIconListUI GeneralIconListUi;

        public Image ImageInfoBg;

        public GlowClassBar ExpBar;

        public Text TextMaterialCount;
        public Text TextMaterialExp;
        public Text TextCoin;
        public Text TextCoinCost;
        public ParticleSystem SuccessParticle;

        public SortUI SortUi;

        public GameObject ChangedRoot;
        public Text TextHpDiff;
        public Text TextAtkDiff;
        public Text TextDefDiff;

        public Button ButtonConfirm;
        public Button ButtonCancel;
        public Button ButtonOneSelect;

        /// <summary>
        /// Upper limit on how many icons OnOneBtnSelectButtonClicked selects in one pass.
        /// </summary>
        public int AutoSelectCount = 10;

        public string EquipUUID { get; protected set; }

        public unitEquip Equip { get; protected set; }
        /// <summary>
        /// Copy of Equip whose Level is set to the previewed level, so stat differences can be read
        /// without changing Equip itself.
        /// </summary>
        public unitEquip EquipTemp { get; protected set; }
        public List<unitEquip> MaterialEquips { get; protected set; }
        public List<unitEquip> Equips { get; protected set; }

        public Action CloseCallback { get; protected set; }

        /// <summary>
        /// Set in two places with different comparisons: RefreshRecoverExp uses a level above
        /// MaxLevel, and OnIconClicked uses a level at or above it.
        /// </summary>
        public bool IsReinforceLevelMax { get; protected set; }
        public int CoinCost { get; protected set; }
        public int MaterialCount { get; protected set; }
        public int RecoverExp { get; protected set; }
        public bool ContainRareEquip { get; protected set; }

        /// <summary>
        /// Hides the description on an open EquipReformPanel while this panel is shown; BeforeClose
        /// shows it again.
        /// </summary>
        public override void BeforeOpen()
        {
            EquipReformPanel panel = CanvasControl.Instance.FindPanel<EquipReformPanel>();
            if (panel != null)
            {
                panel.ShowDesc(false);
            }

            UIHelper.SetActive(ImageInfoBg, true);
        }

        public override void BeforeClose()
        {
            EquipReformPanel panel = CanvasControl.Instance.FindPanel<EquipReformPanel>();
            if (panel != null)
            {
                panel.ShowDesc(true);
            }

            UIHelper.SetActive(ImageInfoBg, false);
        }

        /// <summary>
        /// Entry point after opening: stores the callback that AfterClose runs, and shows the
        /// stat-change area with the success particle hidden.
        /// </summary>
        public void Refresh(string inEquipUUID, Action inCloseCallback)
        {
            UIHelper.SetActive(ChangedRoot, true);
            UIHelper.SetActive(SuccessParticle, false);
            CloseCallback = inCloseCallback;
            EquipUUID = inEquipUUID;
            Refresh();
        }

        /// <summary>
        /// Rebuilds all state from the save data and starts a new, empty selection; EquipUUID must
        /// name an equipment the player has, because Equip is cloned right away.
        /// </summary>
        protected void Refresh()
        {
            MaterialEquips = new List<unitEquip>();
            Equip = ManagerSave.Player.FindEquip(EquipUUID);
            EquipTemp = Equip.Clone();

            Equips = new List<unitEquip>(ManagerSave.Player.Equips);
            // Equipped items and the target itself are dropped, so the target can never be its own
            // material.
            Equips.RemoveAll(x => x.IsEquiped || x.UUID == EquipUUID);

            SortUi.Initial(ESortType.SortUpgradeEquips);

            SortUi.OnSortCallback = OnButtonSortClicked;

            GeneralIconListUi.Refresh(Equips);
            // Applies the current sort option to the new list straight away, so it shows in the
            // order SortUi has selected.
            GeneralIconListUi.Sort<unitEquip>(SortUi.CurrentOption, SortUi.SortDir);
            GeneralIconListUi.ScrollToHead();

            // true makes ExpBar rebuild its level table and start from the equipment's own
            // experience.
            RefreshReinforceInfo(true);
            UIHelper.SetInteractable(ButtonConfirm, true);
        }

        protected void OnButtonSortClicked(SortOption inOption, ESortDirection inDir)
        {
            UIAudioHelper.Play(eAudioType.Enter);
            // Reads the option and direction from SortUi, not from the callback parameters.
            GeneralIconListUi.Sort<unitEquip>(SortUi.CurrentOption, SortUi.SortDir);
        }

        /// <summary>
        /// Totals are recomputed from the full MaterialEquips list on every call, so adding and
        /// removing items needs no running totals. For example, materials of star 1 and star 2 give
        /// a cost of GetStarPrice(1) + GetStarPrice(2), and the star 2 item sets ContainRareEquip.
        /// </summary>
        protected void RefreshReinforceInfo(bool inReset)
        {
            RecoverExp = 0;
            MaterialCount = 0;
            ContainRareEquip = false;

            CoinCost = 0;

            foreach (var equip in MaterialEquips)
            {
                RecoverExp += equip.RecoverExp;
                MaterialCount += 1;
                // Any material with two or more stars sets the flag, and the |= keeps it set for
                // the rest of the loop.
                ContainRareEquip |= equip.Star >= 2 ? true : false;
                CoinCost += ManagerData.GameData.GetStarPrice(equip.Star);
            }

            var result = Util.FrameworkManager.GetFramework<TutorialManager>().IsTutorialFinished(E_TutorialFlag.EquipReform);
            // Check if we are Tutorial.
            if (!result)
            {
                // Manually, make cost 0.
                CoinCost = 0;
            }

            // Enables the one-button select again after any change to the selection, since
            // OnOneBtnSelectButtonClicked disables it.
            UIHelper.SetInteractable(ButtonOneSelect, true);
            UIHelper.SetText(TextMaterialCount, MaterialCount.ToString());

            RefreshCoin();
            UIHelper.SetText(TextCoinCost, $"{CoinCost:N0}");
            // Shows the cost in the TextRed colour when it is more than the player's coins, and in
            // TextPrice otherwise.
            UIHelper.SetColor(TextCoinCost, ColorSetting.Instance.GetTextColor(CoinCost > ManagerSave.Player.PlayerCoin ? "TextRed" : "TextPrice"));

            RefreshRecoverExp(inReset);
        }


        public void RefreshCoin()
        {
            Debug.Log(TextCoin.text + "/" + $"{ManagerSave.Player.PlayerCoin:N0}");
            UIHelper.SetText(TextCoin, $"{ManagerSave.Player.PlayerCoin:N0}");
            Debug.Log(TextCoin.text);
        }

        /// <summary>
        /// With inReset the bar gets the experience table of the equipment's growth class up to
        /// MaxLevel and jumps to its current total; without it the bar moves to the current total
        /// plus RecoverExp. The level gain is the bar's target level minus its origin level: for
        /// example, origin 5 and target 8 set EquipTemp.Level to 8 and show each stat that rises,
        /// as "+n".
        /// </summary>
        protected void RefreshRecoverExp(bool inReset)
        {
            UIHelper.SetText(TextMaterialExp, RecoverExp.ToString());

            if (inReset)
            {
                ExpBar.Init(ManagerData.GameData.GetGlowClass(Equip.Info.BaseGrow).MakeExpList(Equip.MaxLevel));
                ExpBar.SetAllExp(Equip.AllExp);
            }
            else
            {
                ExpBar.UpdateAllExp(Equip.AllExp + RecoverExp, true);
            }

            int levelUp = ExpBar.TargetInfo.Level - ExpBar.OriginInfo.Level;
            if (levelUp <= 0)
            {
                // No level gain means no stat preview, so all three diff texts are cleared.
                UIHelper.SetText(TextHpDiff, string.Empty);
                UIHelper.SetText(TextAtkDiff, string.Empty);
                UIHelper.SetText(TextDefDiff, string.Empty);
            }
            else
            {
                EquipTemp.Level = ExpBar.TargetInfo.Level;
                int changedHp = EquipTemp.FinalHP - Equip.FinalHP;
                int changedAtk = EquipTemp.FinalAtk - Equip.FinalAtk;
                int changedDef = EquipTemp.FinalDef - Equip.FinalDef;
                // Stats that stay the same or fall show empty text instead of a signed number.
                UIHelper.SetText(TextHpDiff, changedHp > 0 ? "+" + changedHp : string.Empty);
                UIHelper.SetText(TextAtkDiff, changedAtk > 0 ? "+" + changedAtk : string.Empty);
                UIHelper.SetText(TextDefDiff, changedDef > 0 ? "+" + changedDef : string.Empty);
            }
            IsReinforceLevelMax = ExpBar.TargetInfo.Level > Equip.MaxLevel;
        }

        /// <summary>
        /// Toggles one icon in or out of the material list. Selecting is refused for favourites and
        /// once the preview already reaches MaxLevel; deselecting is always allowed.
        /// </summary>
        public void OnIconClicked(GeneralIcon inIcon)
        {
            UIAudioHelper.Play(eAudioType.Select);
            if (inIcon == null)
                return;

            if (inIcon.Selected == false)
            {
                if (inIcon.Favorite)
                {
                    MessageBox.ShowMessage(MessageBox.E_MessageBoxTitle.Notice, LocalizeManager.Instance.GetMessage("Equip_Reinforce_Warning_Favorite"));
                    return;
                }

                // Checks the level reached by the materials already chosen, before this one is
                // added, so one more item can still push the preview past MaxLevel.
                IsReinforceLevelMax = ExpBar.TargetInfo.Level >= Equip.MaxLevel;
                if (IsReinforceLevelMax)
                {
                    MessageBox.ShowMessage(MessageBox.E_MessageBoxTitle.Notice, LocalizeManager.Instance.GetMessage("Equip_Reinforce_Failed_Level"));
                    return;
                }

                if (!MaterialEquips.Contains(inIcon.EquipData))
                {
                    MaterialEquips.Add(inIcon.EquipData);
                }
            }
            else
            {
                MaterialEquips.Remove(inIcon.EquipData);
            }
            // Reached only when the list has changed, so the early returns above leave the icon
            // unselected.
            inIcon.Selected = !inIcon.Selected;
            RefreshReinforceInfo(false);
        }

        /// <summary>
        /// isTutorial holds the IsTutorialFinished result, so the coin, material and rare-item
        /// checks below run only once the EquipReform tutorial is finished; before that,
        /// DoReinforce runs at once.
        /// </summary>
        public void OnButtonConfirmClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);
            Debug.Log("EquipReinforcePanel OnButtonConfirm Clciked");
            var isTutorial = Util.FrameworkManager.GetFramework<TutorialManager>().IsTutorialFinished(E_TutorialFlag.EquipReform);

            if (CoinCost > ManagerSave.Player.PlayerCoin && isTutorial)
            {
                // Too few coins offers the CrystalPackage shop page instead of sending the
                // request.
                SystemSwitchHelper.AskShowShopPanel("Message_Coin_Not_Enough_Recharge", ShopPanel.EShopPage.CrystalPackage);
                return;
            }

            if (MaterialCount <= 0 && isTutorial)
            {
                MessageBox.ShowMessage(MessageBox.E_MessageBoxTitle.Notice, LocalizeManager.Instance.GetMessage("Equip_Reinforce_Need_Material"));
                return;
            }

            if (ContainRareEquip && isTutorial)
            {
                // Materials with two or more stars need a yes in the confirm dialog; a no leaves
                // everything as it was.
                MessageBox.ShowConfirmMessage(MessageBox.E_MessageBoxTitle.Question,
                                              LocalizeManager.Instance.GetMessage("Equip_Reinforce_Question_Star"),
                                              (inResult) =>
                                              {
                                                  if (inResult)
                                                      DoReinforce();
                                              });
            }
            else
            {
                DoReinforce();
            }
        }

        public void OnButtonCancelClicked()
        {
            UIAudioHelper.Play(eAudioType.Cancel);
            ClosePanel();
        }

        /// <summary>
        /// Runs the callback once and then clears it, so a later close does not run it again.
        /// </summary>
        public override void AfterClose()
        {
            if (CloseCallback != null)
            {
                CloseCallback();
            }
            CloseCallback = null;
        }

        /// <summary>
        /// Sends {"equipuuid": target UUID, "equips": [material UUIDs]}. A failed server check
        /// closes the panel. On success the reply's "equip" updates the target, each UUID in the
        /// reply's "equips" is removed from the save, and the coin total is taken from the reply.
        /// Then the reform panel and this panel are refreshed.
        /// </summary>
        protected void DoReinforce()
        {
            JSONObject jsonObj = new JSONObject();
            jsonObj.AddField("equipuuid", Equip.UUID);

            jsonObj.AddField("equips", new JSONObject(JSONObject.Type.ARRAY));
            for (int i = 0; i < MaterialEquips.Count; ++i)
            {
                jsonObj["equips"].Add(MaterialEquips[i].UUID);
            }

            ManagerConnect.Item.DoReinforce(jsonObj, (_callback) =>
            {
                string server_err_title = LocalizeManager.Instance.GetMessage("Button_EquipReinforce");
                if (!ManagerInfo.ServerCallbackCheck(server_err_title, _callback))
                {
                    ClosePanel();
                    return;
                }

                UIAudioHelper.Play(eAudioType.Equip);
                ManagerSave.GameSave.UpdateEquip(_callback["equip"]);
                for (int i = 0; i < _callback["equips"].Count; i++)
                {
                    ManagerSave.GameSave.DecEquip(_callback["equips"][i].str);
                }
                ManagerSave.Player.PlayerCoin = _callback["coin"].IntNum;
                EquipReformPanel panel = CanvasControl.Instance.FindPanel<EquipReformPanel>();
                if (panel != null)
                {
                    panel.RefreshEquipInfo();
                }
                // Refresh clears the selection and rebuilds the candidate list without the
                // consumed items, and recomputes IsReinforceLevelMax for the updated equipment.
                Refresh();

                // Confirm stays enabled unless the updated equipment's preview level is already
                // above MaxLevel.
                UIHelper.SetInteractable(ButtonConfirm, !IsReinforceLevelMax);

                StartCoroutine(ProcessShowSuccess());
            });
        }

        /// <summary>
        /// Shows FrontMask and the success particle for two seconds, then hides both. The panel
        /// closes if the equipment is now at MaxLevel or no candidate material is left.
        /// </summary>
        protected IEnumerator ProcessShowSuccess()
        {
            UIHelper.SetActive(FrontMask, true);
            UIHelper.SetActive(SuccessParticle, true);
            SuccessParticle.Play();

            yield return new WaitForSeconds(2.0f);

            SuccessParticle.Stop();
            UIHelper.SetActive(SuccessParticle, false);
            UIHelper.SetActive(FrontMask, false);

            if (Equip.Level == Equip.MaxLevel || Equips.Count == 0)
            {
                ClosePanel();
                UIHelper.SetActive(ChangedRoot, false);
            }
        }

        public void OnButtonAddClicked()
        {
            SystemSwitchHelper.ShowShopPanel(ShopPanel.EShopPage.CrystalPackage);
        }

        /// <summary>
        /// Clears the selection, sorts the list by SortEquipMatType then SortStar in descending
        /// order, and walks it from the top. Each non-favourite item adds its RecoverExp to a
        /// running total that moves the bar, until the bar reaches MaxLevel or AutoSelectCount
        /// items are picked. For example, with a limit of 10, if three items reach MaxLevel, the
        /// fourth pass stops the loop with three selected.
        /// </summary>
        public void OnOneBtnSelectButtonClicked()
        {
            foreach (var icon in GeneralIconListUi.Icons)
            {
                icon.Selected = false;
            }
            MaterialEquips.Clear();
            // Resets the bar to the equipment's own experience, so the level checks in the loop
            // start from zero material.
            ExpBar.SetAllExp(Equip.AllExp);

            SortOption option = new SortOption();
            option.FieldNames = new string[] { "SortEquipMatType", "SortStar" };

            GeneralIconListUi.Sort<unitEquip>(option, ESortDirection.Desc);
            GeneralIconListUi.ScrollToHead();

            int selected = 0;
            int curExp = Equip.AllExp;
            for (int i = 0; i < GeneralIconListUi.Icons.Count; ++i)
            {
                var icon = GeneralIconListUi.Icons[i];
                var equip = icon.EquipData;

                if (equip.Favorite)
                {
                    continue;
                }

                // The level is checked before the item's experience is added, so the last item
                // picked may take the preview past MaxLevel.
                if (ExpBar.TargetInfo.Level >= Equip.MaxLevel)
                {
                    break;
                }

                curExp += equip.RecoverExp;
                ExpBar.UpdateAllExp(curExp, false);

                if (!MaterialEquips.Contains(equip))
                {
                    MaterialEquips.Add(equip);
                    icon.Selected = true;
                    selected += 1;
                    if (selected >= AutoSelectCount)
                    {
                        break;
                    }
                }
            }
            // Moves the bar back to the base experience, so RefreshReinforceInfo(false) can move
            // it from there to the new total.
            ExpBar.SetAllExp(Equip.AllExp);
            RefreshReinforceInfo(false);

            // Disabled after RefreshReinforceInfo has enabled it, so it stays disabled until the
            // next icon click or Refresh.
            UIHelper.SetInteractable(ButtonOneSelect, false);
        }
    }
}
