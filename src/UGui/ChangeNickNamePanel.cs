/*
 * Lets the player set or change one character's custom nickname. Refresh fills the panel from a
 * character and prices the change. OnChangeNameClicked checks the typed name and the cost, then
 * asks for confirmation. ChangeNickName sends the request and, on success, locks the panel and
 * pushes the new name into an open CharacterInfoPanel. characterData and isFree are set by Refresh
 * and read by both later steps, so Refresh must run before either button is used.
 */
namespace UGui
{
    using ZalviMex.NetworkData;
    using UnityEngine;
    using UnityEngine.UI;
    public class ChangeNickNamePanel : BaseUiPanel
    {
        public const string Name = "UGuiPrefabs/ChangeNickNamePanel";
        /// <summary>
        /// Ticket id handed to CostUi; when CostUi settles on tickets, one of these pays for the
        /// change.
        /// </summary>
        public const int ChangeNameTicketNum = 20104;
        /// <summary>
        /// Game parameter key for the crystal price; RefreshCost reads it with 100 passed as the
        /// default.
        /// </summary>
        public const string ChangeNameCostKey = "ChangeName";

        public Image ImageCharacter;
        public InputField InputFieldNickName;
        public Text TextEditNickName;
        public Text TextName;
        public Text TextBreed;
        public Text TextCancelBtnText;
        public EnumIcon CharacterSexual;
        public Button ButtonChange;
        public CostUI CostUi;
        public PlayerHaveUI PlayerHaveUi;

        /// <summary>
        /// True when the character has no custom name yet; a first naming skips the crystal balance
        /// check and the holdings box.
        /// </summary>
        private bool isFree;
        unitCharacter characterData;


        #region Function
        public void Refresh(unitCharacter inData)
        {

            characterData = inData;

            // Must run before the free branch below, because that branch overwrites the cost texts
            // that CostUi.Refresh fills.
            RefreshCost();

            isFree = string.IsNullOrEmpty(inData.CustomName);

            // The input starts empty, and the placeholder text shows either the length hint or the
            // current nickname.
            InputFieldNickName.SetText(string.Empty);
            if (isFree == true)
            {
                CostUi.TicketUi.TextCount.SetText(LocalizeManager.Instance.GetMessage("CharacterChangeNamePanel_FirstFree"));
                CostUi.TextCost.SetText(LocalizeManager.Instance.GetMessage("CharacterChangeNamePanel_FirstFree"));
                TextEditNickName.SetText(LocalizeManager.Instance.GetMessage("CharacterChangeNamePanel_12words"));
            }
            else
            {
                TextEditNickName.SetText(inData.CustomName);
            }
            TextCancelBtnText.SetText(LocalizeManager.Instance.GetMessage("MessageBox_Cancel"));

            TextName.SetText(inData.Name);
            TextBreed.SetText(inData.Breed);
            CharacterSexual.SetEnum((int)inData.SexType);

            ButtonChange.SetInteractable(true);
            InputFieldNickName.SetInteractable(true);

            // Focuses the field so typing can start at once.
            InputFieldNickName.ActivateInputField();
            ManagerBundle.GameBundle.GetSpriteAsync(inData.Info.PictureID, E_BundleKind.Characters, ImageCharacter, true);
        }

        void RefreshCost()
        {
            // The crystal price comes from the ChangeName parameter, and the ticket cost is one
            // ticket of id 20104; CostUi.FinalKind afterwards tells which of the two applies.
            CostParam tCostParam = new CostParam()
            {
                OriginOwnerKind = E_OwnerKind.Crystal,
                OriginPrice = ManagerData.GameData.GetParameterInt(ChangeNameCostKey, 100),
                Price = ManagerData.GameData.GetParameterInt(ChangeNameCostKey, 100),
                TicketId = ChangeNameTicketNum,
                OriginTicketCount = 1,
                TicketCount = 1,
                CheckTutorial = false,
            };
            CostUi.Refresh(tCostParam);

            // Shows the player's holdings of whatever CostUi chose to charge, crystals or the
            // ticket.
            PlayerHaveUI.OwnerKindParam tKindParam = new PlayerHaveUI.OwnerKindParam()
            {
                Kind = CostUi.FinalKind,
                Id = CostUi.Param.TicketId,
            };
            PlayerHaveUi.Refresh(tKindParam);
        }

        public void OnButtonCloseClicked()
        {
            UIAudioHelper.Play(eAudioType.Cancel);
            ClosePanel();
        }


        public void OnChangeNameClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);
            // Rejects an empty entry or one equal to the current nickname before any cost is
            // looked at.
            if (string.IsNullOrEmpty(InputFieldNickName.text) || InputFieldNickName.text == characterData.CustomName)
            {
                MessageBox.ShowMessage(LocalizeManager.Instance.GetMessage("MessageBox_Title_Notice"),
                    LocalizeManager.Instance.GetMessage("CharacterChangeNamePanel_ChangeError"));

                return;
            }
            // Free and ticket changes go straight to confirmation; the holdings box is passed only
            // when something is spent, so a free change shows none.
            if (isFree == true || CostUi.FinalKind == E_OwnerKind.Ticket)
            {
                MessageBox.ShowConfirmMessage(LocalizeManager.Instance.GetMessage("MessageBox_Title_Infomation"),
                LocalizeManager.Instance.GetMessage("CharacterChangeNamePanel_ChangeName"),
                (isOk) => ChangeNickName(isOk), isFree==true ? null : new PlayerHaveUI.OwnerKindParam(){Kind = CostUi.FinalKind, Id = CostUi.Param.TicketId });
            }
            else
            {
                // Crystal path: with Price 100 and 80 crystals the panel shows the failure message
                // and stops; with 150 it asks to confirm.
                if (ManagerSave.Player.PlayerCrystal < CostUi.Param.Price)
                {
                    MessageBox.ShowMessage(LocalizeManager.Instance.GetMessage("MessageBox_Title_Infomation"),
                    LocalizeManager.Instance.GetMessage("CharacterChangeNamePanel_ChangeNicknameFail"));
                    return;
                }
                // The localized message receives the new name as {0} and the crystal price as {1}.
                string tString = string.Format(LocalizeManager.Instance.GetMessage("CharacterChangeNamePanel_ChangeNickname"), InputFieldNickName.text, CostUi.Param.Price);
                MessageBox.ShowConfirmMessage(LocalizeManager.Instance.GetMessage("MessageBox_Title_Question"), tString,
                    (isOk) => ChangeNickName(isOk), new PlayerHaveUI.OwnerKindParam() { Kind = E_OwnerKind.Crystal });
            }
        }

        private void ChangeNickName(bool isOk)
        {
            // Declining the confirmation does nothing and leaves the panel open for another try.
            if (isOk == true)
            {
                RequestChangeName tRequestChangeName = new RequestChangeName();
                tRequestChangeName.id = characterData.DataID;
                tRequestChangeName.name = InputFieldNickName.text;
                ManagerConnect.Character.RequestChangeName(tRequestChangeName, (inResult, character) =>
                {
                    if (inResult == true)
                    {
                        // Re-reads cost and holdings, which the spend has changed.
                        RefreshCost();
                        MessageBox.ShowMessage(LocalizeManager.Instance.GetMessage("MessageBox_Title_Infomation"), string.Format(LocalizeManager.Instance.GetMessage("CharacterChangeNamePanel_ChangeNicknameSuccess"), character.CustomName));
                        // Locks the panel after one successful change and relabels the cancel
                        // button as close.
                        ButtonChange.SetInteractable(false);
                        InputFieldNickName.SetInteractable(false);
                        TextCancelBtnText.SetText(LocalizeManager.Instance.GetMessage("Announce_Close"));

                        //  成功時改名
                        CharacterInfoPanel tCharacterInfoPanel = CanvasControl.Instance.FindPanel<CharacterInfoPanel>();
                        if (tCharacterInfoPanel != null && character != null)
                        {
                            tCharacterInfoPanel.CharacterPage.InfoUi.TextNickName.SetText(character.CustomName);
                        }
                    }
                });
            }

        }
        #endregion Function
    }

}
