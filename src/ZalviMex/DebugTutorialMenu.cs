using UnityEngine;

using System;


using Util;


namespace ZalviMex
{
	public class DebugTutorialMenu : BaseGUIMenu
	{
		public DebugTutorialMenu() : base("Tutorial")
		{
			
		}

		public override void OnGUI()
		{
			int currX = 0;
			if (GUI.Button(GUIHelper.GUIRect(currX, rectHeight, rectWidth, rectHeight), "PassAll", GUIMenuManager.ButtonStyle))
			{
				ByPassAll();
			}

			if (GUI.Button(GUIHelper.GUIRect(currX += rectWidth, rectHeight, rectWidth, rectHeight), "PassMain", GUIMenuManager.ButtonStyle))
			{
				ByPassMain();
			}

			if (GUI.Button(GUIHelper.GUIRect(currX += rectWidth, rectHeight, rectWidth, rectHeight), "PassEvent", GUIMenuManager.ButtonStyle))
			{
				ByPassEvent();
			}

			if (!SceneHelper.CheckScene(E_Scene.MainGame) && !SceneHelper.CheckScene(E_Scene.MainEvent))
				return;

		}

		#region Tutorial

		private const string AllTutorialByPass = "AllTutorialByPass";

		public static void ByPassAll()
		{
			PlayerPrefs.SetInt(AllTutorialByPass, 1);
		}

		public static void ClearPassAll()
		{
			PlayerPrefs.SetInt(AllTutorialByPass, 0);
		}

		public static void ByPassMain()
		{
			PlayerPrefs.SetInt(TutorialManager.GetTutorialKey(E_TutorialFlag.Main), 999);
			PlayerPrefs.SetInt(TutorialManager.GetTutorialKey(E_TutorialFlag.MainPart2), 999);
			PlayerPrefs.SetInt(TutorialManager.GetTutorialKey(E_TutorialFlag.MainPart3), 999);
			PlayerPrefs.SetInt(TutorialManager.GetTutorialKey(E_TutorialFlag.EditTeam), 999);
			PlayerPrefs.SetInt(TutorialManager.GetTutorialKey(E_TutorialFlag.EditTeam2), 999);
		}

		public static void ByPassEvent()
		{
			PlayerPrefs.SetInt(EventWatcher.EventLockBypassKey, 1);
		}

		#endregion


		public void PassEvent(int inEventId)
		{
			baseEvent nowEvent = ManagerData.GameData.GetEvent(inEventId);
			if (!nowEvent.Enable)
						return;

			JSONObject jobj = new JSONObject();
			jobj.AddField("cindex", int.Parse(nowEvent.CharterIndex));
			jobj.AddField("sindex", int.Parse(nowEvent.StageIndex));
			ManagerConnect.Tool.AddEvent(jobj, (JSONObject _callback) =>
			{
				string infoName = "GM Tool - AddEvent";
				if (!ManagerInfo.ServerCallbackCheck(infoName, _callback))
					return;

				ManagerInfo.BuhoLog(infoName, _callback.ToString(), ManagerInfo.LogType.Normal);

				ManagerSave.Flags.RefreshEventFlags();
				ManagerSave.Flags.RefreshMissionFlags();
				ManagerSave.Flags.RefreshBattleFlags();
			});
		}
	}
}
