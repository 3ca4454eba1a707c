/*
 * Shows one dispatch mission row. Refresh builds a feature text from the mission's fit entries,
 * shows the double-reward mark, derives a status (0 pending, 1 dispatching, 2 finished) and
 * switches the title and time widgets to match. It then fills the member icons, marking each pet
 * that matches a fit. In status 1, SetTime runs every second and counts down to FinshTime. When
 * the countdown reaches zero, it calls Refresh again, which now shows status 2, and passes the
 * mission to an open DespatchPanel through FinishRefresh.
 */
using System;
using System.Collections.Generic;
using ZalviMex;
using Util;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
	/// <summary>
	/// 其他設定 - 通用支線資訊
	/// </summary>
	public class GeneralDespatchInfo : BaseChildComponent
	{
		#region Property
		/// <summary>
		/// 支線資料
		/// </summary>
		public unitDespatch DespatchData { get; protected set; }

		/// <summary>
		/// 支線狀態
		/// </summary>
		public int Status { get; protected set; }
		#endregion

		#region 物件欄位
		/// <summary>
		/// Container
		/// </summary>
		public GameObject Container;

		/// <summary>
		/// icon物件
		/// </summary>
		public DespatchMemberIcon IconTemplate;

		/// <summary>
		/// 支線文字
		/// </summary>
		public Text DespatchNameText;

		/// <summary>
		/// 待發文字
		/// </summary>
		public Text DespatchTitleText;

		/// <summary>
		/// 派送中文字
		/// </summary>
		public Text DespatchingTitleText;

		/// <summary>
		/// 已結束文字
		/// </summary>
		public Text DespatchFinishTitleText;

		public EnumText DespatchTimeTitleText;

		/// <summary>
		/// 支線時間
		/// </summary>
		public Text DespatchTimeText;

		/// <summary>
		/// 支線特徵
		/// </summary>
		public Text FeatureText;

		/// <summary>
		/// 支線星級
		/// </summary>
		public StarUI StarUI;

		/// <summary>
		/// Focus
		/// </summary>
		public GameObject RectFocus;

		/// <summary>
		/// 加速文字
		/// </summary>
		public GameObject Cat;

		public Image DoubleRewardImage;
		#endregion

		#region 變數
		private List<DespatchMemberIcon> IconList;
		#endregion

		#region public method

		/// <summary>
		/// Re-renders the stored DespatchData; SetTime uses this once the countdown ends.
		/// </summary>
		public void Refresh()
		{
			Refresh(DespatchData);
		}

		/// <summary>
		/// 更新資料
		/// </summary>
		/// <param name="inData">In data.</param>
		public void Refresh(unitDespatch inData)
		{
			DespatchData = inData;
			Data = DespatchData;

			string strFeature = string.Empty;
			DespatchData = inData;

			if(DespatchData.Fits.Count > 0)
			{
				// Each fit is a pair of [type, value], and pairs with value 0 are skipped. Labels
				// are joined with "、". For example, [[Mold,3],[Feature,0],[Property,2]] gives the
				// Mold_3 text, then "、", then the Property_2 text.
				foreach(int[] inKey in DespatchData.Fits)
				{
					if(inKey[1] == 0) continue;

					if(strFeature != string.Empty) strFeature += "、";
					switch((E_FitType)inKey[0])
					{
					case E_FitType.Mold:
						strFeature += LocalizeManager.Instance.GetMessage("Mold_"+inKey[1]);
						break;
					case E_FitType.Feature:
						strFeature += LocalizeManager.Instance.GetMessage("Feature_"+inKey[1]);
						break;
					case E_FitType.Property:
						strFeature += LocalizeManager.Instance.GetMessage("Property_"+inKey[1]);
						break;
					}
				}
			}

			UIHelper.SetText(DespatchNameText, inData.Name);
			UIHelper.SetText(FeatureText, strFeature);
			UIHelper.SetActive(DoubleRewardImage, DespatchData.DoubleReward == 1);

			int nStatus = DespatchData.Status;
			// Statuses 0 and 2 stay as they are. Status 1 gets one added once FinshTime has passed, so
			// an elapsed mission shows as state 2 before the server reports it.
			if(nStatus == 1 && DateTimeHelper.DateTimeNow.Subtract(DespatchData.FinshTime).TotalSeconds > 0)
				nStatus += 1;
			SetDespatchType(nStatus);
			// One icon per pet entry of the mission.
			IconList = Container.GetComponentsInChildren(IconTemplate, DespatchData.Pets.Count);
			RefreshIconList();
			StarUI.SetStar(DespatchData.Level);
		}
		#endregion

		#region private method
		/// <summary>
		/// Status is stored for any value, but only 0, 1 and 2 change widgets.
		/// </summary>
		private void SetDespatchType(int inStatus)
		{
			Status = inStatus;
			switch(Status)
			{
			case 0:
				UIHelper.SetActive(DespatchTitleText, true);
				UIHelper.SetActive(DespatchingTitleText, false);
				UIHelper.SetActive(DespatchFinishTitleText, false);
				UIHelper.SetActive(DespatchTimeTitleText, true);
				// The time label's enum variant follows the status.
				UIHelper.SetEnum(DespatchTimeTitleText, inStatus);
				UIHelper.SetText(DespatchTimeText, DespatchData.ExecutionTime);
				UIHelper.SetActive(DespatchTimeText, true);
				UIHelper.SetActive(Cat, false);
				// Stops any countdown left running from an earlier in-progress mission shown in
				// this row.
				CancelInvoke("SetTime");
				break;
			case 1:
				UIHelper.SetActive(DespatchTitleText, false);
				UIHelper.SetActive(DespatchingTitleText, true);
				UIHelper.SetActive(DespatchFinishTitleText, false);
				UIHelper.SetActive(DespatchTimeTitleText, true);
				UIHelper.SetEnum(DespatchTimeTitleText, inStatus);
				UIHelper.SetActive(DespatchTimeText, true);
				UIHelper.SetActive(Cat, true);
				// A zero delay fills the time text at once, then repeats every second.
				InvokeRepeating("SetTime", 0.0f, 1.0f);
				break;
			case 2:
				UIHelper.SetActive(DespatchTitleText, false);
				UIHelper.SetActive(DespatchingTitleText, false);
				UIHelper.SetActive(DespatchFinishTitleText, true);
				UIHelper.SetActive(DespatchTimeTitleText, false);
				UIHelper.SetActive(DespatchTimeText, false);
				UIHelper.SetActive(Cat, false);
				CancelInvoke("SetTime");
				break;
			}
		}

		/// <summary>
		/// 更新時間
		/// </summary>
		private void SetTime()
		{
			unitDespatch data = DespatchData;

			// Remaining seconds until FinshTime, truncated to whole seconds for display.
			double nTime = data.FinshTime.Subtract(DateTimeHelper.DateTimeNow).TotalSeconds;
			if(nTime > 0)
			{
				UIHelper.SetText(DespatchTimeText, DateTimeHelper.SecondsToTimeString((int)nTime));
			}
			else
			{
				CancelInvoke("SetTime");
				// The stored mission is still status 1, but FinshTime has now passed, so Refresh
				// shows it as status 2 and cancels the countdown again.
				Refresh();

				DespatchPanel panel = CanvasControl.Instance.FindPanel<DespatchPanel>();
				if(panel != null)
				{
					panel.FinishRefresh(DespatchData);
				}
			}
		}

		/// <summary>
		/// Focus
		/// </summary>
		public void Focus(bool bActive)
		{
			UIHelper.SetActive(RectFocus, bActive);
		}

		/// <summary>
		/// With no argument it shows the mission's own pets; passing a list shows that list. Icons
		/// past the end of the list keep their current content.
		/// </summary>
		public void RefreshIconList(List<int> inPets = null)
		{
			var pets = inPets == null ? DespatchData.Pets : inPets;

			for(int i=0; i<IconList.Count; i++)
			{
				if(i < pets.Count)
				{
					IconList[i].Refresh(pets[i], IsFit(pets[i]));
				}
			}
		}

		/// <summary>
		/// Returns false for ids the player does not own. Otherwise it checks the fits in order and
		/// returns true at the first one whose value equals the character's matching Mold, Feature
		/// or Property.
		/// </summary>
		private bool IsFit(int inID)
		{
			bool bFit = false;

			unitCharacter unit = ManagerSave.Player.Characters.Find(x=>x.DataID == inID);

			if(unit != null)
			{
				foreach(int[] inKey in DespatchData.Fits)
				{
					switch((E_FitType)inKey[0])
					{
					case E_FitType.Mold:
						bFit = inKey[1] == (int)unit.Mold;
						break;
					case E_FitType.Feature:
						bFit = inKey[1] == (int)unit.Feature;
						break;
					case E_FitType.Property:
						bFit = inKey[1] == (int)unit.Property;
						break;
					}

					if(bFit)
					{
						return bFit;
					}
				}
			}

			return bFit;
		}

		/// <summary>
		/// Does nothing for a mission in status 1. Otherwise it writes 0 into each pet slot of
		/// DespatchData.Pets and blanks each icon, clearing the selection stored on the mission
		/// itself.
		/// </summary>
		public void NewIconList()
		{
			if(DespatchData.Status == 1)
			{
				return;
			}
			
			IconList = Container.GetComponentsInChildren(IconTemplate, DespatchData.Pets.Count);

			for(int i=0; i<IconList.Count; i++)
			{
				DespatchData.Pets[i] = 0;
				IconList[i].Refresh(0, false);
			}
		}
		#endregion
	}
}
