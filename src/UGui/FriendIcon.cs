/*
 * One entry in a friend list. Refresh(Hashtable) copies the friend's player ID, name, character,
 * equipment, type, skill levels and outfit ID from a table into fields, then calls OnRefresh to
 * draw them. OnRefresh hides the icon's widgets when there is no character; otherwise it fills the
 * portrait, level, friendship progress, name colour and equipment. Focus has no field of its own:
 * it is read from and written to the active state of ImageFocus, and SetFocus reports the change
 * through FocusChangeNotify.
 */
using ZalviMex;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    public class FriendIcon : BaseChildComponent
    {
        #region Field
        public const string LvFormat = "Lv.{0}";

        public Image ImageIcon;

        public Image ImageFocus;

        public Button ButtonIcon;

        public EnumIcon PropertyIcon;

        public EnumIcon FriendShipRankIcon;

        public EnumColor NameColor;

        public Text TextName;

        public Text LabelLevel;

        public Text TextLevel;

        public Text TextFriendship;

        public Text TextEquipLv;

        public Text TextEqupiName;

        public EnumIcon TypeIcon;

        public EnumIcon CharType;

        public EnumIcon EquipType;

        public Image EquipImage;

        public Action<FriendIcon, bool> FocusChangeNotify;

        public unitEquip EquipData;

        /// <summary>
        /// 好友序列 ID
        /// </summary>
        public string FriendID;

        /// <summary>
        /// 好友角色名稱
        /// </summary>
        public string FriendName;

        public eFriendType FriendType;

        /// <summary>
        /// 一般角色外觀設定
        /// 當角色換裝時使用
        /// </summary>
        public int CosplayId;

        /// <summary>
        /// 角色賽職技能等級
        /// 0 1 2
        /// </summary>
        public int[] FriendSkillLv = new int[3];
        #endregion Field

        #region Property

        public unitCharacter Character
        {
            // Data is cast on each read, so it must hold a unitCharacter or be null.
            get { return (unitCharacter)this.Data; }
        }

        public unitEquip Equip
        {
            get { return this.EquipData; }
        }

        public bool ShowFriendShipRank
        {
            get { return UIHelper.GetActive(this.FriendShipRankIcon); }
            set { UIHelper.SetActive(this.FriendShipRankIcon, value); }
        }

        public bool Focus
        {
            get
            {
                return UIHelper.GetActive(this.ImageFocus);
            }

            set
            {
                UIHelper.SetActive(this.ImageFocus, value);
            }
        }

        public override void OnRefresh()
        {
            // Each widget is toggled with the data, so an icon without a character shows nothing
            // rather than values left from earlier data.
            bool hasData = this.Data != null;
            UIHelper.SetActive(PropertyIcon, hasData);
            UIHelper.SetActive(ImageIcon, hasData);
            UIHelper.SetActive(FriendShipRankIcon, hasData);
            UIHelper.SetActive(ImageFocus, hasData);
            UIHelper.SetActive(ButtonIcon, hasData);
            UIHelper.SetActive(LabelLevel, hasData);
            UIHelper.SetActive(TextLevel, hasData);
            UIHelper.SetActive(TextFriendship, hasData);
            UIHelper.SetActive(TextName, hasData);
            UIHelper.SetActive(TextEqupiName, hasData);
            UIHelper.SetActive(TextEquipLv, hasData);
            UIHelper.SetActive(EquipImage, hasData);

            if (!hasData)
            {
                return;
            }

            ManagerBundle.GameBundle.GetSpriteAsync(
                Character.Icon,
                E_BundleKind.Icon_Characters,
                this.ImageIcon);

            // The property icon comes from the equipment, not the character, and is None when
            // there is no equipment.
            int property = (int)(EquipData == null ?
                E_Property.None : EquipData.Property);
            UIHelper.SetEnum(PropertyIcon, property);
            // The friendship rank icon uses the character's Mood as its state.
            UIHelper.SetEnum(FriendShipRankIcon, (int)Character.Mood);

            int cur, max;
            // Progress is shown as current over maximum; for example, 3 and 10 become "3/10".
            Character.GetMoodRank(out cur, out max);
            UIHelper.SetText(
                TextFriendship,
                cur + "/" + max);

            UIHelper.SetText(
                TextName,
                FriendName);
            UIHelper.SetText(
                TextLevel,
                Character.Level.ToString());

            // Equipment with DataID 0 is treated the same as no equipment for the texts and the
            // image's enabled state.
            if (EquipData != null && EquipData.DataID != 0)
            {
                // An equipment level of 5 becomes "Lv.5".
                UIHelper.SetText(
                   TextEquipLv,
                   string.Format(LvFormat, EquipData.Level));
                UIHelper.SetText(
                    TextEqupiName,
                    EquipData.Name);
                UIHelper.SetEnable(
                    EquipImage,
                    true);
            }
            else
            {
                UIHelper.SetText(
                   TextEquipLv,
                   string.Empty);
                UIHelper.SetText(
                    TextEqupiName,
                    LocalizeManager.Instance.GetMessage("PrepareFriendPanel_NoEquip"));
                UIHelper.SetEnable(
                    EquipImage,
                    false);
            }

            // FriendTypeIcon
            UIHelper.SetEnum(this.TypeIcon, (int)this.FriendType);

            //CharacterTypeIcon
            UIHelper.SetEnum(this.CharType, (int)Character.Feature);

            // Name colour state 0 is used for User friends, and 1 for every other friend type.
            UIHelper.SetEnum(
                NameColor,
                this.FriendType == eFriendType.User ? 0 : 1);

            // EquipTypeIcon
            if (EquipData != null)
            {
                // The equipment sprite is requested whenever EquipData exists, including DataID 0,
                // where the image was disabled above.
                ManagerBundle.GameBundle.GetSpriteAsync(EquipData.Icon, E_BundleKind.Icon_Equips, EquipImage);
            }
        }

        #endregion Property

        #region Public
        public void Refresh(Hashtable inHashtable)
        {
            // The keys PlayerID, PlayerName, Character, Equip, EquipLv, FriendType and cosplay are
            // required and cast directly, so a missing key or wrong type throws. Numeric values
            // must be boxed ints.
            FriendID = (string)inHashtable["PlayerID"];
            FriendName = (string)inHashtable["PlayerName"];
            Data = (unitCharacter)inHashtable["Character"];

            EquipData = (unitEquip)inHashtable["Equip"];
            // Level is written onto the unitEquip object taken from the table, so Equip must not
            // be null, and the object stored in the table is changed.
            EquipData.Level = (int)inHashtable["EquipLv"];

            // FriendType arrives as a boxed int and is unboxed before converting to the enum.
            FriendType = (eFriendType)(int)inHashtable["FriendType"];
            // character_rank_skill is optional; when it is absent, FriendSkillLv keeps its
            // previous array, which starts as three zeros.
            if (inHashtable.ContainsKey("character_rank_skill"))
            {
                FriendSkillLv = (int[])inHashtable["character_rank_skill"];
            }
            CosplayId = (int)inHashtable["cosplay"];

            OnRefresh();
        }

        public void SetFocus(bool inValue)
        {
            Focus = inValue;

            if (FocusChangeNotify != null)
            {
                // Listeners get the value read back from ImageFocus after the change.
                FocusChangeNotify(this, Focus);
            }
        }
        #endregion Public
    }
}
