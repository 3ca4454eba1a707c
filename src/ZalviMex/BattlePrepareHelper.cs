/*
 * Supports the steps before a PvE battle. It checks cost and bag space, asks for confirmation when
 * no item or friend is chosen, and picks advised items into the player's slots. It then uploads
 * the item selection only when it has changed, and starts the battle. The start request's callback
 * updates cached currency and time, caches the response, removes the friend used, hides panels,
 * logs analytics and changes scene. The item-picking helpers work on a copy of the player's items,
 * so picked items can be removed from the pool without touching the saved list.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Obrivel;
using ZalviMex;
using ZalviMex.NetworkData;
using Util;
using CanvasControl = UGui.CanvasControl;
using GALog = Obrivel.GoogleAnalyticsSingleton;

namespace ZalviMex
{
	public static class BattlePrepareHelper
	{
		/// <summary>
		/// 關卡成功開啟的按鈕
		/// </summary>
		public static int LockLevelID = 101020;

		public static bool CheckCostEnough(int inBattleId, eBattleDifficulty inType = eBattleDifficulty.Easy, bool inShowMessage = false)
		{
			unitBattleInfo battleInfo = ManagerData.GameData.GetNewBattleInfo(inBattleId,inType);

			// The battle's Biscuit value is the cost in both cases. When TicketId is 0 or less, it
			// is compared with the biscuit count, otherwise with that ticket's count. Example: a
			// cost of 5 against 4 biscuits gives false.
			bool outResult = battleInfo.Biscuit <= (battleInfo.TicketId <= 0 ? BiscuitUI.ClientBiscuitCount() : UGui.TicketUI.ClientTicketCount(battleInfo.TicketId));

			if (!outResult && inShowMessage)
			{
				UGui.MessageBox.ShowMessage(
					LocalizeManager.Instance.GetMessage("MessageBox_Title_Notice"),
					LocalizeManager.Instance.GetMessage(battleInfo.TicketId <= 0 ? "Connect_BetteryNotEnough" : "Connect_TicketNotEnough"),
					null);
			}

			return outResult;
		}

		public static bool IsReadyForBattle(int battleID, eBattleDifficulty inType = eBattleDifficulty.Easy)
		{
			// The cost check shows its own message, so this method only adds the bag-full message.
			// Cost is checked before bag space.
			if (!CheckCostEnough(battleID, inType, true))
				return false;

			if (ManagerInfo.CheckBackpackFull)
			{
				UGui.MessageBox.ShowMessage(
					LocalizeManager.Instance.GetMessage("MessageBox_Title_Notice"),
					LocalizeManager.Instance.GetMessage("Connect_BagFull"),
					null);

				return false;
			}

			return true;
		}

		public static void NoticeNoUsingItem(Action<bool> inCallback)
		{
			// Stays true unless a slot parses to an id the player owns. A slot that fails to parse
			// is looked up as id 0.
			bool isNoItem = true;
			string[] usingItems = ManagerSave.Player.UsingItems;
			for (int i = 0; i < usingItems.Length; i++)
			{
				if (string.IsNullOrEmpty(usingItems[i]))
					continue;

				int itemId = 0;
				int.TryParse(usingItems[i], out itemId);
				unitItem newData = ManagerSave.Player.FindItem(itemId);
				if (newData != null)
				{
					isNoItem = false;
					break;
				}
			}

			// With no item chosen, the player's confirm choice goes to inCallback. Otherwise the
			// flow continues with true straight away.
			if (isNoItem)
				UGui.MessageBox.ShowConfirmMessage(
					LocalizeManager.Instance.GetMessage("MessageBox_Title_Notice"),
					LocalizeManager.Instance.GetMessage("BattlePreparePanel_NoticeUsingItem"),
					inCallback
					);
			else if (inCallback != null)
				inCallback.Invoke(true);
		}

		public static void NoticeNoFriend(Action<bool> inCallback)
		{
			// The prompt appears only when no friend is cached and friend help is unlocked, so a
			// locked feature never asks.
			bool isNoFriend = ManagerTempInfo.Temp.NewBattleCache.FriendCache.ItsID.Equals(0)
							  && IsFriendHelpUnlock();

			if (isNoFriend)
			{
				UGui.MessageBox.ShowConfirmMessage(
					LocalizeManager.Instance.GetMessage("MessageBox_Title_Notice"),
					LocalizeManager.Instance.GetMessage("BattlePreparePanel_NoticeFriend"),
					inCallback
					);	
			}
			else if (inCallback != null)
				inCallback.Invoke(true);
		}

		public static bool IsFriendHelpUnlock()
		{
			// A value of 0 means friend help is open from the start. Otherwise it unlocks once
			// that battle's flag is set.
			LockLevelID = ManagerData.GameData.GetParameterInt("UnlockUseFriendLevel", LockLevelID);
			if (LockLevelID == 0)
				return true;

			return ManagerSave.Flags.HasBattleFlag(LockLevelID);
		}


		public static void SendUsingItemsToServer(Action<bool> inCallback)
		{
			// An unchanged selection skips the request and reports success.
			if (!ManagerSave.Player.IsUsingItemDirty)
			{
				if (inCallback != null)
					inCallback.Invoke(true);
				return;
			}

			string FieldUseItems = "useitems";
			JSONObject inObj = new JSONObject();
			// Builds {"useitems":[...]} from every slot in order, including empty strings.
			inObj.AddField(FieldUseItems, new JSONObject(JSONObject.Type.ARRAY));
			string[] usingItems = ManagerSave.Player.UsingItems;
			for (int i = 0; i < usingItems.Length; i++)
			{
				inObj[FieldUseItems].Add(usingItems[i]);
			}

			ManagerConnect.Revision.DoUseItem(inObj, (_value) =>
			{
				string strErrorMsg = LocalizeManager.Instance.GetMessage("EventObj_Error");
				// On failure, ServerCallbackCheck receives the error text and the callback gets
				// false.
				if (!ManagerInfo.ServerCallbackCheck(strErrorMsg, _value))
				{
					if (inCallback != null)
						inCallback.Invoke(false);
					return;
				}

				ManagerInfo.BuhoLog("UseItem", _value.ToString());

				if (inCallback != null)
					inCallback.Invoke(true);
			});
		}

		public static void SetAdviceUsingItem(int inBattleID, eBattleDifficulty inType, Action inCallback)
		{
			GALogBattle(eBattleAction.AdviceItem, string.Format("{0} {1}", inBattleID, inType));
			int[] AdvItems = GetAdviceItem(inBattleID, inType);
			
			// Only the first AdvItems.Length slots are overwritten. Slots beyond that keep their
			// old values.
			for (int i = 0; i < AdvItems.Length; i++)
				ManagerSave.Player.UsingItems[i] = AdvItems[i].ToString();
				
			// Marks the selection as changed so SendUsingItemsToServer will upload it.
			ManagerSave.Player.IsUsingItemDirty = true;
			
			if( inCallback != null )
				inCallback();
		}

		public static int[] GetAdviceItem(int inBattleID, eBattleDifficulty inType)
		{
			unitBattleInfo battleInfo = ManagerData.GameData.GetNewBattleInfo(inBattleID, inType);
			return GetAdviceItem( battleInfo.AdviceItemsKind, battleInfo.Stars );
		}

		/// <summary>
		/// Returns one item id per slot, with 0 meaning empty. First, slots with target None take
		/// items named by the battle's specific-item star conditions, and other slots take a random
		/// owned item with a matching skill. Next, items with no advice-type or AddFunction skill
		/// leave the pool. Finally, the remaining empty slots get random picks from what is left.
		/// </summary>
		public static int[] GetAdviceItem( E_SkillKind_Target[] inType, List<StarCondition> inCondition )
		{
			int[] result = new int[inType.Length];

			List<unitItem> advanceList = new List<unitItem>();

			//策略關卡 指定 item
			List<StarCondition> KillBoss = inCondition.FindAll( x => x.EndType == E_BattleEndCondition.SpecificItemUsed || x.EndType == E_BattleEndCondition.SpecificItemToBoss );

			// A separate list, so the Remove calls below do not change the player's item list.
			List<unitItem> CopyTeam = ManagerSave.Player.Items.ToList();

			//移除空ITEM
			CopyTeam.RemoveAll( x => x.DataID == 0 );

			for ( int i = 0; i < inType.Length; i++ )
			{
				if ( inType[i] == E_SkillKind_Target.None )
				{
					// Each matching condition overwrites result[i]. With two owned condition
					// items, the slot keeps the second, and both are removed from the pool.
					for ( int j = 0; j < KillBoss.Count; j++ )
					{
						unitItem itemData = FindSpecifyItemById( KillBoss[j].ConditionValue, CopyTeam );
						if ( itemData != null )
						{
							result[i] = itemData.DataID;
							CopyTeam.Remove( itemData );
						}
					}
				}
				else
				{
					unitItem itemData = FindSpecifySkillType( inType[i], CopyTeam );
					if ( itemData != null )
					{
						result[i] = itemData.DataID;
						CopyTeam.Remove( itemData );
					}
				}

			}

			// saveOne stays true only if none of the item's enabled skills is an advice type (by
			// skill or effect target) or of kind AddFunction. Such items are collected and then
			// dropped from the pool.
			for ( int i = 0; i < CopyTeam.Count; i++ )
			{
				baseSkill[] skills = CopyTeam[i].SkillInfo;
				bool saveOne = true;
				for ( int j = 0; j < skills.Length; j++ )
				{
					baseSkill skillData = skills[j];
					if (!skillData.Enable)
						continue;
						
					if ( BattleHelper.IsSkillAdviceType( skillData.SkillKindTraget ) || 
						BattleHelper.IsSkillAdviceType( skillData.EffectKindTraget ) ||
						skillData.SkillKind == E_SkillKind.AddFunction )
					{
						saveOne = false;
					}
						
					if (!saveOne)
						break;
				}

				if ( saveOne )
				{
					advanceList.Add( CopyTeam[i] );
				}
					
			}

			//移除輕疚道具
			for ( int i = 0; i < advanceList.Count; i++ )
			{
				CopyTeam.Remove( advanceList[i] );
			}

			// Stops early once the pool is empty, which leaves later empty slots at 0.
			for ( int i = 0; i < result.Length; i++ )
			{
				if ( CopyTeam.Count == 0 )
					break;

				if ( result[i] > 0 )
					continue;

				// Random.Range with ints excludes the maximum, so the index is always within the
				// pool.
				unitItem itemData = CopyTeam[UnityEngine.Random.Range( 0, CopyTeam.Count)];
				if ( itemData != null )
				{
					result[i] = itemData.DataID;
				}
				if ( result[i] > 0 )
				{
					CopyTeam.Remove(itemData);
				}
			}


			return result;
		}
			

		public static bool HaveAvaliableItem(List<int> inList)
		{
			bool outResult = false;
			for (int i = 0; i < inList.Count; i++)
			{
				baseItem itemData = ManagerData.GameData.GetItem(inList[i]);
				if (!itemData.Enable)
					continue;

				for (int j = 0; j < itemData.SkillID.Length; j++)
				{
					baseSkill skillData = ManagerData.GameData.GetSkill(itemData.SkillID[j]);
					if (!skillData.Enable)
						continue;

					if (skillData.SkillKind == E_SkillKind.ShortCut)
						continue;
				}
			}

			return outResult;
		}
		
		/// <summary>
		/// Returns the first enabled item in list order that has an enabled, non-ShortCut skill
		/// matching the target, or 0 if none matches. For a heal target, any heal skill counts.
		/// </summary>
		public static int FindSpecifySkillType(E_SkillKind_Target inType, List<int> inList)
		{
			bool IsHealType = BattleHelper.IsSkillHealType(inType);

			for (int i = 0; i < inList.Count; i++)
			{
				baseItem itemData = ManagerData.GameData.GetItem(inList[i]);
				if (!itemData.Enable)
					continue;

				for (int j = 0; j < itemData.SkillID.Length; j++)
				{
					baseSkill skillData = ManagerData.GameData.GetSkill(itemData.SkillID[j]);
					if (!skillData.Enable)
						continue;

					if (skillData.SkillKind == E_SkillKind.ShortCut)
						continue;

					if (IsHealType && BattleHelper.IsSkillHealType( ref skillData ) )
					{
						return inList[i];
					}
					else if (skillData.SkillKindTraget == inType || skillData.EffectKindTraget == inType)
					{
						return inList[i];
					}
				}
			}

			return 0;
		}

		/// <summary>
		/// Collects every match and picks one at random. An item is added once per matching skill,
		/// so an item with two matches against another with one is picked 2 times in 3.
		/// </summary>
		public static unitItem FindSpecifySkillType(E_SkillKind_Target inType, List<unitItem> inList)
		{
			bool IsHealType = BattleHelper.IsSkillHealType(inType);

			List<unitItem> result = new List<unitItem>();

			for (int i = 0; i < inList.Count; i++)
			{
				baseSkill[] skills = inList[i].SkillInfo;
				for (int j = 0; j < skills.Length; j++)
				{
					baseSkill skillData = skills[j];
					if (!skillData.Enable)
						continue;

					if (skillData.SkillKind == E_SkillKind.ShortCut)
						continue;

					if (IsHealType && BattleHelper.IsSkillHealType(ref skillData))
					{
						result.Add(inList[i]);
					}
					else if (skillData.SkillKindTraget == inType || skillData.EffectKindTraget == inType)
					{
						result.Add(inList[i]);
					}
				}

			}
			
			if (result.Count > 0)
			{
				return result[UnityEngine.Random.Range(0, result.Count)];
			}

			return null;
		}

		public static unitItem FindSpecifyItemById(int inId, List<unitItem> inList)
		{
			// Returns the first item with this DataID, or null.
			return inList.Find( x => x.DataID == inId ); 
		}
		
		
		
		public static void GALogBattle(eBattleAction inType, string inLable, long inValue = 0)
		{
			// Logs under the Battle category, using the enum name as the action.
			GALog.Instance.LogEvent(eTrackerEvent.Battle.ToString(), inType.ToString(), inLable, inValue);
		}
		
		/// <summary>
		/// 上傳這次使用的好友、夥伴、道具
		/// </summary>
		public static void GALogBattle()
		{
			string friendID = ManagerTempInfo.Temp.NewBattleCache.FriendCache.PlayerID;
			// Friend pet and equip are logged only when a friend player id is cached.
			if ( !string.IsNullOrEmpty( friendID ) )
			{
				GALogBattle(eBattleAction.FriendPet, ManagerTempInfo.Temp.NewBattleCache.FriendCache.ItsID.ToString());
				if (  !string.IsNullOrEmpty( ManagerTempInfo.Temp.NewBattleCache.FriendCache.EquipID.ToString()) )
					GALogBattle(eBattleAction.FriendEquip, ManagerTempInfo.Temp.NewBattleCache.FriendCache.EquipID.ToString());
			}
			
			
			string[] UsingItems = ManagerSave.Player.UsingItems;
			for (int i = 0; i < UsingItems.Length; i++)
			{
				if ( !string.IsNullOrEmpty( UsingItems[i] ) )
				{
					GALogBattle(eBattleAction.UsingItem, UsingItems[i]);
				}
			}

			List<int> team = ManagerSave.Player.PlayerTeams.CurrentTeam.members;
			for (int i = 0; i < team.Count; i++)
			{
				// Only positive member ids are logged. Their equip is logged only when it is
				// equipped and has a positive DataID.
				if (team[i] > 0)
				{
					GALogBattle(eBattleAction.AdventurePet, team[i].ToString());
				
					unitCharacter character = ManagerSave.Player.FindCharacter(team[i]);
					if (character != null)
					{
						unitEquip equip = character.Equip;
						if (character.IsEquiped && equip.DataID > 0)
							GALogBattle(eBattleAction.UsingEquip, equip.DataID.ToString());	
					}
				}
			}

			int leaderID = ManagerSave.Player.PlayerTeams.CurrentTeam.LeaderId;
			GALogBattle(eBattleAction.PveLeader, leaderID.ToString());
		}
		
		/// <summary> 呼叫Server進行BattleBegin </summary>
		public static void SendNewBattleBeginToServer()
		{
			//上傳要求

			RequestPveData requestBattle = new RequestPveData()
			{
				event_id = ManagerTempInfo.Temp.NewBattleCache.EventID,
				battle_id = ManagerTempInfo.Temp.NewBattleCache.BattleID,
				battle_type = (int)ManagerTempInfo.Temp.NewBattleCache.Difficulty,
				team_id = ManagerSave.Player.TeamIndex,
				friend_id = ManagerTempInfo.Temp.NewBattleCache.FriendCache.PlayerID
			};
			
			ManagerConnect.Battle.RequestNewBattleBegin(requestBattle, _callback =>
			{
				// 更新餅乾時間與現有個數
				string strErrorMsg = LocalizeManager.Instance.GetMessage("Connect_FightError");
				// On failure, the callback stops after ServerCallbackCheck handles the error text,
				// and no state changes or scene change happen.
				if (!ManagerInfo.ServerCallbackCheck(strErrorMsg, _callback)) return;
				//正常啟動戰鬥
				
				Util.FrameworkManager.Instance.SendMessage("BattleBegin");

				

#region 更新資訊
				// Each field is optional and is applied only when the response contains it.
				if (_callback.HasField("server_time"))
				{
					DateTimeHelper.SetServerTime(_callback["server_time"].str);
				}
				if (_callback.HasField("biscuit_time"))
				{
					DateTime tempNextBiscuitTime = DateTimeHelper.GetDateTime(_callback["biscuit_time"].str);
					ManagerMain.GameMain.BiscuitTime = tempNextBiscuitTime;
				}
				if (_callback.HasField("biscuit"))
				{
					int tempBiscuit = _callback["biscuit"].IntNum;
					ManagerSave.Player.PlayerBiscuit = tempBiscuit;
				}
				if (_callback.HasField("ticket"))
				{
					TicketData data = JsonUtility.FromJson<TicketData>(_callback["ticket"].ToString());
					ManagerSave.Player.UpdateTicket(data);
				}
#endregion

				ManagerTempInfo.Temp.NewBattleCache.NewBattleBeginCache(_callback);

				string friendID = ManagerTempInfo.Temp.NewBattleCache.FriendCache.PlayerID;
				if ( !string.IsNullOrEmpty( friendID ) )
				{
					//移除好友
					ManagerSave.Player.RemoveReinforcementFriend( friendID );
				}

				UGui.CanvasControl.Instance.HidePanel<UGui.DockPanel>();
				UGui.CanvasControl.Instance.HidePanel<UGui.InspectPanel>();
				
				GALogBattle();

				// The battle id and difficulty come from the cache, the same values sent in the
				// request.
				BattleStartChangeScene(ManagerTempInfo.Temp.NewBattleCache.BattleID, ManagerTempInfo.Temp.NewBattleCache.Difficulty);
			});
		}

		/// <summary> 開始戰鬥場景的切換動作 </summary>
		public static void BattleStartChangeScene(int battleId, eBattleDifficulty inDifficulty)
		{
			//戰鬥開始聲
			Obrivel.AudioSingleton.Instance.Play( "SFX_UI_Fight" );
			
			unitBattleInfo EventFightInfo = ManagerData.GameData.GetNewBattleInfo(battleId, inDifficulty);
			// The scene is loaded with the SceneryID from the battle info for that id and
			// difficulty.
			ManagerMain.GameMain.ChangeScene(E_Scene.MainBattle, EventFightInfo.SceneryID);
		}
		
	}
}
