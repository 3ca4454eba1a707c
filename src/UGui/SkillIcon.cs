/*
 * Shows one skill's icon, name, descriptions and level state for a character of a given level.
 * Refresh first decides whether the skill is unlocked at that character level. That result drives
 * the background index, the lock widgets and whether the kind icon shows. It then fills the texts
 * and, below level 5, looks up the training row for the current level to decide whether training
 * is unlocked. The training lock widgets show only for an unlocked skill whose training is still
 * locked.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
	public class SkillIcon : MonoBehaviour
	{
		[Header("技能相關")]
		/// <summary>
		/// 技能種類
		/// </summary>
		public EnumIcon SkillBaseKindIcon;
		
		/// <summary>
		/// 背景Icon
		/// </summary>
		public EnumIcon IconBg;

		/// <summary>
		/// 上鎖圖示
		/// </summary>
		public Image ImageLocked;
		
		/// <summary>
		/// 技能名稱
		/// </summary>
		public Text TextName;
		/// <summary>
		/// 上鎖技能等級
		/// </summary>
		public Text TextLevelUnlock;

		public Text TextLevelUnlockShort;

		/// <summary>
		/// 說明根節點
		/// </summary>
		public GameObject DescRoot;

		/// <summary>
		/// 技能啟動說明
		/// </summary>
		public EnumText TextSkillStartup;
		/// <summary>
		/// 技能對象說明
		/// </summary>
		public EnumText TextSkillTarget;
		/// <summary>
		/// 技能範圍說明
		/// </summary>
		public EnumText TextSkillRange;
		/// <summary>
		/// 技能描述
		/// </summary>
		public Text TextSkillDesc;
		
		/// <summary>
		/// 訓練說明
		/// </summary>
		public Text TextSkillTrainingDesc;
		
		/// <summary>
		/// 技能等級
		/// </summary>
		public Text TextSkillLevel;
		
		/// <summary>
		/// 技能等級(滿等數值)
		/// </summary>
		public Text TextSkillLevelFull;
		
		/// <summary>
		/// 是否顯示鎖技能的等級
		/// </summary>
		public bool ShowLockSkillLevel;
		
		/// <summary>
		/// 是否要顯示（最大值）文本
		/// </summary>
		public bool ShowLevelMaxString = true;
		
		[Header("訓練相關")]
		/// <summary>
		/// 訓練上鎖圖示
		/// </summary>
		public Image ImageTrainingLocked;

		public Text TextTrainingLocked;
		
		public bool SkillUnlock { get; protected set; }
		public bool SkillTrainingUnlock { get; protected set; }
		
		/// <summary>
		/// 資料
		/// </summary>
		public baseSkill Data { get; protected set; }
		
		public void Refresh(baseSkill inData, int inCharacterLevel)
		{
			Data = inData;
			
			SkillUnlock = !Data.LevelParam.IsLock(inCharacterLevel);
			
			//背景
			UIHelper.SetEnum(IconBg, SkillUnlock ? 1 : 0);
			
			//標題
			ImageLocked.SetActive( !SkillUnlock);
			TextLevelUnlock.SetActive(!SkillUnlock);
			TextLevelUnlockShort.SetActive(!SkillUnlock);
			// Locked skills still show their level when ShowLockSkillLevel is set.
			TextSkillLevel.SetActive(SkillUnlock || ShowLockSkillLevel);
			
			//鎖技能顯示，等級需求
			string unlockLevelText = string.Format(LocalizeManager.Instance.GetMessage("SkillLevelUnlock"),Data.LevelParam.UnlockLevel);
			TextLevelUnlock.SetText(unlockLevelText);
			
			TextLevelUnlockShort.SetActive(!SkillUnlock);
			TextLevelUnlockShort.SetText("Lv." + Data.LevelParam.UnlockLevel);

			//技能種類
			UIHelper.SetEnum(SkillBaseKindIcon, (int)Data.SkillBaseKind);
			SkillBaseKindIcon.SetActive(SkillUnlock );

			TextName.SetText(Data.Name);
			UIHelper.SetEnum(TextSkillStartup, (int)Data.SkillStartup);
			UIHelper.SetEnum(TextSkillTarget, (int)Data.SkillTarget);
			UIHelper.SetEnum(TextSkillRange, (int)Data.SkillRange);
			
			TextSkillDesc.SetText(Data.LevelDesc);
			TextSkillTrainingDesc.SetText(Data.TrainingDesc);
			
			//技能等級
			TextSkillLevel.SetText( "Lv." + (Data.LevelParam.Level >= 5 && ShowLevelMaxString ? "Max" : Data.LevelParam.Level.ToString()));
			TextSkillLevelFull.SetText( Data.LevelParam.Level + "/" + 5);

			//訓練訓練資訊
			if (Data.LevelParam.Level < 5)
			{
				var group = ManagerData.GameData.GetGlowClass(E_GrowClass.SkillTrainingInfo);

				// The row index is the level minus one, with level 0 also using row 0; e.g. level
				// 3 reads row 2.
				var skillInfo = group.ClassList[Data.LevelParam.Level < 1 ? 0 : Data.LevelParam.Level - 1];
				
				var lockLevel = skillInfo.GetSkillTrainingLockLevel(Data.LevelParam.SkillPosition);
				
				// The skill's position selects the required character level in that row; e.g. a
				// requirement of 20 is met at character level 20 or higher.
				SkillTrainingUnlock = inCharacterLevel >= lockLevel;
				string trainingLockedText = string.Format(LocalizeManager.Instance.GetMessage("SkillTrainingUnlok"), lockLevel);
				TextTrainingLocked.SetText(trainingLockedText);
			}
			else
			{
				SkillTrainingUnlock = true;
			}

			ImageTrainingLocked.SetActive(SkillUnlock && !SkillTrainingUnlock);
			TextTrainingLocked.SetActive(SkillUnlock && !SkillTrainingUnlock);
		}
	}
}
