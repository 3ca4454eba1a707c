/*
 * Routes the guild button: it fetches the player's guild, then shows the guild home panel for
 * members. Non-members see a first-time dialogue followed by the welcome panel, or just the
 * welcome panel. Whether this is the first time is stored in PlayerPrefs.
 */
using ZalviMex;
using ZalviMex.NetworkData;
using UnityEngine;
using System;

namespace ZalviMex
{
	public static class GuildHelper
	{
		/// <summary>
		/// The dialogue id passed to TalkPanel.Play on the first guild visit.
		/// </summary>
		public static int FirstTimeGuildTalk = 5000;
		public static string FirstTimeKey { get { return "GuildFirstTimeDialogue"; } }
		public static bool FirstTime
		{
			get
			{
				// The storage is inverted: a missing key or 0 means first time, and setting false
				// stores 1.
				return PlayerPrefs.GetInt( FirstTimeKey, 0 ) == 0;
			}
			set
			{
				PlayerPrefs.SetInt(FirstTimeKey, value ? 0 : 1);
			}
		}

		public static void OnGuildButtonClcked()
		{
			ManagerConnect.Guild.RequestMyGuild((bool ret, ResponseMyGuild response) =>
			{
				// A failed request shows nothing further here.
				if (!ret)
					return;

				if (ManagerSave.Player.GuildInfo.HaveGuild)
				{
					var panel = UGui.CanvasControl.Instance.ShowPanel<GuildHomePanel>("UGuiPrefabs/GuildHomePanel");
					if (panel != null)
					{
						panel.SetDefaultPage((int) GuildHomePanel.eGuildHomePage.Member);
						panel.RenewJoinTips();
						panel.RenewRewardTips();
					}
				}
				else if ( GuildHelper.FirstTime )
				{
					var panel = UGui.CanvasControl.Instance.ShowPanel<UGui.TalkPanel>("UGuiPrefabs/TalkPanel");
					if (panel != null)
					{
						panel.Play(FirstTimeGuildTalk, ShowWelcomePanel);
						// The flag is cleared only after the talk panel opens, so if ShowPanel
						// returns null, the next click tries the dialogue again.
						FirstTime = false;
					}
				}
				else
				{
					ShowWelcomePanel();
				}
			}, true);
		}
		
		/// <summary>
		/// 強制更新我自己的工會資料
		/// </summary>
		public static void RequestMyGuild(Action inCallback)
		{
			ManagerConnect.Guild.RequestMyGuild((bool ret, ResponseMyGuild response) =>
			{
				// inCallback runs only when the request succeeds.
				if (!ret)
					return;
	
				if (inCallback != null)
					inCallback.Invoke();
			}, false);
		}

		public static void ShowWelcomePanel()
		{
			var panel = UGui.CanvasControl.Instance.ShowPanel<GuildWelcomePanel>("UGuiPrefabs/GuildWelcomePanel");
			if (panel != null)
			{
				panel.SetDefaultPage((int) GuildWelcomePanel.eGuildWelcomePage.Create);
			}
		}
		public static void HideWelcomePanel()
		{
			UGui.CanvasControl.Instance.HidePanel<GuildWelcomePanel>();
		}
		
		public static void GALog(string inAction, string inLabel = "", long inValue = 0)
		{
			// Logs under the Guild category.
			Singleton<Obrivel.GoogleAnalyticsSingleton>.Instance.LogEvent(eTrackerEvent.Guild.ToString(), inAction.ToString(), inLabel, inValue);
		}
	}
}
