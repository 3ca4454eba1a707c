/*
 * Displays one character as a list icon, with portrait, type and mood icons, name, nickname, level
 * and a new marker, plus focus and selection states. Refresh stores the data and calls OnRefresh.
 * OnRefresh creates the focus effect once, shows or hides the children according to whether data
 * is set, and fills them from the character. SetFocus and SetSelected change a state and notify
 * listeners through the matching delegate. Resort re-sorts the focus effect's particle renderers
 * against a given canvas.
 */
namespace UGui
{
    using System;
    using UGui;
    using UnityEngine;
    using UnityEngine.UI;

    
    public class CharacterIcon : BaseChildComponent
    {
        public Image ImageIcon;
        public Image ImagePicture;
        public Image ImageSelected;
        public Image ImageNew;
        public Image ImageUp;
        public GameObject FocusPrefab;
        /// <summary>
        /// Created from FocusPrefab on the first OnRefresh and reused afterwards.
        /// </summary>
        [HideInInspector] public GameObject ObjectFocus;
        public Button ButtonIcon;

        public EnumIcon PropertyIcon;
        public EnumIcon FeatureIcon;
        public EnumIcon MoodIcon;
        public EnumIcon JoinTypeBackIcon;
        public EnumIcon JoinTypeFrontIcon;
        
        public Text TextName;
        public Text TextCustomName;
        public Text TextLevel;
        public Text LabelAwardTime;
        public Text TextAwardTime;
        public Text LabelMood;
        public Text TextMood;
        public Text TextBreed;
        public Text TextDesc;
        /// <summary>
        /// Listeners receive this icon and the new state.
        /// </summary>
        public Action<CharacterIcon, bool> OnToggleValueChanged;
        public Action<CharacterIcon, bool> FocusChangeNotify;
        public Action<CharacterIcon, bool> SelectedChangeNotify;
        public bool ShowMaxLevel = true;

        /// <summary>
        /// Explicit cast of the base Data; it throws if Data holds some other type.
        /// </summary>
        public unitCharacter Character
        {
            get { return (unitCharacter)Data; }
        }

        /// <summary>
        /// Each of these flag properties reads and writes the active state of one child object.
        /// </summary>
        public bool ShowMood
        {
            get { return (MoodIcon as MonoBehaviour).GetActive(); }
            set { (MoodIcon as MonoBehaviour).SetActive(value); }
        }

        public bool Focus
        {
            get { return UIHelper.GetActive(ObjectFocus); }
            set { UIHelper.SetActive(ObjectFocus, value); }
        }
        public bool Selected
        {
            get { return (ImageSelected as MonoBehaviour).GetActive(); }
            set { (ImageSelected as MonoBehaviour).SetActive(value); }
        }

        public bool ShowUp
        {
            get { return (ImageUp as MonoBehaviour).GetActive(); }
            set { (ImageUp as MonoBehaviour).SetActive(value); }
        }

        public bool New
        {
            get { return (ImageNew as MonoBehaviour).GetActive(); }
            set { (ImageNew as MonoBehaviour).SetActive(value); }
        }

        /// <summary>
        /// Only acts once the focus object exists, that is after OnRefresh has created it.
        /// </summary>
        public void Resort(Canvas inCanvas)
        {
            if (ObjectFocus != null)
                CanvasControl.ParticleRendererResort(ObjectFocus, inCanvas);
        }


        public override void OnRefresh()
        {
            // Created only once per icon; parenting with worldPositionStays false keeps the
            // prefab's local layout under this icon, and the -1 z offset is then applied locally.
            if (ObjectFocus == null && FocusPrefab != null)
            {
                ObjectFocus = Instantiate(FocusPrefab) as GameObject;
                ObjectFocus.transform.SetParent(transform, false);
                ObjectFocus.transform.localPosition = new Vector3(0, 0, -1);
            }

            // An empty slot hides these children and returns before anything reads Character.
            bool bValid = Data != null;

            (PropertyIcon as MonoBehaviour).SetActive(bValid);
            (FeatureIcon as MonoBehaviour).SetActive(bValid);
            (ImageIcon as MonoBehaviour).SetActive(bValid);
            (ImagePicture as MonoBehaviour).SetActive(bValid);
            (MoodIcon as MonoBehaviour).SetActive(bValid);
            UIHelper.SetActive(ObjectFocus, bValid);
            (ButtonIcon as MonoBehaviour).SetActive(bValid);
            (TextLevel as MonoBehaviour).SetActive(bValid);
            (LabelAwardTime as MonoBehaviour).SetActive(bValid);
            (TextAwardTime as MonoBehaviour).SetActive(bValid);
            (LabelMood as MonoBehaviour).SetActive(bValid);
            (TextMood as MonoBehaviour).SetActive(bValid);
            (TextBreed as MonoBehaviour).SetActive(bValid);
            (TextDesc as MonoBehaviour).SetActive(bValid);
            (TextName as MonoBehaviour).SetActive(bValid);
            (TextCustomName as MonoBehaviour).SetActive(bValid);
            (JoinTypeBackIcon as MonoBehaviour).SetActive(bValid);
            (JoinTypeFrontIcon as MonoBehaviour).SetActive(bValid);
            if (!bValid)
                return;

            ManagerBundle.GameBundle.GetSpriteAsync(Character.Icon, E_BundleKind.Icon_Characters, ImageIcon, true);
            ManagerBundle.GameBundle.GetSpriteAsync(Character.Picture, E_BundleKind.Characters, ImagePicture, true);
            PropertyIcon.SetEnum((int)Character.Property);
            FeatureIcon.SetEnum((int)Character.Feature);
            MoodIcon.SetEnum((int)Character.Mood);
            JoinTypeBackIcon.SetEnum((int)Character.Info.JoinType);
            JoinTypeFrontIcon.SetEnum((int)Character.Info.JoinType);
            int id = 0;
            int max = 0;
            // Fills id and max, which are shown below as a fraction such as 3/5.
            Character.GetMoodRank(out id, out max);
            RefreshNewFlag();
            TextMood.SetText(id + "/" + max);
            TextBreed.SetText(Character.Breed);
            TextDesc.SetText(Character.Description);
            TextName.SetText(Character.Name);
            // With no custom name the text is cleared, so a reused icon drops the previous
            // character's nickname.
            if (!string.IsNullOrEmpty(Character.CustomName))
                TextCustomName.SetText(Character.CustomName);
            else
                TextCustomName.SetText(string.Empty);
            RefreshLevel();

            // Stops any coroutine started on this icon.
            StopAllCoroutines();
        }

        public void Refresh(unitCharacter inData)
        {
            Data = inData;
            OnRefresh();
        }

        public void SetFocus(bool inValue)
        {
            Focus = inValue;
            // Passes Focus as read back from the focus object, not inValue.
            if (FocusChangeNotify != null)
                FocusChangeNotify(this, Focus);
        }

        public void SetSelected(bool inValue)
        {
            Selected = inValue;
            // Unlike SetFocus, this passes the requested value directly.
            if (SelectedChangeNotify != null)
                SelectedChangeNotify(this, inValue);
        }

        public void RefreshNewFlag()
        {
            // The new marker follows the player's saved new-character record for this id.
            ImageNew.SetActive(ManagerSave.Player.IsNewCharacter(Character.DataID));
        }

        private void RefreshLevel()
        {
            // Level 5 of 50 shows Lv.5/50, or Lv.5 with ShowMaxLevel off.
            if (ShowMaxLevel)
                TextLevel.SetText(string.Format("Lv.{0}/{1}", Character.Level, Character.MaxLevel));
            else
                TextLevel.SetText(string.Format("Lv.{0}", Character.Level));
        }
    }
}
