/*
 * Draws a player's picture. Code -1 with a Facebook ID loads the Facebook picture into ImageIcon,
 * using the own-player request when the ID matches the saved player. Any other case looks up a
 * built-in picture by code and shows it through PictureUI, logging a warning if PictureUI or the
 * picture is missing.
 */
using ZalviMex;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    public class PlayerProfileIcon : MonoBehaviour
    {
        public const int PictureCodeFb = -1;

        public PlayerPictureIcon PictureUI;
        public Image ImageIcon;
        public eFbPicType PicType;

        public void Refresh(PlayerProfileInfo inInfo)
        {
            // A code of -1 without a Facebook ID falls through to the lookup by code.
            if(inInfo.PictureCode == PictureCodeFb && !string.IsNullOrEmpty(inInfo.FacebookID))
            {
                if(inInfo.FacebookID == ManagerSave.Player.FacebookID)
                {
                    // my self
                    Singleton<FacebookSingleton>.Instance.RequestPlayerPicture(ImageIcon);
                }
                else
                {
                    Singleton<FacebookSingleton>.Instance.RequestSetPicture(new FacebookPictureRequestData()
                    {
                        ID = inInfo.FacebookID,
                        ItsImage = ImageIcon,
                        ItsType = PicType
                    });
                }
            }
            else
            {
                var player = ManagerData.GameData.GetPlayerPictureById(inInfo.PictureCode);
                if (PictureUI != null && player != null)
                {
                    PictureUI.Refresh(player);
                }
                else
                {
                    Debug.LogWarning("PlayerProfileIcon failed by given: " + inInfo.PictureCode);
                }
            }
        }
    }
}
