/*
 * Icon for one character in the album lists. Refresh decides unlock state: pets must be owned by
 * the player, enemies need their unlock event flag. It then sets the join-type visuals, lock
 * overlays, new badge, name and level. It loads the character sprite only when unlocked and
 * returns the unlock state so callers can count it. Focus toggles the highlight object.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    public class AlbumComboIcon : MonoBehaviour
    {
        #region Variable
        public int CharID = 0;

        public bool IsExist
        {
            get { return bExist; }
        }
        private bool bExist = false;
        #endregion

        #region UI
        public Image CharacterImage;
        public EnumIcon EnumJoin;
        public EnumIcon EnumBar;
        public EnumIcon EnumCard;

        public GameObject MaskObject;
        public GameObject BackObject;

        public Text NameText;
        public GameObject FocusObject;

        public Button IconButton;
        public Button TestButton;

        public GameObject NewObject;
        public Text TextLv;
        #endregion

        #region Public Methods
        public bool Refresh(int inID, bool bPet = true)
        {
            // Looks up the character data by id, then uses the data overload.
            return Refresh(ManagerData.GameData.GetCharacter(inID), bPet);
        }

        public bool Refresh(baseCharacter inData, bool bPet = true)
        {
            CharID = inData.ID;

            // Exist
            bExist = bPet ? ManagerSave.Player.CheckCharacter(inData.ID) : ZalviMex.AlbumHelper.IsEnemyUnlock(inData.UnlockEventFlag);
            
            // Enum
            int _nJoinValue = (int)inData.JoinType;
            // One join-type value drives all three enum icons.
            UIHelper.SetEnum(EnumJoin, _nJoinValue);
            UIHelper.SetEnum(EnumBar, _nJoinValue);
            UIHelper.SetEnum(EnumCard, _nJoinValue);

            // Lock
            UIHelper.SetActive(EnumJoin, true);
            UIHelper.SetActive(EnumCard, bExist);
            // Unlocked shows the card and mask; locked shows only the back.
            UIHelper.SetActive(MaskObject, bExist);
            UIHelper.SetActive(BackObject, !bExist);
            // The new badge only applies to pets; enemy icons always hide it.
            UIHelper.SetActive(NewObject, bPet ? ManagerSave.Player.IsNewCharacter(CharID) : false);

            // Text
            UIHelper.SetText(NameText, inData.Name);
            UIHelper.SetActive(TextLv, bExist);
            if (TextLv != null && bExist)
            {
                // The level comes from the player's saved character with the same id, also when
                // the icon is refreshed as an enemy.
                unitCharacter _character = ManagerSave.Player.FindCharacter(inData.ID);
                UIHelper.SetText(TextLv, string.Format("Lv{0}", _character.Level));
            }

            // Icon
            if (bExist) { ManagerBundle.GameBundle.GetSpriteAsync(inData.IconID, E_BundleKind.Icon_Characters, CharacterImage); }

            return bExist;
        }

        public void Focus(bool bActive)
        {
            UIHelper.SetActive(FocusObject, bActive);
        }
        #endregion
    }
}
