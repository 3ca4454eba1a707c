/*
 * Runs a Unity panel that sends characters on timed dispatch missions. Show fetches dispatch data
 * (throttled by a shared static timestamp), takes the list from ManagerSave.Player, and Refresh
 * sorts it, binds one GeneralDespatchInfo view per entry and focuses one. Focusing drives the
 * button states through RefreshButton and rebuilds the character list through
 * RefreshCharacterListUI, which splits free characters into fit and non-fit id lists used by the
 * one-click fill. Picking characters edits the selected entry's Pets list in place. Setting and
 * Report then send the entry to the server, swap in the returned despatch, save the list and
 * redraw.
 */
namespace UGui
{
	using System;
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.UI;
	using Util;
	using ZalviMex;
	using ZalviMex.NetworkData;
	using Obrivel;

	public class DespatchPanel : BaseUiPanel
	{
		public const string Name = "UGuiPrefabs/DespatchPanel";
		/// <summary>
		/// Keys looked up in ManagerData.GameData: the first overrides ResetCount, the second gives
		/// the relist crystal price, the third the double-reward crystal price.
		/// </summary>
		public const string DecorationResetKey = "DecorationReset";
		public const string DecorationResetcostKey = "DecorationResetcost";
		public const string DecorationDoubleKey = "DecorationDouble";

		public GridLayoutGroup GeneralDespatchContainer;
		public GeneralDespatchInfo GeneralDespatchPrefab;
		public List<GeneralDespatchInfo> GeneralDespatchInfos;

		public Button StartDespatchButton;
		public Button OneSetButton;
		public Button FinishDespatchButton;
		public Button FinishNowButton;
		public Button SelectButton;
		public Button ReCountButton;
		public Image ImageDoubleRewardChecked;

		public Text TextNoCharactor;
		public Text TextExecutionTime;
		public Text TextFinishNowCount;
		public EnumText TextIsDespatchIng;
		public Text TextRefreshDespatch;
		public Text TextDoubleReward;

		public GeneralDespatchInfo FocusInfoData;
		public GeneralDespatchInfo CurSelectInfoData;
		/// <summary>
		/// Loaded from ManagerSave.Player.DespatchInfo, and written back through SetDespatchInfo
		/// after every server change. Refresh pairs view i with entry i.
		/// </summary>
		private List<unitDespatch> DespatchDataList;
		/// <summary>
		/// Pet ids of every entry, the selected one included, as of the last character list
		/// rebuild. OnSelectCharactorClick refuses these ids.
		/// </summary>
		private List<int> LockCharactors = new List<int>();
		/// <summary>
		/// Ids of free characters that match at least one fit rule of the selected entry;
		/// NoFitCharactors holds the rest.
		/// </summary>
		private List<int> FitCharactors = new List<int>();
		private List<int> NoFitCharactors = new List<int>();

		public CharacterListUI CharacterListUi;

		/// <summary>
		/// Static, so every panel instance shares one throttle; its default value is in the past,
		/// so the first GetDespatchData call always reaches the server.
		/// </summary>
		public static DateTime DespatchRefreshTime;
		public static readonly float DespatchRefreshNextTime = 60.0f;

		/// <summary>
		/// Starts true, but RefreshButton resets it from the selected entry's DoubleReward flag;
		/// Setting sends it with the request.
		/// </summary>
		private bool IsDoubleReward = true;
		/// <summary>
		/// Fallback values passed to GetParameterInt when reading the matching game parameters.
		/// </summary>
		private int ResetCount = 5;
		private int ResetCost = 100;
		private int Doublecost = 50;

		public void Show()
		{
			if(!Singleton<AudioSingleton>.Instance.IsSameBgm(InfoSP.MusicLogin))
			{
				Singleton<AudioSingleton>.Instance.PlayBGM(InfoSP.MusicLogin, false, true, 2.0f);
			}

			// Re-read on every Show, so the refresh counter text uses the current parameter.
			ResetCount = ManagerData.GameData.GetParameterInt(DecorationResetKey, ResetCount);
			UIHelper.SetText(TextDoubleReward, string.Format(LocalizeManager.Instance.GetMessage("DespatchPanel_DoubleReward"), ManagerData.GameData.GetParameterInt(DecorationDoubleKey, Doublecost)));

			// The callback ignores the server reply and reads the saved player data, so it works
			// the same whether or not a request was made.
			GetDespatchData(() => 
			{
				DespatchDataList = ManagerSave.Player.DespatchInfo;
				Refresh();
			});
		}

		public static void GetDespatchData(Action inCallback = null)
		{
			if(DateTime.Now > DespatchRefreshTime)
			{
				// The next allowed time is set before the request goes out, so a call made 30
				// seconds later skips the server and runs the callback at once, even while the
				// first request is still pending.
				DespatchRefreshTime = DateTime.Now.AddSeconds(DespatchRefreshNextTime);

				ManagerConnect.DespatchConnect.GetDespatch((inJson) => 
				{
					if(inCallback != null)
					{
						inCallback();
					}
				});
			}
			else if(inCallback != null)
			{
				inCallback();
			}
		}
		public void Refresh(GeneralDespatchInfo inUnit = null)
		{
			// 排序
			SortOption so = new SortOption() { FieldNames = new string[] { "SortIndex" } };
			// Ascending SortIndex restores display order after Report appends a replaced entry at
			// the end of the list.
			DespatchDataList = SortHelper.Sort(DespatchDataList, so, ESortDirection.Asc);

			// 刷新派遣顯示
			GeneralDespatchInfos = GeneralDespatchContainer.gameObject.GetComponentsInChildren<GeneralDespatchInfo>(GeneralDespatchPrefab, DespatchDataList.Count);
			for(int i = 0; i < GeneralDespatchInfos.Count; i++)
			{
				GeneralDespatchInfos[i].Refresh(DespatchDataList[i]);
			}

			// With no argument the first view is selected, which is how the selection cleared in
			// Report becomes valid again.
			CurSelectInfoData = inUnit == null ? GeneralDespatchInfos[0] : inUnit;
			// Focusing also rebuilds the buttons and the character list, so Refresh leaves the
			// whole panel consistent.
			UpdateFocusInfoData(CurSelectInfoData.DespatchData);
		}

		private void Setting(int inId, List<int> inPets)
		{
			if(!Singleton<AudioSingleton>.Instance.IsSameBgm(InfoSP.MusicMissionStart))
			{
				Singleton<AudioSingleton>.Instance.PlayBGM(InfoSP.MusicMissionStart, false, true, 2.0f);
			}

			// The pets list is sent as it is, zero slots included, together with the current
			// double-reward choice.
			ManagerConnect.DespatchConnect.SettingDespatch(inId, inPets, IsDoubleReward, (inJson) => 
			{
				string error = LocalizeManager.Instance.GetMessage("EventObj_Error");
				if(!ManagerInfo.ServerCallbackCheck(error, inJson))
				{
					return;
				}

				List<int> petList = new List<int>();
				foreach(int id in inPets)
				{
					if(id > 0)
					{
						petList.Add(id);
					}
				}

				// 在開始派遣
				DespatchShowPanel despatchShowPanel = CanvasControl.Instance.ShowPanel<DespatchShowPanel>("UGuiPrefabs/DespatchShowPanel");
				if(despatchShowPanel != null)
				{
					// Zero ids mark empty slots and are left out of the start animation.
					List<int> petList_main = inPets.FindAll(x => x != 0);

					despatchShowPanel.Refresh(petList_main, DespatchShowPanel.DespatchType.Start, () => 
					{
						if(!Singleton<AudioSingleton>.Instance.IsSameBgm(InfoSP.MusicLogin))
						{
							Singleton<AudioSingleton>.Instance.PlayBGM(InfoSP.MusicLogin, false, true, 2.0f);
						}
					});
				}

				// The server's despatch replaces the old entry at the same index, so order is
				// kept. It is then saved and refocused, and a notification is scheduled for it.
				int index = DespatchDataList.FindIndex(x => x.DataID == inId);
				if(index >= 0)
				{
					unitDespatch inUnit = new unitDespatch();
					inUnit.SetData(inJson["despatch"]);

					DespatchDataList[index] = inUnit;
					ManagerSave.Player.SetDespatchInfo(DespatchDataList);
					UpdateCurInfoData(inUnit);

					NotificationHelper.SendDespatch(inUnit);
				}
			});
		}

		private void Report(int inId, bool isfinish)
		{
			// isfinish is true from the fast-finish path and false from the normal finish path.
			ManagerConnect.DespatchConnect.ReportDespatch(inId, isfinish, (inJson) => 
			{
				string error = LocalizeManager.Instance.GetMessage("EventObj_Error");
				if(!ManagerInfo.ServerCallbackCheck(error, inJson))
				{
					return;
				}

				#region Show Get Replace

				// Status 1 gives Success and 2 gives BigSuccess; any other value keeps Fail.
				DespatchShowPanel.DespatchType type = DespatchShowPanel.DespatchType.Fail;

				// 先找出未更換前的角色
				unitDespatch unitReplace = DespatchDataList.Find(x => x.DataID == inId);
				// The rest runs only when the found entry has a nonzero DataID. The entry is kept
				// in unitReplace so its team can still be shown after removal.
				if(unitReplace.DataID != 0)
				{
					DespatchDataList.Remove(unitReplace);

					// 判斷派遣類別
					switch(inJson["status"].IntNum)
					{
					case 1:
						type = DespatchShowPanel.DespatchType.Success;
						break;

					case 2:
						type = DespatchShowPanel.DespatchType.BigSuccess;
						break;
					}
					unitDespatch inUnit = new unitDespatch();
					inUnit.SetData(inJson["despatch"]);

					// The new entry is appended and CurSelectInfoData cleared; the later Refresh
					// re-sorts and selects the first entry.
					DespatchDataList.Add(inUnit);
					ManagerSave.Player.SetDespatchInfo(DespatchDataList);
					CurSelectInfoData = null;

					// 在開始派遣
					DespatchShowPanel despatchShowPanel = CanvasControl.Instance.ShowPanel<DespatchShowPanel>("UGuiPrefabs/DespatchShowPanel");
					if(despatchShowPanel != null)
					{
						List<int> petList_main = unitReplace.Pets.FindAll(x => x != 0);

						despatchShowPanel.Refresh(petList_main, type, () => 
						{
							if(inJson.HasField("reward"))
							{
								RewardData response = JsonHelper.JSONObjectToObject<RewardData>(inJson["reward"]);

								// The first reward line whose element 0 is Expadd is the
								// experience reward. In it, element 1 is a character id (0 if
								// unset) and element 2 is the amount.
								List<int> pets = response.info.Find(x => x[0] == (int)UseableReward.Expadd);
								if(pets != null && inJson.HasField("pets") && inJson["pets"].Count > 0)
								{
									JSONObject jsonPets = inJson["pets"];
									for(int j = 0; j < jsonPets.Count; j++)
									{
										unitCharacter unit = ManagerSave.Player.FindCharacter(inJson["pets"][j]["character_id"].IntNum);
										CharacterExpData characterExpData = JsonHelper.JSONObjectToObject<CharacterExpData>(inJson["pets"][j]);

										// 如果增加值與伺服器回傳值相同，那就改變經驗值
										if(characterExpData != null && characterExpData.NewTotalExp - unit.TotalExp == pets[2])
										{
											if(response.characters_exp == null)
											{
												response.characters_exp = new List<CharacterExpData>();
											}

											if(pets[1] == 0)
											{
												pets[1] = characterExpData.character_id;
											}
											else
											{
												List<int> petsNew = new List<int>(pets);
												petsNew[1] = characterExpData.character_id;
												response.info.Add(petsNew);
											}

											response.characters_exp.Add(characterExpData);
										}
									}

									// If no character matched, the uncredited Expadd line is
									// dropped so the reward panel does not show it.
									if(response.characters_exp == null || response.characters_exp.Count == 0)
									{
										response.info.Remove(pets);
									}
								}

								LogParam logParam = new LogParam();
								logParam.Event = string.Empty;
								logParam.Action = "Despatch";
								logParam.Label = string.Empty;
								logParam.Value = 0;
								RewardPanelHelper.UpdatePlayerAndShowPanel(response, logParam, null);
							}
							if(!Singleton<AudioSingleton>.Instance.IsSameBgm(InfoSP.MusicLogin))
							{
								Singleton<AudioSingleton>.Instance.PlayBGM(InfoSP.MusicLogin, false, true, 2.0f);
							}

							// Refresh runs only after the result panel's callback, or right away
							// below if that panel could not be opened.
							Refresh();
						});
					}
					else
					{
						Refresh();
					}
				}

				#endregion
			});
		}

		public void OnButtonClosedClicked()
		{
			UIAudioHelper.Play(eAudioType.Cancel);
			// Closing switches back to the default background music, not the login track.
			Singleton<AudioSingleton>.Instance.PlayBGM(AudioSingleton.DefaultSymbol, false, true, 2.0f);
			ClosePanel();
		}

		private void RefreshButton()
		{
			// Status 0 allows editing the team and starting, 1 shows only finish-now, 2 shows only
			// finish; other values leave the buttons as they were.
			switch(FocusInfoData.Status)
			{
			case 0:
				UIHelper.SetInteractable(SelectButton, true);
				UIHelper.SetInteractable(OneSetButton, true);
				UIHelper.SetActive(StartDespatchButton, true);
				UIHelper.SetActive(FinishNowButton, false);
				UIHelper.SetActive(FinishDespatchButton, false);
				break;

			case 1:
				UIHelper.SetInteractable(SelectButton, false);
				UIHelper.SetInteractable(OneSetButton, false);
				UIHelper.SetActive(StartDespatchButton, false);
				UIHelper.SetActive(FinishNowButton, true);
				UIHelper.SetActive(FinishDespatchButton, false);
				break;

			case 2:
				UIHelper.SetInteractable(SelectButton, false);
				UIHelper.SetInteractable(OneSetButton, false);
				UIHelper.SetActive(StartDespatchButton, false);
				UIHelper.SetActive(FinishNowButton, false);
				UIHelper.SetActive(FinishDespatchButton, true);
				break;
			}

			// Remaining relists are ResetCount minus those used. With 5 and 2 used, the text gets
			// 3 and 5, and the button disables once the used count reaches 5.
			UIHelper.SetText(TextRefreshDespatch, string.Format(LocalizeManager.Instance.GetMessage("DespatchPanel_RefreshDespatch"), ResetCount - ManagerSave.Player.DespatchReCount, ResetCount));
			UIHelper.SetInteractable(ReCountButton, ManagerSave.Player.DespatchReCount < ResetCount);
			UIHelper.SetInteractable(FinishNowButton, true);
			UIHelper.SetActive(TextFinishNowCount, false);

			SetDoubleReward(CurSelectInfoData == null ? false : CurSelectInfoData.DespatchData.DoubleReward == 1);
			// Slot 0 stands for a non-empty team because removing a member shifts later ids
			// forward and appends a zero.
			UIHelper.SetInteractable(StartDespatchButton, CurSelectInfoData.DespatchData.Pets[0] != 0);
		}

		private void RefreshCharacterListUI()
		{
			// A copy, so the removals below leave the player's character list untouched.
			List<unitCharacter> allCharacters = new List<unitCharacter>(ManagerSave.Player.Characters);
			NoFitCharactors = new List<int>();
			FitCharactors = new List<int>();

			List<int[]> fits = new List<int[]>();
			if(CurSelectInfoData != null)
			{
				unitDespatch unit = CurSelectInfoData.DespatchData;
				fits = unit.Fits;
			}

			{
				LockCharactors.Clear();
				// Characters on any entry, the selected one included, are left out of the list.
				foreach(unitDespatch despatchData in DespatchDataList)
				{
					LockCharactors.AddRange(despatchData.Pets);
					allCharacters.RemoveAll(x => despatchData.Pets.Contains(x.DataID));
				}
			}

			// 救援角色
			allCharacters.RemoveAll(x => ManagerSave.Player.MyRecruit.officer == x.DataID);

			foreach(unitCharacter character in allCharacters)
			{
				bool isFit = false;
				// fit[0] picks the attribute and fit[1] the required value. The first matching
				// rule marks the character fit. Example: rules [[Mold, 3]] and a Mold 3 character
				// gives fit.
				foreach(int[] fit in fits)
				{
					switch((E_FitType)fit[0])
					{
						case E_FitType.Mold:
							isFit = fit[1] == (int)character.Mold;
							break;

						case E_FitType.Feature:
							isFit = fit[1] == (int)character.Feature;
							break;

						case E_FitType.Property:
							isFit = fit[1] == (int)character.Property;
							break;
					}

					if(isFit)
					{
						FitCharactors.Add(character.DataID);
						break;
					}
				}

				if(!isFit)
				{
					NoFitCharactors.Add(character.DataID);
				}
			}

			UIHelper.SetActive(TextNoCharactor, allCharacters.Count == 0);

			// Every listed character is passed, with the fit ids as the third argument.
			CharacterListUi.Refresh(allCharacters, new List<int>(), FitCharactors);
		}

		public void OnSelectUnitClick(GeneralDespatchInfo inUnit)
		{
			UIAudioHelper.Play(eAudioType.Select);

			// Clicking the already selected entry only plays the sound.
			if(CurSelectInfoData == inUnit)
			{
				return;
			}

			if(CurSelectInfoData != null)
			{
				CurSelectInfoData.NewIconList();
			}

			CurSelectInfoData = inUnit;
			UpdateFocusInfoData(inUnit.DespatchData);
		}

		private void UpdateFocusInfoData(unitDespatch inUnit)
		{
			for(int i = 0; i < GeneralDespatchInfos.Count; i++)
			{
				bool isEqual = GeneralDespatchInfos[i].DespatchData.DataID == inUnit.DataID;
				GeneralDespatchInfos[i].Focus(isEqual);
				GeneralDespatchInfos[i].NewIconList();
			}

			// FocusInfoData is refreshed first because RefreshButton and the status text read its
			// Status.
			FocusInfoData.Refresh(inUnit);
			UIHelper.SetActive(FocusInfoData.DespatchTimeText, true);

			UIHelper.SetText(TextExecutionTime, inUnit.ExecutionTime);
			UIHelper.SetEnum(TextIsDespatchIng, FocusInfoData.Status);

			RefreshButton();
			RefreshCharacterListUI();
		}

		/// <summary>
		/// Updates for entries other than the focused one are ignored; only the texts and buttons
		/// are redrawn, not the character list.
		/// </summary>
		public void FinishRefresh(unitDespatch inUnit)
		{
			if(FocusInfoData.DespatchData.DataID != inUnit.DataID)
			{
				return;
			}

			UIHelper.SetText(TextExecutionTime, inUnit.ExecutionTime);
			UIHelper.SetEnum(TextIsDespatchIng, FocusInfoData.Status);

			RefreshButton();
		}

		private void UpdateCurInfoData(unitDespatch inUnit)
		{
			GeneralDespatchInfo target = GeneralDespatchInfos.Find(x => x.DespatchData.DataID == inUnit.DataID);
			if(target != null)
			{
				target.Refresh(inUnit);
			}

			UpdateFocusInfoData(inUnit);
		}

		public void OnSelectCharactorClick(CharacterIcon inIcon)
		{
			// The team cannot be edited while the entry has status 1.
			if(CurSelectInfoData == null || CurSelectInfoData.DespatchData.Status == 1)
			{
				return;
			}

			UIAudioHelper.Play(eAudioType.Select);

			if(LockCharactors.Contains(inIcon.Character.DataID))
			{
				MessageBox.ShowMessage(LocalizeManager.Instance.GetMessage("MessageBox_Title_Notice"), LocalizeManager.Instance.GetMessage("DespatchPanel_CharactorDespatching"));
				return;
			}

			List<int> petList = CurSelectInfoData.DespatchData.Pets;
			int curID = inIcon.Character.DataID;
			int removeID = 0;

			// A selected character is removed and a zero appended, so the list length stays the
			// same.
			if(petList.Contains(curID))
			{
				petList.Remove(curID);
				petList.Add(0);
			}
			else
			{
				bool isFill = true;
				for(int i = 0; i < petList.Count; i++)
				{
					if(petList[i] == 0)
					{
						isFill = false;
						petList[i] = curID;
						break;
					}
				}

				// On a full team the new character replaces the last slot. Example: [4, 7, 9] plus
				// 5 gives [4, 7, 5], with removeID 9, whose icon is then deselected.
				if(isFill)
				{
					removeID = petList[petList.Count - 1];
					petList[petList.Count - 1] = curID;
				}
			}

			CurSelectInfoData.RefreshIconList();
			FocusInfoData.RefreshIconList(petList);

			CharacterIcon icon = CharacterListUi.Icons.Find(x => x.Character.DataID == inIcon.Character.DataID);
			if(icon != null)
			{
				icon.Selected = petList.Contains(inIcon.Character.DataID);
			}

			if(removeID != 0)
			{
				CharacterIcon frontIcon = CharacterListUi.Icons.Find(x => x.Character.DataID == removeID);
				frontIcon.Selected = false;
			}

			UIHelper.SetInteractable(StartDespatchButton, CurSelectInfoData.DespatchData.Pets[0] != 0);
		}

		public void OnMemberIconButtonClicked(DespatchMemberIcon inIcon)
		{
			// Forwards a team member icon to the matching list icon; nothing happens if that
			// character is not listed.
			CharacterIcon icon = CharacterListUi.Icons.Find(x => x.Character.DataID == inIcon.CharID);
			if(icon == null)
			{
				return;
			}
			OnSelectCharactorClick(icon);
		}

		public void OnButtonFinishDespatchClicked()
		{
			if(CurSelectInfoData == null)
			{
				return;
			}
			UIAudioHelper.Play(eAudioType.Enter);

			unitDespatch inUnit = CurSelectInfoData.DespatchData;
			// Finishing needs a started entry whose finish time has passed; zero or negative
			// elapsed seconds means it is still running.
			if(inUnit.Status == 0 || DateTimeHelper.DateTimeNow.Subtract(inUnit.FinshTime).TotalSeconds <= 0.0d)
			{
				return;
			}

			if(!Singleton<AudioSingleton>.Instance.IsSameBgm(InfoSP.MusicMissionEnd))
			{
				Singleton<AudioSingleton>.Instance.PlayBGM(InfoSP.MusicMissionEnd, false, true, 2.0f);
			}

			Report(inUnit.DataID, false);
		}

		public void OnButtonStartDespatchClicked()
		{
			if(CurSelectInfoData == null)
			{
				return;
			}
			UIAudioHelper.Play(eAudioType.Enter);

			if(IsDoubleReward)
			{
				// Declining the crystal confirm turns double reward off and does not start the
				// dispatch.
				MessageBoxHelper.ShowCrystalConfirm("DespatchPanel_UseDouble", "DespatchPanel_UseDoubleFail", ManagerData.GameData.GetParameterInt(DecorationDoubleKey, Doublecost), (isOk) => 
				{
					if(isOk)
					{
						Setting(CurSelectInfoData.DespatchData.DataID, CurSelectInfoData.DespatchData.Pets);
					}
					else
					{
						SetDoubleReward(false);
					}
				});
			}
			else
			{
				Setting(CurSelectInfoData.DespatchData.DataID, CurSelectInfoData.DespatchData.Pets);
			}
		}

		public void OnOneButtonStartButtonClicked()
		{
			UIAudioHelper.Play(eAudioType.Enter);

			List<int> petList = CurSelectInfoData.DespatchData.Pets;
			List<int> petListFit = new List<int>(FitCharactors);
			List<int> petListNoFit = new List<int>(NoFitCharactors);

			// 自動派遣角色移除現有的派遣角色
			petListFit.RemoveAll(x => petList.Contains(x));
			// 移除救援角色
			petListFit.RemoveAll(x => ManagerSave.Player.MyRecruit.officer == x);

			// 派遣角色
			for(int i = 0; i < petList.Count; i++)
			{
				// Slots holding a fit character are kept. Every other slot, empty or holding a
				// non-fit one, takes the next fit id, else the next non-fit id. Example: [0, 0, 0]
				// with fit [2, 8] and non-fit [5] gives [2, 8, 5].
				if(FitCharactors.Contains(petList[i]))
				{
					continue;
				}

				if(petListFit.Count > 0)
				{
					petList[i] = petListFit[0];
					petListFit.RemoveAt(0);
				}
				else if(petListNoFit.Count > 0)
				{
					petList[i] = petListNoFit[0];
					petListNoFit.RemoveAt(0);
				}
			}

			CurSelectInfoData.RefreshIconList();
			FocusInfoData.RefreshIconList(petList);

			foreach(CharacterIcon icon in CharacterListUi.Icons)
			{
				icon.Selected = petList.Contains(icon.Character.DataID);
			}

			UIHelper.SetInteractable(StartDespatchButton, CurSelectInfoData.DespatchData.Pets[0] != 0);
		}

        public void OnRefreshDespatchButtonClicked()
        {
			UIAudioHelper.Play(eAudioType.Enter);

			bool isHave = false;
			// Relisting is offered only if at least one entry has status 0.
			foreach(GeneralDespatchInfo info in GeneralDespatchInfos)
			{
				if(info.Status == 0)
				{
					isHave = true;
					break;
				}
			}

			if(!isHave)
			{
				MessageBox.ShowMessage(MessageBox.E_MessageBoxTitle.Warning, LocalizeManager.Instance.GetMessage("DespatchPanel_RefreshNodata"));
				return;
			}

			MessageBoxHelper.ShowCrystalConfirm("DespatchPanel_Refresh", "DespatchPanel_RefreshFail", ManagerData.GameData.GetParameterInt(DecorationResetcostKey, ResetCost), (isOk) => 
			{
				if(isOk)
				{
					ManagerConnect.DespatchConnect.ReportRelist((ret) => 
					{
						if(ret)
						{
							// On success the list is reloaded from saved player data and redrawn.
							DespatchDataList = ManagerSave.Player.DespatchInfo;
							Refresh();
						}
					});
				}
			});
        }

		public void OnFastFinishButtonClicked()
		{
			if(CurSelectInfoData == null)
			{
				return;
			}
			UIAudioHelper.Play(eAudioType.Enter);

			unitDespatch inUnit = CurSelectInfoData.DespatchData;
			if(inUnit.Status == 0)
			{
				return;
			}

			// The price is computed when the confirm opens, from the time left then.
			MessageBoxHelper.ShowCrystalConfirm("DespatchPanel_UseFastFinish", "DespatchPanel_UseFastFinishFail", FinishNowCrystal, (isOk) =>
			{
				if(isOk)
				{
					if(!Singleton<AudioSingleton>.Instance.IsSameBgm(InfoSP.MusicMissionEnd))
					{
						Singleton<AudioSingleton>.Instance.PlayBGM(InfoSP.MusicMissionEnd, false, true, 2.0f);
					}

					Report(inUnit.DataID, true);
				}
			});
		}

        private int FinishNowCrystal
        {
            get
            {
                int FinishCrystal = 0;
                // Cost is the remaining seconds divided by the Recruit_acc interval, rounded up,
                // and zero when less than one interval is left. Example: interval 180 and 400
                // seconds left gives 2 plus 1, so 3; 100 seconds left gives 0.
                int FinishTime = ManagerData.GameData.GetParameterInt("Recruit_acc", 180);
                int TimeCount = DateTimeHelper.GetLeftSeconds(CurSelectInfoData.DespatchData.FinshTime);

                if(TimeCount < FinishTime)
                {
                    FinishCrystal = 0;
                }
                else
                {
                    FinishCrystal = TimeCount / FinishTime;
                    FinishCrystal += TimeCount % FinishTime > 0 ? 1 : 0;
                }

                return FinishCrystal;
            }
        }

        public void OnDoubleRewardButtonClicked()
        {
            // Ignored when there is no focused entry (DataID 0) or the entry is running.
            if(FocusInfoData.DespatchData.DataID == 0 || FocusInfoData.DespatchData.Status == 1)
            {
                return;
            }

			UIAudioHelper.Play(eAudioType.Select);

			SetDoubleReward(!IsDoubleReward);
        }

        private void SetDoubleReward(bool isDoubleReward)
        {
            IsDoubleReward = isDoubleReward;
            UIHelper.SetActive(ImageDoubleRewardChecked, IsDoubleReward);
        }

		public void OnCancelSelectButtonClicked()
		{
			UIAudioHelper.Play(eAudioType.Cancel);

			if(CurSelectInfoData != null)
			{
				// The team is cleared only for entries not yet started; the icons are always
				// deselected and start is disabled.
				if(CurSelectInfoData.DespatchData.Status == 0)
				{
					CurSelectInfoData.NewIconList();
					FocusInfoData.NewIconList();
				}
			}

			foreach(CharacterIcon icon in CharacterListUi.Icons)
			{
				icon.Selected = false;
			}

			UIHelper.SetInteractable(StartDespatchButton, false);
		}
	}
}
