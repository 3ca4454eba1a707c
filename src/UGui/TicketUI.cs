using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    /// <summary>
    /// A ticket's icon with a count: what something costs in that ticket, or how many the player
    /// holds. UseForceColor marks a cost the player cannot pay.
    /// </summary>
    public class TicketUI : MonoBehaviour
    {
        public Image ImageIcon;
        public Text TextCount;

        /// <summary>
        /// The Ticket table row shown.
        /// </summary>
        public baseTicket Data { get; private set; }

        /// <summary>
        /// How many of ticket inTicketId the player holds (as the client last heard from the
        /// server).
        /// </summary>
        public static int ClientTicketCount(int inTicketId)
        {
            return ManagerSave.Player.GetTicketCount(inTicketId);
        }

        /// <summary>
        /// Switches the count between its warning colour and its normal colour.
        /// </summary>
        public bool UseForceColor
        {
            set { UIHelper.SetForceColor(TextCount, value); }
        }

        /// <summary>
        /// Shows ticket inTicketId with the count inCount, or the count the player holds when
        /// inCount is 0. Returns the count the player holds.
        /// </summary>
        public int Refresh(int inTicketId, int inCount)
        {
            Data = ManagerData.GameData.GetTicket(inTicketId);
            if (Data != null)
            {
                ManagerBundle.GameBundle.GetSpriteAsync(Data.IconId, E_BundleKind.Icon_Tickets, ImageIcon);
            }
            int have = ClientTicketCount(inTicketId);
            UIHelper.SetText(TextCount, string.Format("{0:N0}", inCount > 0 ? inCount : have));
            return have;
        }
    }
}
