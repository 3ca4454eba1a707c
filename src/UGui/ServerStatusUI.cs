/*
 * Displays one server entry from the ServerStatusInfo held in the base component's Data: names,
 * team, a status enum icon and a new marker, plus a focus marker driven by the list panel.
 */
using UnityEngine;
using UnityEngine.UI;
using Util;
using ZalviMex.NetworkData;

namespace UGui
{
	public class ServerStatusUI : BaseChildComponent
	{
		public const string RESET_STATUS = "-------";

		public Text TextServerName;
		public Text TextShortName;
		public Text TextTeamName;
		public Text TextHost;
		public EnumIcon EnumStatus;
		public GameObject New;
		public GameObject Focus;

		public ServerStatusInfo Status
		{
			// The cast throws if Data holds another type.
			get { return (ServerStatusInfo)Data; }
		}

		public override void OnRefresh()
		{
			base.OnRefresh();

			UIHelper.SetText(TextServerName, Status.Name);
			UIHelper.SetText(TextShortName, Status.Name);
			UIHelper.SetText(TextTeamName, Status.TeamName);
			UIHelper.SetEnum(EnumStatus, (int)Status.Status);
			UIHelper.SetActive(New, Status.IsNew);
			UIHelper.SetActive(TextHost, false);
		}

		/// <summary>
		/// Only the name and status are reset; the other fields keep their last values.
		/// </summary>
		public void Reset()
		{
			UIHelper.SetText(TextServerName, RESET_STATUS);
			UIHelper.SetEnum(EnumStatus, 0);
		}

		public bool SetFocus
		{
			get { return UIHelper.GetActive(Focus); }
			set { UIHelper.SetActive(Focus, value); }
		}
	}
}
