/*
 * Shows the detail panel for one character fragment entry: icons, name, talents, and the training,
 * summon and reset controls for whichever upgrade widget has focus. Refresh stores the entry,
 * finds its owned character, fills the fixed parts and then hands off to SetFocus, which picks the
 * buttons and requirement text to show. SetFocus reads the Data and Character that Refresh sets,
 * so Refresh must run first with non-null data. OnTrainingResponse plays the effect on the upgrade
 * widget that matches a server action.
 */
using System;
using System.Collections.Generic;
using ZalviMex.NetworkData;
using UGui;
using UnityEngine;
using UnityEngine.UI;

public class CharacterFragmentInfoUI : MonoBehaviour
{
    public Image ImageIcon;
    public Image ImageIconHide;
    public Image ImageFragmentIcon;
    public EnumIcon FragmentFrame;
    public Text TextName;
    public EnumIcon FeatureIcon;
    public Text TextMaxLevel;
    public List<SkillIcon> SkillIconList;
    public List<CharacterFragmentUpgradeUI> Upgrades;
    public Text TextRequire;
    public TextColor ColorRequire;
    public Text LabelTrainingMax;
    public GameObject PropertyRoot;
    public GameObject TrainingRoot;
    public Button ButtonTraining;
    public GameObject SummonRoot;
    public Button ButtonSummon;

    public GameObject RequireRoot;
    public Button ButtonReset;
    public Text TextResetCost;

    /// <summary>
    /// Set only by Refresh and may be null; with null data Refresh hides every section and skips
    /// SetFocus.
    /// </summary>
    public CharacterFragmentData Data { get; protected set; }

    public CharacterFragmentUpgradeUI FocusUi { get; protected set; }

    public SkillIcon FocusSkillIcon;
    public Button ButtonDetail;

    /// <summary>
    /// Owned character for Data, or null; a null value makes SetFocus show the summon view instead
    /// of training.
    /// </summary>
    public unitCharacter Character { get; protected set; }

    /// <summary>
    /// Crystal cost of a skill reset, read again from the game parameter "Resetskill" on every
    /// Refresh with 0 as default; the page compares it with the player's crystals.
    /// </summary>
    public int ResetCost { get; protected set; }

    public void Refresh(CharacterFragmentData inData)
    {
        // True when the character changes or either side is null; in that case focus resets to the
        // first upgrade widget, otherwise the previous focus is kept when the same character is
        // refreshed.
        bool bChange = Data == null || inData == null || Data.character_id != inData.character_id;
        
        Data = inData;
        bool bExist = Data != null;
        bool bSummoned = bExist && Data.CharcterExist;
        ResetCost = ManagerData.GameData.GetParameterInt("Resetskill", 0);
        // Every section is first put in a known state: summoned entries show the picture,
        // properties and training, and unsummoned ones show the hidden picture and the summon
        // block. Reset, detail, the focused skill icon and the max label start hidden and are
        // shown again by SetFocus.
        UIHelper.SetActive(ImageIcon, bExist && bSummoned);
        UIHelper.SetActive(ImageIconHide, bExist && !bSummoned);
        UIHelper.SetActive(PropertyRoot, bExist && bSummoned);
        UIHelper.SetActive(TrainingRoot, bExist && bSummoned);
        UIHelper.SetActive(SummonRoot, bExist && !bSummoned);
        UIHelper.SetActive(TextName, bExist);
        UIHelper.SetActive(FeatureIcon, bExist);
        UIHelper.SetActive(LabelTrainingMax, false);
        UIHelper.SetActive(RequireRoot, bExist);
        UIHelper.SetActive(ButtonReset, false);
        UIHelper.SetActive(ButtonDetail, false);
        UIHelper.SetActive(FocusSkillIcon, false);

        // With no data nothing more is drawn and SetFocus is not called, since SetFocus
        // dereferences Data.
        if (!bExist)
            return;

        ManagerBundle.GameBundle.GetSpriteAsync(Data.Info.PictureID, E_BundleKind.Characters, ImageIcon);
        ManagerBundle.GameBundle.GetSpriteAsync(Data.Info.PictureID, E_BundleKind.Characters, ImageIconHide);
        ManagerBundle.GameBundle.GetSpriteAsync(Data.Info.IconID, E_BundleKind.Icon_Characters, ImageFragmentIcon);
        
        UIHelper.SetEnum(FragmentFrame, (int)Data.Info.JoinType);

        Character = Data.GetCharacter();
        UIHelper.SetText(TextName, Data.Info.Name + (Character != null ? " Lv." + Character.Level : string.Empty));
        UIHelper.SetEnum(FeatureIcon, (int)Data.Info.Feature);

        if (Character != null)
        {
            List<baseSkill> skills = Character.AllTalents;
            // Exactly three talent slots are filled, so SkillIconList needs at least three
            // entries; a missing talent gets an empty baseSkill so every slot is still refreshed.
            for (int i = 0; i < 3; ++i)
            {
                SkillIcon icon = SkillIconList[i];
                baseSkill skill = skills != null && skills.Count > i ? skills[i] : new baseSkill();
                icon.Refresh(skill, Character.Level);
            }
        }

        UIHelper.SetText(TextResetCost, ResetCost.ToString());
        // Upgrades must not be empty, since index 0 is the default focus.
        SetFocus(bChange || FocusUi == null ? Upgrades[0] : FocusUi);
    }

    public void OnTrainingResponse(eCharacterTrainingAction inAction, Action inVfxDone = null)
    {
        // The enum value is used directly as a list index, so Upgrades must be ordered by action
        // value; an action past the end is ignored and inVfxDone is then never called.
        int actionIndex = (int) inAction;
        if (Upgrades.Count <= actionIndex)
            return;

        CharacterFragmentUpgradeUI ui = Upgrades[actionIndex];
        ui.ShowUpdate(inVfxDone);
    }

    /// <summary>
    /// Marks only inUi as focused and then rebuilds the requirement area for it; if inUi is not in
    /// Upgrades, no widget is focused and FocusUi keeps its old value.
    /// </summary>
    public void SetFocus(CharacterFragmentUpgradeUI inUi)
    {
        for (int i = 0; i < Upgrades.Count; ++i)
        {
            CharacterFragmentUpgradeUI ui = Upgrades[i];
            if (ui == inUi)
            {
                ui.Focus = true;
                FocusUi = ui;
            }
            else
                ui.Focus = false;
        }

        if (Character == null)
        {
            // Summon view: the text reads required/owned, so a SummonCount of 30 with 12 fragments
            // shows "30/12", and the forced colour is used while Summonable is false.
            TextRequire.text = Data.Info.SummonCount + "/" + Data.FragmentCount;
            ColorRequire.UseForceColor = !Data.Summonable;

            UIHelper.SetActive(ButtonSummon, true);
            UIHelper.SetInteractable(ButtonSummon, Data.Summonable);
            UIHelper.SetActive(ButtonDetail, false);
            UIHelper.SetActive(ButtonReset, false);
            UIHelper.SetActive(RequireRoot, true);
        }
        else
        {
            UIHelper.SetText(TextMaxLevel, Character.MaxLevel.ToString());

            if (FocusUi.Action == eCharacterTrainingAction.TRAINING_MAXLEVEL)
            {
                // At the top cap the cost row and the training button are hidden and only the max
                // label remains.
                if (Character.IsMaxMaxLevel)
                {
                    TextRequire.text = string.Empty;
                    UIHelper.SetActive(LabelTrainingMax, true);
                    UIHelper.SetActive(ButtonTraining, false);
                    UIHelper.SetActive(RequireRoot, false);
                }
                else
                {
                    UIHelper.SetActive(LabelTrainingMax, false);
                    UIHelper.SetActive(ButtonTraining, true);
                    UIHelper.SetActive(RequireRoot, true);
                    TextRequire.text = Data.Info.TrainingCount + "/" + Data.FragmentCount;
                    // Training is allowed once owned fragments reach TrainingCount: 20 owned
                    // against 20 required enables the button, and 19 does not.
                    bool bDo = Data.FragmentCount >= Data.Info.TrainingCount;
                    ColorRequire.UseForceColor = !bDo;
                    UIHelper.SetInteractable(ButtonTraining, bDo);
                }

                UIHelper.SetActive(FocusSkillIcon, false);
                UIHelper.SetActive(ButtonDetail, Character != null);
                UIHelper.SetActive(ButtonReset, false);
            }
            else
            {
                // Skill actions map to skill slots by enum value minus one, so an action with
                // value 2 reads skill index 1.
                int skillIndex = (int) FocusUi.Action - 1;
                baseSkill skill = Character.GetSkill(skillIndex);

                UIHelper.SetActive(FocusSkillIcon, true);
                FocusSkillIcon.Refresh(skill, Character.Level);

                // Training is blocked when the skill is disabled, at level 5 or more, or reported
                // locked for use or for training. At level 5 or more the max label replaces the
                // button; otherwise the button stays visible but cannot be pressed.
                if (!skill.Enable || skill.LevelParam.Level >= 5 || !FocusSkillIcon.SkillUnlock || !FocusSkillIcon.SkillTrainingUnlock)
                {

                    UIHelper.SetText(TextRequire, string.Empty);
                    UIHelper.SetActive(LabelTrainingMax, skill.LevelParam.Level >= 5);
                    UIHelper.SetActive(ButtonTraining, skill.LevelParam.Level < 5);
                    UIHelper.SetActive(RequireRoot, false);
                    UIHelper.SetInteractable(ButtonTraining, false);
                }
                else
                {
                    UIHelper.SetActive(LabelTrainingMax, false);
                    UIHelper.SetActive(ButtonTraining, true);
                    UIHelper.SetActive(RequireRoot, true);
                    UIHelper.SetText(TextRequire, Data.Info.TrainingCount + "/" + Data.FragmentCount);
                    bool bDo = Data.FragmentCount >= Data.Info.TrainingCount;
                    ColorRequire.UseForceColor = !bDo;
                    UIHelper.SetInteractable(ButtonTraining, bDo);
                }

                UIHelper.SetActive(ButtonDetail, false);

                // Reset is offered only when the skill is above level 1.
                bool bEnable = skill.LevelParam.Level > 1;
                UIHelper.SetActive(ButtonReset, bEnable);
                UIHelper.SetInteractable(ButtonReset, bEnable);
            }
        }
    }

    public void OnUpgradeUiClicked(CharacterFragmentUpgradeUI inUi)
    {
        UIAudioHelper.Play(eAudioType.Select);
        SetFocus(inUi);
    }

    public void OnButtonDetailClicked()
    {
        UIAudioHelper.Play(eAudioType.Enter);
        if (Character == null)
            return;
        CharacterDetailPanel panel = CanvasControl.Instance.ShowPanel<CharacterDetailPanel>("UGuiPrefabs/CharacterDetailPanel");
        if (panel != null)
            panel.Refresh(Character);
    }
}
