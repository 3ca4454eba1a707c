/*
 * Shows a character's stats at a level chosen by slider or step buttons, along with its skills and
 * leader skill. Refresh builds a fresh unitCharacter from an id, resets the level to 1 and selects
 * toggle 3, which RefreshSkillDesc treats as the leader skill. The level buttons and the scrollbar
 * both write _currentLevel and then call RefreshInfo. _scrollbarSkipChange marks a scrollbar move
 * made by code so that OnScrollBarCountChanged ignores it, and _allowToggleRefresh keeps the
 * toggle handler quiet while Refresh sets the toggle itself.
 */
namespace UGui
{
    using System.Collections.Generic;
    using UnityEngine;
    using UGui;
    using UnityEngine.UI;
    using Obrivel;
    using UnityEngine.UI.Extensions;

    public class CharacterDetailFrame : MonoBehaviour
    {
        public CharacterInfoUI CharacterInfo;
        public Scrollbar ScrollbarLevel;
        public Text TextLevel;
        public List<Toggle> SkillToggles;
        public Text TextSkillStartUp;
        public EnumText EnumTextSkillStartUp;
        public Text TextSkillName;
        public Text TextSkillDesc;
        public List<SkillIcon> SkillIcons;

        public LeaderSkillInfoUI LeaderSkill;

        public unitCharacter Character { get; protected set; }

        bool _scrollbarSkipChange;
        bool _allowToggleRefresh;
        /// <summary>
        /// Level being shown, kept within 1 and MaxLevel.
        /// </summary>
        int _currentLevel = 1;

        void Awake()
        {
            // The level slider's moves come here, as the prefab wires them.
            ScrollbarLevel.onValueChanged.AddListener(OnScrollBarCountChanged);
        }

        public void Refresh(int inCharacterId)
        {
            Character = new unitCharacter();
            Character.SetData(inCharacterId);

            // Without this flag, setting the value below would reach OnScrollBarCountChanged and
            // recompute the level.
            _scrollbarSkipChange = true;
            ScrollbarLevel.value = 0;
            _currentLevel = 1;

            RefreshInfo();
            LeaderSkill.Refresh(Character);

            baseSkill[] tSkills = Character.TalentsAllInfo;
            for (int i = 0; i < SkillIcons.Count; i++)
                SkillIcons[i].Refresh(tSkills[i], 99);

            // Index 3 is the leader skill; the guard stops OnToggleValueChanged from playing a
            // sound and refreshing a second time.
            _allowToggleRefresh = false;
            SkillToggles[3].isOn = true;
            RefreshSkillDesc(3);
            _allowToggleRefresh = true;
        }

        public void RefreshInfo()
        {
            if (Character == null)
            {
                return;
            }
            // Writes the chosen level into the character so that CharacterInfo shows the stats for
            // that level.
            Character.Level = _currentLevel;
            CharacterInfo.Refresh(Character, false);
            TextLevel.SetText(string.Format("{0}/{1}", Character.Level, Character.MaxLevel));
        }

        public void RefreshSkillDesc(int inIndex)
        {
            if (Character == null)
            {
                return;
            }

            // Indices 0 to 2 are talents, and 3 and above show the leader skill.
            if (inIndex >= 3)   //  LS
            {
                // A leader skill id above 0 uses that skill's own description; otherwise the text
                // is looked up from LeaderSkill. Either text is a format string filled with the
                // first three LeaderPara values.
                string tDesc = Character.LeaderSKillId > 0 ?
                    Character.LeaderSkillData.Description :
                    ManagerData.GameData.GetLeaderSkillDescription(Character.LeaderSkill);
                float[] para = Character.LeaderPara;
                tDesc = string.Format(tDesc, para[0], para[1], para[2]);
                TextSkillStartUp.SetText(LocalizeManager.Instance.GetMessage("SkillStartup_Leader"));
                TextSkillDesc.SetText(tDesc);
                TextSkillName.SetText(Character.LeaderTitle);
            }
            else                //  Skill
            {
                baseSkill skill = Character.TalentsAllInfo[inIndex];
                EnumTextSkillStartUp.SetText((int)skill.SkillStartup);
                TextSkillDesc.SetText(skill.LevelDesc);
                TextSkillName.SetText(skill.Name);
            }
        }

        public void OnToggleValueChanged(bool iValue)
        {
            if (_allowToggleRefresh == false)
                return;

            // The handler receives no index, so it scans for the first toggle that is on and shows
            // that one.
            for (int i = 0; i < SkillToggles.Count; i++)
            {
                if (SkillToggles[i].isOn == true)
                {
                    UIAudioHelper.Play(eAudioType.Select);
                    RefreshSkillDesc(i);
                    break;
                }
            }
        }

        public void OnButtonIncreaseClicked()
        {
            UIAudioHelper.Play(eAudioType.Drag);
            if (Character == null)
            {
                return;
            }
            // Number of steps between level 1 and MaxLevel, used to map the level into the
            // scrollbar's 0 to 1 range; with MaxLevel 50, going from level 25 to 26 sets the value
            // to 25/49, about 0.51.
            float tItemCount = Character.MaxLevel - 1;
            _currentLevel = Mathf.Clamp(_currentLevel += 1, 1, Character.MaxLevel);

            _scrollbarSkipChange = true;
            ScrollbarLevel.value = (_currentLevel - 1) / tItemCount;
            RefreshInfo();
        }

        public void OnButtonDecreaseClicked()
        {
            UIAudioHelper.Play(eAudioType.Drag);

            if (Character == null)
            {
                return;
            }
            float tItemCount = Character.MaxLevel - 1;
            // Clamping keeps level 1 at 1, so decrease at the bottom only re-sends the same value.
            _currentLevel = Mathf.Clamp(_currentLevel -= 1, 1, Character.MaxLevel);

            _scrollbarSkipChange = true;
            ScrollbarLevel.value = (_currentLevel - 1) / tItemCount;
            RefreshInfo();
        }

        public void OnScrollBarCountChanged(float inValue)
        {

            if (Character == null)
            {
                return;
            }

            // Consumes the one move caused by code, then handles later user moves normally.
            if (_scrollbarSkipChange)
            {
                _scrollbarSkipChange = false;
                return;
            }

            float tItemCount = Character.MaxLevel - 1;
            // Inverse of the button mapping: with MaxLevel 50, a value of 0.5 gives floor(24.5)+1
            // = level 25, and a value of 1 gives level 50.
            _currentLevel = Mathf.Clamp(Mathf.FloorToInt(inValue * tItemCount) + 1, 1, Character.MaxLevel);

            RefreshInfo();
        }
    }
}
