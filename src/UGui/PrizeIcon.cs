/*
 * Renders one reward entry in the UI from a PrizeData. SetPrize stores the data, clears leftovers
 * through Reset, colors the background by prize kind, then picks a branch. Equips, items,
 * materials and shop items are wrapped in their unit objects and drawn by PrizeGeneralIcon, while
 * characters, mix lists, experience and character fragments fill PrizeImage and the texts through
 * the Show methods. Unknown kinds show only the count and kind enums, and the count text is
 * blanked at the end for counts of one or less.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
namespace UGui
{
    public class PrizeIcon : MonoBehaviour
    {
        public GeneralIcon PrizeGeneralIcon;
        public Image PrizeImage;
        public Image PrizeType;
        public StarUI PrizeStar;
        public EnumIcon EnumTypeBg;
        public EnumText EnumTypeText;
        public EnumIcon EnumTypeIcon;
        public EnumIcon PropertyIcon;
        public Text Name;
        public Text Count;
        public Image ImageExpUp;
        public Image ImageLevelUp;
        public Text TextLevelUp;

        public EnumIcon FragmentFrame;
        public Image FragmentMask;

        public PrizeData Data { get; protected set; }
        /// <summary>
        /// Localization key for the mix item name format. When null or empty, ShowMixItem falls
        /// back to "MixItemName", and the message is formatted with the item name as {0}.
        /// </summary>
        public string MixItemNameKey;
        /// <summary>
        /// Follows the same fallback rule for fragment names, with "FragmentName" as the default
        /// key and the character name as {0}.
        /// </summary>
        public string FragmentNameKey;

        public void SetPrize(PrizeData inData)
        {
            Data = inData;

            Reset();

            // The kind's integer value drives EnumTypeBg here and, for unknown kinds, EnumTypeText
            // and EnumTypeIcon too.
            int kindEnum = (int)inData.eKind;
            UIHelper.SetEnum(EnumTypeBg, kindEnum);

            switch (inData.eKind)
            {
                case E_OwnerKind.Character:
                    ShowCharacter(inData);
                    break;
                case E_OwnerKind.Equip:
                    unitEquip itsEquip = new unitEquip();
                    itsEquip.Equip_SetInfo(inData.ID);
                    PrizeGeneralIcon.Refresh(itsEquip);
                    // Equips are the only kind that shows PropertyIcon. Reset leaves PropertyIcon
                    // as it was, so every branch sets it explicitly.
                    UIHelper.SetActive(PropertyIcon, true);
                    UIHelper.SetEnum(PropertyIcon, (int)itsEquip.Property);
                    break;
                case E_OwnerKind.Item:
                    unitItem itsItem = new unitItem();
                    itsItem.Item_SetInfo(inData.ID);
                    itsItem.OwnerCount = inData.Count;
                    PrizeGeneralIcon.Refresh(itsItem);
                    UIHelper.SetActive(PropertyIcon, false);
                    break;
                case E_OwnerKind.Material:
                    unitMaterial itsMaterial = new unitMaterial();
                    itsMaterial.Material_SetInfo(inData.ID);
                    itsMaterial.Count = inData.Count;
                    PrizeGeneralIcon.Refresh(itsMaterial);
                    UIHelper.SetActive(PropertyIcon, false);
                    break;
                case E_OwnerKind.ShopItem:
                    unitShopItem itsShopItem = new unitShopItem();
                    itsShopItem.SetInfo(inData.ID);
                    itsShopItem.Count = inData.Count;
                    PrizeGeneralIcon.Refresh(itsShopItem);
                    UIHelper.SetActive(PropertyIcon, false);
                    break;
                case E_OwnerKind.MixList:
                    ShowMixItem(inData);
                    break;
                case E_OwnerKind.Exp:
                    ShowExp(inData);
                    break;
                case E_OwnerKind.CharacterFragment:
                    ShowCharacterFragment(inData);
                    break;
                case E_OwnerKind.None:
                default:
                    UIHelper.SetText(Count, inData.Count.ToString());
                    UIHelper.SetEnum(EnumTypeText, kindEnum);
                    UIHelper.SetEnum(EnumTypeIcon, kindEnum);
                    UIHelper.SetActive(PropertyIcon, false);
                    break;
            }
            // Runs after every branch, so it also blanks counts written by ShowCharacterFragment
            // or ShowExp. For example, an Exp prize with Count 1 and a CharacterExp shows no total
            // exp difference, while a Count of 2 stays visible.
            if (inData.Count <= 1)
            {
                UIHelper.SetText(Count, string.Empty);
            }
        }

        /// <summary>
        /// 回復狀態，為了解決物件放到cache上後內容物自動留下的問題，所以強制回復成預設
        /// </summary>
        private void Reset()
        {
            // PropertyIcon, EnumTypeText and EnumTypeIcon are not restored here. Each SetPrize
            // branch sets PropertyIcon itself, while the two EnumType widgets are written only for
            // unknown kinds.
            UIHelper.SetText(Name, string.Empty);
            UIHelper.SetText(Count, string.Empty);
            UIHelper.SetActive(Count, true);
            UIHelper.SetStar(PrizeStar, 0);
            UIHelper.SetActive(PrizeImage, true);
            UIHelper.SetActive(ImageExpUp, false);
            UIHelper.SetActive(ImageLevelUp, false);
            UIHelper.SetActive(TextLevelUp, false);

            UIHelper.SetActive(FragmentFrame, false);
            UIHelper.SetEnable(FragmentMask, false);
        }

        public void ShowCharacterFragment(PrizeData inData)
        {
            // The public Show methods do not call Reset, so when used outside SetPrize they change
            // only the widgets they touch.
            baseCharacter character = ManagerData.GameData.GetCharacter(inData.ID);

            ManagerBundle.GameBundle.GetSpriteAsync(character.IconID, E_BundleKind.Icon_Characters, PrizeImage, true);
            // With FragmentNameKey empty, the "FragmentName" message is used as the format, and
            // the character's name fills {0}.
            string itsKey = string.IsNullOrEmpty(FragmentNameKey) ? "FragmentName" : FragmentNameKey;
            string itsText = string.Format(LocalizeManager.Instance.GetMessage(itsKey), character.Name);
            UIHelper.SetText(Name, itsText);
            UIHelper.SetActive(PropertyIcon, false);
            UIHelper.SetEnum(FragmentFrame, (int)character.JoinType);
            UIHelper.SetActive(FragmentFrame, true);
            UIHelper.SetEnable(FragmentMask, true);
            UIHelper.SetText(Count, inData.Count.ToString());
        }

        public void ShowCharacter(PrizeData inData)
        {
            baseCharacter character = ManagerData.GameData.GetCharacter(inData.ID);

            ManagerBundle.GameBundle.GetSpriteAsync(character.IconID, E_BundleKind.Icon_Characters, PrizeImage, true);
            UIHelper.SetText(Name, character.Name);
            UIHelper.SetActive(PropertyIcon, false);
        }

        public void ShowMixItem( PrizeData inData)
        {
            // Looks up the mix, then the item named by its gift's GiftID, so the icon and name
            // come from that item rather than from the mix itself.
            baseMix mixData = ManagerData.GameData.GetMix(inData.ID);
            int itemId = mixData.Gift.GiftID;
            baseItem itemData = ManagerData.GameData.GetItem(itemId);

            ManagerBundle.GameBundle.GetSpriteAsync(itemData.IconID, E_BundleKind.Icon_Items, PrizeImage, true);
            string itsKey = string.IsNullOrEmpty(MixItemNameKey) ? "MixItemName" : MixItemNameKey;
            string itsText = string.Format(LocalizeManager.Instance.GetMessage(itsKey), itemData.Name);
            UIHelper.SetText(Name, itsText);
            UIHelper.SetActive(PropertyIcon, false);
        }

        public void ShowExp(PrizeData inData)
        {
            baseCharacter character = ManagerData.GameData.GetCharacter(inData.ID);
            // A level-up is shown only when CharacterExp exists and reports IsLevelUp; otherwise
            // the exp-up image is shown instead.
            bool haveLevelUp = inData.CharacterExp != null && inData.CharacterExp.IsLevelUp;
            ManagerBundle.GameBundle.GetSpriteAsync(character.IconID, E_BundleKind.Icon_Characters, PrizeImage, true);

            UIHelper.SetActive(ImageLevelUp, haveLevelUp);
            UIHelper.SetActive(TextLevelUp, haveLevelUp);
            UIHelper.SetActive(ImageExpUp, haveLevelUp == false);

            if (haveLevelUp)
            {
                // For example, LevelDiff 2 shows "+2", and the Count text is left as Reset cleared
                // it.
                UIHelper.SetText(TextLevelUp, "+" + inData.CharacterExp.LevelDiff);
            }
            else
            {
                // Without CharacterExp the plain prize count is shown; with it, TotalExpDiff is
                // shown instead.
                UIHelper.SetText(Count, inData.CharacterExp == null ? inData.Count.ToString() : inData.CharacterExp.TotalExpDiff.ToString());
            }
            UIHelper.SetText(Name, character.Name);
            UIHelper.SetActive(PropertyIcon, false);
        }
    }
}
