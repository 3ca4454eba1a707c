/*
 * Shows the player's profile: picture, gender, name, ID, friend code, supporter character and
 * crystal counts. BeforeOpen fills everything from the saved player data and asks the server for
 * crystal counts, which arrive later through a callback. Editing the picture or the supporter
 * opens a picker panel, and a server request is sent only when the choice differs from the current
 * value. The picture icon is redrawn after a successful answer, and the supporter icon after any
 * answer. The password button is hidden on every open.
 */
using ZalviMex;
using ZalviMex.NetworkData;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    public class PersonalPanel : BaseUiPanel
    {
        public new const string Name = "UGuiPrefabs/PersonalPanel";
        /// <summary>
        /// Placeholder shown for an empty friend code and, from Awake on, in the two crystal texts.
        /// </summary>
        public const string StrEmpty = "--";

        public PlayerProfileIcon ProfileIcon;
        public CharacterIcon SupporterIcon;

        public EnumIcon PlayerSexual;
        public Text PlayerName;
        public Text TextMyId;
        public Text TextFriendCode;
        public Text TextFreeCrystal;
        public Text TextShopCrystal;
        public CountNumberUI NumberBuyCrystal;
        public CountNumberUI NumberFreeCrystal;
        public Button ButtonPassword;
        public EnumText EnumPassword;

        public PersonalPanel()
        {

        }

        private void Awake()
        {
            UIHelper.SetText(TextFreeCrystal, StrEmpty);
            UIHelper.SetText(TextShopCrystal, StrEmpty);
        }

        public override void BeforeOpen()
        {
            RefreshProfileIcon();
            UIHelper.SetEnum(PlayerSexual, ManagerSave.Player.Gender);
            UIHelper.SetText(PlayerName, ManagerSave.Player.PlayerName);
            RefreshSupporter();
            UIHelper.SetText(TextMyId, ManagerSave.Player.PlayerID);
            UIHelper.SetText(TextFriendCode, string.IsNullOrEmpty(ManagerSave.Player.FriendCode) ? StrEmpty : ManagerSave.Player.FriendCode);

            // The request is asynchronous, so the panel opens before the crystal counts are known.
            SendShowCrystalInfoToServer();
            UIHelper.SetActive(ButtonPassword, false);
        }

        #region NGUI button events

        /// <summary>
        /// [Attribute] NGUI 按下按鈕時會執行的 function
        /// </summary>
        public void OnButtonCloseClicked()
        {
            UIAudioHelper.Play(eAudioType.Cancel, 0f, 1f);
            ClosePanel(null);
        }

        private void SendShowCrystalInfoToServer()
        {
            ManagerConnect.Info.RequestCrystalInfo((bool ret, ResponseCrystalInfo callback) =>
            {
                // On a failed request both counters keep their previous values.
                if (!ret)
                    return;
                SetCrystalFree(callback.free);
                SetCrystalShop(callback.buy);
            });
        }

        /// <summary>
        /// The counter widgets are optional; when one is not assigned, its value is dropped.
        /// </summary>
        private void SetCrystalFree(int inValue)
        {
            if (NumberFreeCrystal != null)
            {
                NumberFreeCrystal.SetNumber(inValue);
            }
        }

        private void SetCrystalShop(int inValue)
        {
            if (NumberBuyCrystal != null)
            {
                NumberBuyCrystal.SetNumber(inValue);
            }
        }

        public void OnButtonEditorPictureClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter, 0f, 1f);
            PickPlayerPicturePanel panel = CanvasControl.Instance.ShowPanel<PickPlayerPicturePanel>("UGuiPrefabs/PickPlayerPicturePanel", null);
            if (panel != null)
            {
                // The picker gets the current picture code and reports the chosen one. Choosing
                // the current picture sends nothing.
                panel.Refresh((int ret) =>
                {
                    if (ret != ManagerSave.Player.PictureCode)
                    {
                        // 編輯頭像.
                        SendChangeProfilePictureToServer(ret);
                    }
                },
                ManagerSave.Player.PictureCode);
            }
        }

        public void OnButtonSetPasswordClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter, 0f, 1f);
            SetPasswordPanel panel = CanvasControl.Instance.ShowPanel<SetPasswordPanel>("UGuiPrefabs/SetPasswordPanel", null);
        }

        public void OnButtonSupporterClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter, 0f, 1f);
            // 設定夥伴
            var panel = CanvasControl.Instance.ShowPanel<SelectCharacterPanel>("UGuiPrefabs/SelectCharacter2Panel", null);
            if (panel == null)
            {
                // error
                return;
            }
            // Opens the SelectCharacter2Panel prefab as a SelectCharacterPanel, offering all
            // characters and passing the current supporter ID.
            panel.Refresh(eSelectCharacterType.All, ManagerSave.Player.SupportId, (ret) =>
            {
                // Reselecting the current supporter stops here, with no voice and no request.
                if (ret == ManagerSave.Player.SupportId)
                {
                    return;
                }
                // 有選取不同的夥伴才向 Server 送出訊號
                unitCharacter character = ManagerSave.Player.FindCharacter(ret);
                // The chosen ID is looked up among the player's characters, and that character's
                // win voice plays as the change is sent.
                if (character != null)
                {
                    unitCharacterHelper.PlayVoiceWin(character);
                }
                // The request sends the found character's DataID. The supporter icon is then
                // redrawn from saved player data, whatever the result.
                ManagerConnect.Info.RequestChangeLeader(character.DataID, ((bool inResult, ResponseChangeLeader inResponse) =>
                {
                    RefreshSupporter();
                }));
            }
            );
        }

        #endregion NGUI button events

        private void SendChangeProfilePictureToServer(int inCode)
        {
            ManagerConnect.Info.RequestSetPictureCode(inCode, (bool ret, ResponsePictureCode response) =>
            {
                if (!ret)
                {
                    // error
                    return;
                }
                // Only a successful answer redraws the icon; on failure the old picture stays.
                RefreshProfileIcon();
            });
        }

        private void RefreshProfileIcon()
        {
            if (ProfileIcon != null)
            {
                // The icon is built from the picture code plus the Facebook ID, both taken from
                // saved player data.
                ProfileIcon.Refresh(new PlayerProfileInfo()
                {
                    FacebookID = ManagerSave.Player.FacebookID,
                    PictureCode = ManagerSave.Player.PictureCode,
                });
            }
        }

        private void RefreshSupporter()
        {
            if (SupporterIcon != null)
            {
                SupporterIcon.Refresh(ManagerSave.Player.FindCharacter(ManagerSave.Player.SupportId));
            }
        }
    }
}
