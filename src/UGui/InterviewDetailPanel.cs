/*
 * Shows one interview candidate in detail and lets the player take it or give it up, with medal
 * tickets as the cost. Refresh builds the character from static data, shows the medal cost and
 * holdings, and picks a button pair by whether the player already owns that character. Unowned
 * characters get join and cancel; owned ones get exchange and give-up. Join and exchange share a
 * path that offers to cover a medal shortfall with crystals, while cancel and give-up share a
 * confirmation path. Both send RequestInverview with the stored Index, keep the returned reward
 * and close through DoClosePanel.
 */
namespace UGui
{
    using System;

    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    using ZalviMex;
    using ZalviMex.NetworkData;
    using Util;

    public class InterviewDetailPanel : BaseUiPanel
    {
        public const string Name = "UGuiPrefabs/InterviewDetailPanel";
        
        public const string RecruitCostKey = "Recruit_Cost";
        public const string NotEnougthKey = "InterviewPanel_MedalNotEnougth";
        public const string MsgGiveupKey = "InterviewPanel_CancelCheck";
        
        public CharacterDetailFrame CharacterDetail;
        
        public CostUI CostUi;
        public PlayerHaveUI HaveUi;

        public Button ButtonDoJoin;
        public Button ButtonCancelJoin;
        public Button ButtonExangeMedal;
        public Button ButtonGiveupMedal;

        public EnumIcon BadgeIcon;
        public Image CharacterIcon;
        public SpineCharacterUI SpineUi;

        public unitCharacter Character { get; protected set; }
        public RewardData Reward { get; protected set; }

        public int Index { get; protected set; }

        /// <summary>
        /// True when the save already holds this character; it decides which button pair shows.
        /// </summary>
        bool _havePet;
        /// <summary>
        /// Cleared after it runs, so a later close does not call the caller again.
        /// </summary>
        Action<bool> _closeCallback;
        
        public override int AddSortOrder(int inLastOrder)
        {
            // Reserves three sorting orders: the canvas takes the first, the Spine model is
            // attached to that canvas, and two more slots are skipped. For example, input 10 sets
            // the canvas to 11 and returns 13.
            PanelCanvas.sortingOrder = ++inLastOrder;

            ++inLastOrder;
            if (SpineUi != null)
                SpineUi.AddSortingOrder(PanelCanvas);

            ++inLastOrder;
            return inLastOrder;
        }

        public void Refresh(int inCharacterId, Action<bool> inCloseCallback, int inIndex = 0)
        {
            // DoClosePanel passes Reward to the reward helper, so it starts null here and a plain
            // cancel does not resend an earlier result.
            Reward = null;
            _closeCallback = inCloseCallback;

            Index = inIndex;
            _havePet = (ManagerSave.Player.FindCharacter(inCharacterId) != null);

            // The detail always uses a fresh copy built from static data, even when the player
            // owns the character.
            Character = new unitCharacter();
            Character.SetData(inCharacterId);

            // Cost and original cost are both the medal count this character needs, so both fields
            // carry the same number.
            var medalCount = unitCharacterHelper.RecruitCount(Character);
            if (CostUi != null)
                CostUi.Refresh(new CostParam()
                {
                    OriginOwnerKind = E_OwnerKind.Ticket,
                    TicketId = unitCharacterHelper.MedalTicketId,
                    OriginTicketCount = medalCount,
                    TicketCount = medalCount,
                    CheckTutorial = false
                });
            
            if (HaveUi != null)
                HaveUi.Refresh(new PlayerHaveUI.OwnerKindParam()
                {
                    Kind = E_OwnerKind.Ticket,
                    Id = unitCharacterHelper.MedalTicketId
                });
            
            if (CharacterDetail != null)
                CharacterDetail.Refresh(inCharacterId);

            UIHelper.SetActive(ButtonDoJoin, !_havePet);
            UIHelper.SetActive(ButtonCancelJoin, !_havePet);
            UIHelper.SetActive(ButtonExangeMedal, _havePet);
            UIHelper.SetActive(ButtonGiveupMedal, _havePet);

            UIHelper.SetEnum(BadgeIcon, (int)Character.Info.JoinType);

            ManagerBundle.GameBundle.GetSpriteAsync(Character.Icon, E_BundleKind.Icon_Characters, CharacterIcon);

            if (SpineUi != null)
                SpineUi.Refresh(Character);
        }
        
        #region [Button Events] ====================================================================
        public void OnButtonCancelClicked()
        {
            UIAudioHelper.Play(eAudioType.Cancel);

            DoClosePanel(false);
        }

        public void DoClosePanel(bool bSucess)
        {
            // The panel closes first, and the reward helper runs with Reward, which is still null
            // after a cancel. Only when the helper finishes does the caller receive the success
            // flag.
            ClosePanel();

            RewardPanelHelper.UpdatePlayerAndShowPanel(Reward, null,
                () =>
                {
                    if (_closeCallback != null)
                        _closeCallback(bSucess);
                    _closeCallback = null;
                });
        }
        
        public void OnButtonDoJoinClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);

            ProcessJoinOrExchange();
        }
        
        public void OnButtonCancelJoinClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);

            ProcessCancelOrGiveup();
        }

        public void OnButtonExangeMedalClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);

            ProcessJoinOrExchange();
        }

        void ProcessJoinOrExchange()
        {
            var medal = ManagerSave.Player.GetTicketCount(unitCharacterHelper.MedalTicketId);
            var recruitCount = unitCharacterHelper.RecruitCount(Character);

            // When needed medals exceed held medals, the shortfall is priced in crystals at the
            // Recruit_Cost rate. For example, need 5 and hold 2 at rate 20 gives needMedal 3 and
            // needCrystal 60, and the balance is checked after confirming. With enough medals the
            // request is sent with no dialog.
            if (recruitCount > medal)
            {
                var cost = ManagerData.GameData.GetParameterInt(RecruitCostKey, 20);
                var needMedal = recruitCount - medal;
                var needCrystal = needMedal * cost;

                MessageBox.ShowConfirmMessage(MessageBox.E_MessageBoxTitle.Notice,
                    string.Format(LocalizeManager.Instance.GetMessage(NotEnougthKey), needMedal, medal, needCrystal),
                    (bool ret) =>
                    {
                        if (!ret)
                            return;

                        var playerCrystal = ManagerSave.Player.PlayerCrystal;
                        if (needCrystal > playerCrystal)
                        {
                            MessageBoxHelper.CrystalNotEnougth(true);
                            return;
                        }

                        SendExchangeMedalToServer();
                    }, new PlayerHaveUI.OwnerKindParam(E_CostKind.Crystal));
            }
            else
                SendExchangeMedalToServer();
        }

        void ProcessCancelOrGiveup()
        {
            MessageBox.ShowConfirmMessage(MessageBox.E_MessageBoxTitle.Warning,
                LocalizeManager.Instance.GetMessage(MsgGiveupKey),
                (bool ret) =>
                {
                    if (ret)
                        SendGiveupToServer();
                });
        }

        void SendExchangeMedalToServer()
        {
            // Sends false as the second argument; SendGiveupToServer sends the same request with
            // true.
            ManagerConnect.Gacha.RequestInverview(Index, false, (ret, response) =>
            {
                if (!ret)
                    return;

                // Reward must be stored before DoClosePanel, which hands it on for display.
                Reward = response.reward;
                DoClosePanel(true);
            });
        }

        public void OnButtonGiveupMedalClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);

            ProcessCancelOrGiveup();
        }

        void SendGiveupToServer()
        {
            ManagerConnect.Gacha.RequestInverview(Index, true, (ret, response) =>
            {
                if (!ret)
                    return;

                Reward = response.reward;
                DoClosePanel(true);
            });
        }

        #endregion ===================================================================================
    }
}
