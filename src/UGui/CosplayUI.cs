/*
 * Detail view for one skin of a character. Refresh stores the cosplay record, the player's owned
 * copy of the character and the character's static data. It shows the name, picture and icon, and
 * shows the ability bonuses only for non-default skins. It then calls RefreshButton, which derives
 * the makeup button state that CosplayType exposes.
 */
namespace UGui
{
    using UnityEngine;
    using UnityEngine.UI;

    public class CosplayUI : MonoBehaviour
    {
        public const string DefaultSkinMessage = "CosplayUI_DefaultSkin";

        public bool IsDefault = false;
        public Text CosplayNameText;
        public Image PictureImage;
        public Image IconImage;

        public CosplayAbilityUI AbilityUI;

        public Button MakeupButton;
        public EnumText ButtonText;

        protected unitCosplay Data;
        protected unitCharacter Character;
        protected baseCharacter CharacterData;

        private bool HaveCharacter;
        private bool HaveSkin;
        private MakeUpType ButtonType;

        public int CosplayId
        {
            get { return Data != null ? Data.ID : 0; }
        }

        public int CharacterId
        {
            get { return CharacterData.ID; }
        }

        public MakeUpType CosplayType
        {
            get { return ButtonType; }
        }

        public unitCosplay CosplayData
        {
            get { return Data; }
        }

        public void Refresh(unitCosplay inData, int inCharacterId)
        {
            this.Data = inData;
            // Null when the player does not own the character. RefreshButton relies on this.
            this.Character = ManagerSave.Player.FindCharacter(inCharacterId);
            this.CharacterData = ManagerData.GameData.GetCharacter(inCharacterId);
            this.IsDefault = Data == null || Data.ID == 0 ? true : false;

            // The default skin has no record name, so a localized message is shown instead.
            UIHelper.SetText(CosplayNameText, IsDefault ? LocalizeManager.Instance.GetMessage(DefaultSkinMessage) : Data.Name);

            if (PictureImage != null)
            {
                ManagerBundle.GameBundle.GetSpriteAsync(IsDefault ? CharacterData.PictureID : Data.Picture,
                (IsDefault ? E_BundleKind.CharacterAnime_Image : E_BundleKind.CosplayShopPic), PictureImage);
            }
            if (IconImage != null)
            {
                ManagerBundle.GameBundle.GetSpriteAsync(IsDefault ? CharacterData.IconID : Data.Icon,
                (IsDefault ? E_BundleKind.CharacterIcon : E_BundleKind.CosplayShopIcon), IconImage);
            }

            UIHelper.SetActive(AbilityUI, IsDefault == false);
            if (AbilityUI != null && Data != null)
            {
                AbilityUI.Refresh(Data.Ability);
            }

            RefreshButton();
        }
        public void RefreshButton()
        {
            HaveCharacter = Character != null;
            HaveSkin = IsDefault || ManagerSave.Player.HaveCosplay(Data.ID);

            bool bIsWearing = HaveCharacter && Character.CosplayId == CosplayId;
            // Checked in order: no character gives NoCharacter, an unowned skin gives NoCosplay, a
            // skin not worn gives HaveCosplay, and otherwise Done. For example, owning both the
            // character and the skin while wearing another skin gives HaveCosplay.
            ButtonType = HaveCharacter == false ? MakeUpType.NoCharacter : HaveSkin == false ? MakeUpType.NoCosplay : bIsWearing == false ? MakeUpType.HaveCosplay : MakeUpType.Done;

            // The button is clickable only for NoCosplay or HaveCosplay. The same enum value also
            // picks the button text.
            UIHelper.SetInteractable(MakeupButton, ButtonType == MakeUpType.HaveCosplay || ButtonType == MakeUpType.NoCosplay);
            UIHelper.SetEnum(ButtonText, (int)ButtonType);
        }
    }
}
