/*
 * One skin tile in a character's cosplay shop grid. Refresh binds a cosplay record, looks up its
 * character and shop product, and treats ID 0 as the character's default look. It then loads the
 * picture and icon asynchronously and calls RefreshStatus. RefreshStatus sets the not-owned label,
 * the sale badge and the worn marker from the player's save. Focus and Selected are simply the
 * visibility of two marker objects. SetFocus and SetSelected also notify the owning list through
 * their delegates.
 */
namespace UGui
{
    using UnityEngine;
    using UnityEngine.UI;
    using Util;

    public class CosplayShopIcon : MonoBehaviour
    {
        public bool IsDefault = false;

        public Image PictureImage;
        public Image IconImage;

        public GameObject ObjectFocus;
        public GameObject ImageSelected;
        public GameObject NoHaveText;
        public ShopGoodIcon OnSaleGood;

        protected unitCosplay Data;
        protected ShopProduct ShopData;
        private bool HaveSkin;

        /// <summary>
        /// Set by CosplayShopIconList to the tile's list position. ScrollToIcon turns it into a
        /// grid column and row.
        /// </summary>
        public int IconIndex = 0;//用於地圖定位。

        public System.Action<CosplayShopIcon, bool> FocusChangeNotify;
        public System.Action<CosplayShopIcon, bool> SelectedChangeNotify;

        public int CosplayId
        {
            get { return Data != null ? Data.ID : 0; }
        }

        public int CharacterId
        {
            get { return CharacterData.ID; }
        }

        public unitCosplay CosplayData
        {
            get { return Data; }
        }

        public baseCharacter CharacterData { get; protected set; }

        public ShopProduct ShopInfo
        {
            get { return ShopData; }
        }

        /// <summary>
        /// True only when a product exists, is enabled, and the current time lies within StartTime
        /// and EndTime inclusive.
        /// </summary>
        public bool CouldShop
        {
            get { return ShopData != null && ShopData.Enable && ShopData.StartTime <= DateTimeHelper.DateTimeNow && DateTimeHelper.DateTimeNow <= ShopData.EndTime; }
        }

        /// <summary>
        /// Builds a new unitCharacter on each access, not the player's saved one, set to this
        /// tile's character and cosplay ID.
        /// </summary>
        public unitCharacter Character
        {
            get
            {
                var character = new unitCharacter();
                character.Character_SetInfo(CharacterId);
                character.CosplayId = CosplayId;
                return character;
            }
        }

        public bool HaveCharacter
        {
            get { return ManagerSave.Player.CheckCharacter(CharacterId); }
        }

        /// <summary>
        /// The default look always counts as owned.
        /// </summary>
        public bool PlayerHaveSkin
        {
            get { return IsDefault || ManagerSave.Player.HaveCosplay(Data.ID); }
        }

        /// <summary>
        /// False when the player does not own the character.
        /// </summary>
        public bool IsWearing
        {
            get
            {
                var character = ManagerSave.Player.FindCharacter(CharacterId);
                if (character == null)
                {
                    return false;
                }
                return character.CosplayId == Data.ID;
            }
        }

        public bool Focus
        {
            get { return UIHelper.GetActive(ObjectFocus); }
            set { UIHelper.SetActive(ObjectFocus, value); }
        }

        public bool Selected
        {
            get { return UIHelper.GetActive(ImageSelected); }
            set { UIHelper.SetActive(ImageSelected, value); }
        }

        public void Refresh(unitCosplay inData)
        {
            this.Data = inData;
            this.CharacterData = ManagerData.GameData.GetCharacter(this.Data.CharacterId);
            this.ShopData = ManagerData.GameData.GetShopProduct(this.Data.ShopId);
            // ID 0 marks the default-look entry that CosplayShopIconList appends.
            this.IsDefault = Data == null || Data.ID == 0 ? true : false;

            if (PictureImage != null)
            {
                // The default tile loads the character's own art bundles. The others load the
                // cosplay shop bundles.
                ManagerBundle.GameBundle.GetSpriteAsync(IsDefault ? CharacterData.PictureID : Data.Picture,
                (IsDefault ? E_BundleKind.CharacterAnime_Image : E_BundleKind.CosplayShopPic), PictureImage);
            }
            if (IconImage != null)
            {
                ManagerBundle.GameBundle.GetSpriteAsync(IsDefault ? CharacterData.IconID : Data.Icon,
                (IsDefault ? E_BundleKind.CharacterIcon : E_BundleKind.CosplayShopIcon), IconImage);
            }

            RefreshStatus();
        }

        public void RefreshStatus()
        {
            HaveSkin = this.PlayerHaveSkin;

            UIHelper.SetActive(NoHaveText, HaveSkin == false);

            // The sale badge appears only for an unowned skin whose product is currently sellable.
            // It shows the product's first good.
            bool bShowShopIcon = HaveSkin == false && CouldShop;
            UIHelper.SetActive(OnSaleGood, bShowShopIcon);
            if (OnSaleGood != null && bShowShopIcon)
            {
                OnSaleGood.Refresh(ShopData.Goods[0]);
            }
            // Marked only when the player owns both the character and this skin and the character
            // is currently wearing it.
            Selected = HaveCharacter && HaveSkin && ManagerSave.Player.FindCharacter(Data.CharacterId).CosplayId == Data.ID;
        }

        public void SetFocus(bool inValue)
        {
            Focus = inValue;
            if (this.FocusChangeNotify != null)
            {
                // Passes the state read back from the marker object rather than inValue.
                this.FocusChangeNotify(this, Focus);
            }
        }

        public void SetSelected(bool inValue)
        {
            Selected = inValue;
            if (this.SelectedChangeNotify != null)
            {
                this.SelectedChangeNotify(this, inValue);
            }
        }
    }
}
