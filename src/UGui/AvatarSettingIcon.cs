/*
 * Draws one avatar slot. An ID above zero shows the character icon and its equipment's property,
 * and an ID of zero shows the empty placeholder. The leader flag toggles a badge and either
 * restarts or rewinds a tween.
 */
using DG.Tweening;
using ZalviMex;
using UnityEngine;
using UnityEngine.UI;


namespace UGui
{
    public class AvatarSettingIcon : MonoBehaviour
    {
        public CharacterIcon CharacterObject;
        public EnumIcon PropertyIcon;
        public GameObject NoneObject;
        public GameObject LeaderIcon;

        public DOTweenAnimation ItsTween;

        
        public AvatarSetting Data;

        public void Refresh(AvatarSetting inAvatar, bool bLeader)
        {
            Data = inAvatar;

            UIHelper.SetActive(LeaderIcon, bLeader);
            UIHelper.SetActive(CharacterObject, Data.ID > 0);
            UIHelper.SetActive(NoneObject, Data.ID == 0);
            
            if (inAvatar.ID > 0)
            {
                CharacterObject.ShowMaxLevel = false;
                CharacterObject.Refresh(Data.NewUnitCharacter);

                var equip = ManagerData.GameData.GetEquip(inAvatar.EquipID);
                // Equipment that is not enabled shows E_Property.None instead of its property.
                PropertyIcon.SetImage((int)(equip.Enable ? equip.Property : E_Property.None));
            }

            if (ItsTween != null)
            {
                // Non-leader slots are rewound to the tween's start pose.
                if (bLeader)
                    ItsTween.DORestart();
                else
                    ItsTween.DORewind();
            }
        }
    }
}
