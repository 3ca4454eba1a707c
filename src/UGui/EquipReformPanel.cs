/*
 * Panel that lists the player's equipment as icons, with sort controls, a detail view of the
 * focused equipment, and buttons that open the reinforce or evolution panels. Refresh rebuilds and
 * sorts the list, keeps focus on FocusEquip if it has an icon and otherwise uses the first icon,
 * then redraws the details and button states. Child panels hide the buttons while they are open
 * and restore them in their close callbacks. A successful evolution plays two particle effects for
 * two seconds while the focused icon takes the new equipment.
 */
using System;
using System.Collections;
using ZalviMex;
using UnityEngine;
using UnityEngine.UI;
using Util;

namespace UGui
{
    public class EquipReformPanel : BaseUiPanel
    {
        public const string Name = "UGuiPrefabs/EquipReformPanel";        
        public GeneralIconListUI GeneralIconListUi;
        public SortUI SortUi;
        
        public GeneralIcon EquipInfo;
        public GameObject ButtonsRoot;
        public Button ButtonReinforce;
        public Button ButtonEvolutions;
        
        public EnumIcon EquipRandomQualityIcon;
        public ParticleSystem IconSuccess;
        public ParticleSystem PropertySuccess;
        public GameObject DescRoot;

        public GameObject QualityValueInfo;
        
        /// <summary>
        /// Invoked once when the panel closes, then cleared.
        /// </summary>
        public Action OnCloseCallback { get; protected set; }

        public System.Collections.Generic.List<GeneralIcon> Icons
        {
            get { return GeneralIconListUi.Icons; }
        }

        public bool Result { get; protected set; }

        public GeneralIcon FocusIcon
        {
            get
            {
                return GeneralIconListUi.FocusIcon;
            }
        }

        public unitEquip OldEquip { get; protected set; }
        public unitEquip NewEquip { get; protected set; }

        public unitEquip FocusEquip { get; protected set; }

        public override void AfterOpen()
        {
            FrameworkManager.GetFramework<TutorialManager>().StartTutorial(E_TutorialFlag.EquipReform);
        }

        public void Refresh(unitEquip inFocus, Action inCloseCallback)
        {
            OnCloseCallback = inCloseCallback;
            FocusEquip = inFocus;
            Refresh();
            // Scrolls after Refresh so the list shows the icon that Refresh just focused.
            GeneralIconListUi.ScrollToIcon(FocusIcon);
            if (IconSuccess != null)
                IconSuccess.gameObject.SetActive(false);
            UIHelper.SetActive(IconSuccess, false);
            UIHelper.SetActive(PropertySuccess, false);
        }

        public void ShowDesc(bool inOnOff)
        {
            UIHelper.SetActive(DescRoot, inOnOff);
        }

        public void Refresh()
        {
            var tDatas = ManagerSave.Player.Equips;
            GeneralIconListUi.Refresh(tDatas);
            // The sort options are set up again and the sort callback rebound on every Refresh,
            // and the list is sorted by the current option before focus is chosen.
            SortUi.Initial(ESortType.SortEquip);
            SortUi.OnSortCallback = OnButtonSortClicked;
            GeneralIconListUi.Sort<unitEquip>(SortUi.CurrentOption, SortUi.SortDir);

            if (Icons.Count > 0)
            {
                // Falls back to the first icon when GetIcon returns null for FocusEquip.
                var tFocus = GeneralIconListUi.GetIcon(FocusEquip) ?? Icons[0];
                GeneralIconListUi.SetFocus(tFocus);
            }

            RefreshEquipInfo();
        }

        protected void RefreshFocusIcon(unitEquip inEquip)
        {
            if (FocusIcon == null)
                return;

            FocusIcon.Refresh(inEquip);
            RefreshEquipInfo();
        }

        public void RefreshEquipInfo()
        {
            EquipInfo.Refresh(FocusIcon == null ? null : FocusIcon.EquipData);

            // Quality info is shown only when the refreshed EquipInfo holds data with a random
            // quality.
            UIHelper.SetActive(QualityValueInfo, EquipInfo.EquipData != null && EquipInfo.EquipData.RandomQuality > 0);
            // The quality icon is only updated when the focused equipment's random quality is
            // above 0.
            if (FocusIcon != null && FocusIcon.EquipData.RandomQuality > 0)
                UIHelper.SetEnum(EquipRandomQualityIcon, FocusIcon.EquipData.RandomQuality);
            
            // Reinforce needs an equipment below max level, while evolution needs one at max level
            // with at least one target, so at most one of the two is enabled for a given
            // equipment.
            UIHelper.SetInteractable(ButtonReinforce, FocusIcon != null && FocusIcon.EquipData != null
                && !FocusIcon.EquipData.IsLevelMax);
            UIHelper.SetInteractable(ButtonEvolutions, FocusIcon != null && FocusIcon.EquipData != null
                && FocusIcon.EquipData.IsLevelMax && FocusIcon.EquipData.Evolutions.Length > 0);
        }

        public void OnIconClicked(GeneralIcon inIcon)
        {
            UIAudioHelper.Play(eAudioType.Select);

            // Clicking the icon that already has focus only plays the sound.
            if (FocusIcon == inIcon)
                return;

            GeneralIconListUi.SetFocus(inIcon);
            FocusEquip = inIcon.EquipData;
            RefreshEquipInfo();
        }

        public void OnButtonReinforceClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);

            // Repeats the max-level check behind the button state and shows a notice instead of
            // opening the reinforce panel.
            if (FocusIcon.EquipData.IsLevelMax)
            { 
                MessageBox.ShowMessage(MessageBox.E_MessageBoxTitle.Notice,
                    LocalizeManager.Instance.GetMessage("Equip_Reinforce_Failed_Level"));
                return;
            }

            UIHelper.SetActive(ButtonsRoot, false);
            UIHelper.SetActive(QualityValueInfo, false);
            // When the reinforce panel closes, the buttons and quality info return and the whole
            // list is rebuilt through Refresh.
            var tPanel = CanvasControl.Instance.ShowPanel<EquipReinforcePanel>("UGuiPrefabs/EquipReinforcePanel");
            tPanel.Refresh(FocusIcon.EquipData.UUID, () =>
            {
                UIHelper.SetActive(ButtonsRoot, true);
                UIHelper.SetActive(QualityValueInfo, true);
                Refresh();
            });
        }

        public void OnButtonEvolutionsClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);

            if (FocusIcon.EquipData.Evolutions.Length <= 0)
            {
                MessageBox.ShowMessage(MessageBox.E_MessageBoxTitle.Notice,
                    LocalizeManager.Instance.GetMessage("Equip_Evolutions_Failed_Length"));
                return;
            }

            UIHelper.SetActive(ButtonsRoot, false);
            var tPanel = CanvasControl.Instance.ShowPanel<EquipEvolutionsPanel>(EquipEvolutionsPanel.Name);
            // On success, the icon that has focus when the panel closes is animated with the
            // returned equipment; on failure, only the buttons return.
            tPanel.Refresh(FocusIcon.EquipData.UUID, (inResult, inEquip) =>
            {
                UIHelper.SetActive(ButtonsRoot, true);
                if (inResult)
                    StartCoroutine(ProcessEvolutaionChange(FocusIcon, inEquip));
            });
        }

        protected IEnumerator ProcessEvolutaionChange(GeneralIcon inIcon, unitEquip inEquip)
        {
            // FrontMask stays on for the two seconds of the effect.
            UIHelper.SetActive(FrontMask, true);
            // The icon effect is moved to the icon's world position before it plays.
            IconSuccess.transform.position = inIcon.transform.position;
            UIHelper.SetActive(IconSuccess, true);
            IconSuccess.Play();
            UIHelper.SetActive(PropertySuccess, true);
            PropertySuccess.Play();
            // The icon and the detail view switch to the new equipment while the effects play.
            RefreshFocusIcon(inEquip);
            yield return new WaitForSeconds(2);
            IconSuccess.Stop();
            UIHelper.SetActive(IconSuccess, false);
            PropertySuccess.Stop();
            UIHelper.SetActive(PropertySuccess, false);
            UIHelper.SetActive(FrontMask, false);
        }

        public void OnButtonSortClicked(SortOption inOption, ESortDirection inDir)
        {
            GeneralIconListUi.Sort<unitEquip>(inOption, inDir);
        }

        public void OnButtonCloseClicked()
        {
            UIAudioHelper.Play(eAudioType.Cancel);
            OnClosePanel();
        }

        /// <summary>
        /// The callback is cleared before ClosePanel, so a later close does not run it again.
        /// </summary>
        void OnClosePanel()
        {
            if (OnCloseCallback != null)
                OnCloseCallback.Invoke();

            OnCloseCallback = null;

            ClosePanel();
        }
        
        public void OnButtonAddClicked()
        {
            // Opens the shop on its CrystalPackage page with no callback.
            SystemSwitchHelper.ShowShopPanel(ShopPanel.EShopPage.CrystalPackage, null);
        }

        public void OnButtonWorkoutClickded()
        {
            UIAudioHelper.Play(eAudioType.Enter);
            // Shows a fixed warning message and does nothing else.
            MessageBox.ShowMessage(MessageBox.E_MessageBoxTitle.Warning, "施工中");
            return;
        }
    }
}
