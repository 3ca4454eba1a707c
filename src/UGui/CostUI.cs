/*
 * Decides whether a purchase is paid in tickets or in the item's original currency, shows the
 * matching cost widget, and records how much the player holds and whether that is enough. Callers
 * fill a CostParam and pass it to Refresh. OnDataRenew then computes UseTicket and FreeOnTutorial,
 * and exactly one of ShowCostKind and ShowTicket is switched on to set PlayerHaveCount and
 * IsEnough. CostCount, FinalKind and CheckAllowTrade read those results, so they only mean
 * something after Refresh.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Util;

namespace UGui
{
    public class CostParam
    {
        private E_OwnerKind _originKind;
        public int OriginPrice;
        public int Price;
        public int TicketId;
        public int OriginTicketCount;
        public int TicketCount;
        public bool CheckTutorial;

        public E_OwnerKind OriginOwnerKind
        {
            get { return _originKind; }
            set { _originKind = value; }
        }

        /// <summary>
        /// The value is stored as an owner kind and converted through ManagerInfo in both
        /// directions, so OriginOwnerKind and OriginCostKind are two views of one field.
        /// </summary>
        public E_CostKind OriginCostKind
        {
            get { return ManagerInfo.OwnerKindToCostKind(_originKind); }
            set { _originKind = ManagerInfo.CostKindToOwnerKind(value); }
        }
    }

    public class CostUI : MonoBehaviour
    {
        public GameObject CostKindRoot;
        public TicketUI TicketUi;
        public EnumIcon CostIcon;
        public TextColor TextCostColor;
        public Text TextCost;
        public EnumButtonSprites EnumButton;

        #region Property
        public CostParam Param { get; protected set; }
        public bool UseTicket { get; protected set; }
        public bool IsEnough { get; protected set; }
        public int PlayerHaveCount { get; protected set; }
        public int CostCount
        {
            get { return UseTicket ? Param.TicketCount : Param.Price; }
        }
        public bool FreeOnTutorial { get; protected set; }
        public E_OwnerKind FinalKind
        {
            get { return UseTicket ? E_OwnerKind.Ticket : Param.OriginOwnerKind; }
        }
        #endregion

        public void Refresh(CostParam inParam)
        {
            Param = inParam;
            OnDataRenew();
        }

        public void OnDataRenew()
        {
            UseTicket = false;
            // The cost is free only while the gacha tutorial is unfinished and the caller asked
            // for that check; a free cost never switches to tickets.
            FreeOnTutorial = Param.CheckTutorial && !Util.FrameworkManager.GetFramework<TutorialManager>().IsTutorialFinished(E_TutorialFlag.Gacha);
            if (0 < Param.TicketId && false == FreeOnTutorial)
            {
                var have = TicketUI.ClientTicketCount(Param.TicketId);
                // Tickets are used when the item is priced in tickets anyway or the player holds
                // enough of them. E.g. TicketCount 1, holding 0 and origin Crystal keeps UseTicket
                // false and shows the crystal price.
                UseTicket = (E_OwnerKind.Ticket == Param.OriginOwnerKind || have >= Param.TicketCount);
            }

            // Reset before the two show calls. They receive opposite flags, so exactly one of them
            // sets PlayerHaveCount and IsEnough.
            PlayerHaveCount = 0;
            ShowCostKind(!UseTicket);
            ShowTicket(UseTicket);
            UIHelper.SetEnum(EnumButton, (UseTicket ? 1 : 0));
        }

        private void ShowCostKind(bool inOnOff)
        {
            UIHelper.SetActive(CostKindRoot, inOnOff);
            if (inOnOff)
            {
                UIHelper.SetEnum(CostIcon, (int)Param.OriginCostKind);
                UIHelper.SetActive(CostIcon, !FreeOnTutorial);
                // Kinds other than these three leave PlayerHaveCount at 0, so IsEnough holds only
                // when Price is 0 or less.
                switch (Param.OriginCostKind)
                {
                    case E_CostKind.Coin:
                        PlayerHaveCount = ManagerSave.Player.PlayerCoin;
                        break;
                    case E_CostKind.Crystal:
                        PlayerHaveCount = ManagerSave.Player.PlayerCrystal;
                        break;
                    case E_CostKind.FriendCoin:
                        PlayerHaveCount = ManagerSave.Player.FriendCoin;
                        break;
                }
                IsEnough = PlayerHaveCount >= Param.Price;
                if (null != TextCostColor)
                {
                    // The forced colour marks a shortfall, but never on a free tutorial cost.
                    TextCostColor.UseForceColor = !IsEnough && !FreeOnTutorial;
                }
                UIHelper.SetText(TextCost, FreeOnTutorial ? LocalizeManager.Instance.GetMessage("GachaPanel_FirstShot") : string.Format("{0:N0}", Param.Price));
            }
        }

        private void ShowTicket(bool inOnOff)
        {
            UIHelper.SetActive(TicketUi, inOnOff);
            if (inOnOff)
            {
                PlayerHaveCount = TicketUi.Refresh(Param.TicketId, Param.TicketCount);
                IsEnough = PlayerHaveCount >= Param.TicketCount;
                TicketUi.UseForceColor = !IsEnough && !FreeOnTutorial;
            }
        }

        public bool CheckAllowTrade(ref string info, int inTradeCount)
        {
            // A free tutorial cost passes without any balance check and leaves info untouched.
            if (FreeOnTutorial)
            {
                return true;
            }

            if (false == IsEnough)
            {
                return false;
            }
            var kindName = string.Empty;
            if (UseTicket)
            {
                var ticket = ManagerData.GameData.GetTicket(Param.TicketId);
                kindName = ticket.Name;
            }
            else
            {
                kindName = Util.OwnerKindHelper.GetCostKindName(Param.OriginCostKind);
            }
            // Appends the amount and currency name in red, followed by the localized shot message
            // formatted with inTradeCount. Because info is passed by ref, the caller's text grows.
            info += "<color=#FF0000>" + (UseTicket ? Param.TicketCount : Param.Price) + " " + kindName + "</color>"
                + string.Format(LocalizeManager.Instance.GetMessage("GachaPanel_DoShot"), inTradeCount); ;
            return true;
        }
    }
}
