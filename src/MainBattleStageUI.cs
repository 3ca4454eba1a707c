/*
 * Drives the chapter screen of the main battle: it builds a ChapterStage snapshot from a chapter's
 * first event, lays out one stage entry per battle event, and decides which difficulty toggles,
 * stage markers, costs, sweep controls and star-reward badge are shown. Every redraw runs through
 * Refresh(ChapterStage), which stores CurrentChapter, then picks a FocusStage and calls
 * RefreshFocusStageInfo, which in turn runs RefreshBisuit and RefreshSweep. Later handlers (stage
 * taps, launch, sweep, star reward, chapter paging, difficulty toggles) read CurrentChapter,
 * FocusStage, StageEntryList and _starRewardData, so they depend on a prior Refresh. Server
 * replies to sweep and star-reward requests feed back into the same refresh methods.
 */
using UnityEngine;
using UnityEngine.UI;


using DG.Tweening;
using System.Collections.Generic;
/// <summary>
/// Main battle stage UI.
/// </summary>
public class MainBattleStageUI : MonoBehaviour
{
	private unitEvent _data;

	public Image ChapterBg;
	public Image BossImage;
	public Text StageLocalName;
	public Text ChapterName;
	public Text ChapterSlogan1;
	public Text ChapterSlogan2;
	public UGui.StageEntryHandler StageEntryPrefab;
	public List<Transform> StagePositionList;
	/// <summary>
	/// Entries are filled in by Refresh, one per battle event of the chapter in ascending
	/// nStageIndex order; OnButtonNextBattleStageLaunchClicked indexes into it by stage index.
	/// </summary>
	List<UGui.StageEntryHandler> StageEntryList;
	public UGui.BattleMenuNewPanel Panel;
	public UGui.BattleGiftGrid GiftUI;
	public UGui.StageEntryHandler FocusStage;
	public Text BisuitCost;
	public Text SweepCost;
	public Text BisuitAgainCost;

	public UGui.EnumColor BisuitCostColor;

	public Button LanuchMainBattleButton;
	public Text LanuchMainBattleText;

	public GameObject CostBisuit;
	public Text StarCount;
	public EnumIcon StarRewardImage;
	public EnumIcon StarImage;
	public EnumIcon StarRewareTypeImage;

	public Image StarFragmentFrame;
	public Image StarFragmentMask;
	



	public Button ButtonGetStarReward;
	public Text StarMidCount;
	public Text StarMaxCount;
	public Slider StarSlider;

	public ParticleSystem StarParticle;
	/// <summary>
	/// Holds the looping bounce on StarIconBg so SetStarRewardButton can kill it before starting
	/// another or when the badge is switched off.
	/// </summary>
	private Tweener StarButtonTweener;
	public GameObject StarIconBg;
	public MainBattlePage Page;
	public Button ButtonPrev;
	public Button ButtonNext;
	public Button ButtonSweep;
	public Toggle[] DifficultyToggle;
	public Text TextBisuitCountdown;
	public UGui.TimerUI TimerUiSweep;
	public Text SweepCount;
	public Text ButtonSweepText;
	public BiscuitUI BiscuitUi;

	/// <summary>
	/// Cached from StageEntryPrefab.name on the first Refresh and used to name entries
	/// "&lt;prefab&gt;_0", "&lt;prefab&gt;_1" and so on.
	/// </summary>
	private string _prefabName = string.Empty;

	/// <summary>
	/// The first unclaimed star reward chosen by SetTotalBattleStar; the claim button sends its ID,
	/// and null makes the claim handler do nothing.
	/// </summary>
	private unitNewStarReward _starRewardData = null;

	 

	/// <summary>
	/// Set by Refresh; the difficulty handlers change its DifficultyType in place and refresh it
	/// again.
	/// </summary>
	public ChapterStage CurrentChapter = null;

	private void Start()
	{
		if (Page != null && Page.Panel != null)
		{
			// Re-applies particle and reward-icon sorting orders whenever the owning panel is
			// re-sorted, so they stay above it.
			Page.Panel.OnAfterResorted += Resorted;
		}
	}

	private void OnEnable()
	{
		// The check keeps repeated enables from stacking a second one-second timer; the first tick
		// runs at once.
		if (!IsInvoking("UpdateCountdown"))
			InvokeRepeating("UpdateCountdown", 0, 1f);
	}

	private void OnDisable()
	{
		if (IsInvoking("UpdateCountdown"))
			CancelInvoke("UpdateCountdown");
	}

	private void UpdateCountdown()
	{
		UGui.UIHelper.SetText(TextBisuitCountdown, BiscuitUI.BiscuitCountdownString);
	}

	/// <summary>
	/// Defaults to Easy; a difficulty that is not open is also dropped to Easy later in Refresh.
	/// </summary>
	public void Refresh(baseEvent ChapterFirstStage)
	{
		Refresh(ChapterFirstStage, eBattleDifficulty.Easy);
	}

	public void Refresh(baseEvent ChapterFirstStage, eBattleDifficulty inType)
	{
		ChapterStage ts = new ChapterStage();
		// Init fails when the event's chapter index is not an integer, and in that case nothing on
		// screen changes.
		if (ts.Init(ChapterFirstStage, inType))
		{
			Refresh(ts);
		}
	}

	public void Refresh(ChapterStage inChapterStage)
	{
		// Boss and background sprites are requested only when the chapter ID changes, so a
		// difficulty switch within one chapter does not reload them.
		if (CurrentChapter == null || inChapterStage.ID != CurrentChapter.ID)
		{
			ManagerBundle.GameBundle.GetSpriteAsync(inChapterStage.Facial, E_BundleKind.Characters, BossImage, true);
			ManagerBundle.GameBundle.GetSpriteAsyncNoDefault(inChapterStage.ChapterBackGround, E_BundleKind.Chapters, ChapterBg);
		}

		CurrentChapter = inChapterStage;
		CheckButtons(CurrentChapter.ID);

		// Read before any entries are renamed, since every entry is renamed below.
		if (string.IsNullOrEmpty(_prefabName)) _prefabName = StageEntryPrefab.name;
		// Hides every stage marker first; the loop below re-activates only those that pass its
		// checks.
		CloseAllStagePosDisplay();

		StageLocalName.text = inChapterStage.SceneryName;
		ChapterName.text = inChapterStage.ChapterTitle + " " + inChapterStage.ChapterName;
		ChapterSlogan1.text = inChapterStage.StageSlogan1;
		ChapterSlogan2.text = inChapterStage.StageSlogan2;

		List<baseEvent> mainBattleEvents = ManagerData.GameData.GetMainBattleEventsByChapterIndex(inChapterStage.Chapterindex);

		SortOption curOption = new SortOption();
		curOption.FieldNames = new string[] { "nStageIndex" };
		// Sorting by nStageIndex ascending makes list position follow stage order, which the entry
		// placement and the next-stage lookup both depend on.
		mainBattleEvents = SortHelper.Sort<baseEvent>(mainBattleEvents, curOption, ESortDirection.Asc);

		var cRst =  CheckDifficultyOpen(mainBattleEvents);
		for (int i = 0; i < DifficultyToggle.Length; i++)
		{
			// Toggles beyond the number of difficulty values are hidden rather than indexed past
			// the result list.
			if(cRst.Count > i)UGui.UIHelper.SetActive(DifficultyToggle[i], cRst[i]);
			else UGui.UIHelper.SetActive(DifficultyToggle[i], false);
		}

		// The result list has one entry per difficulty value, so it can be indexed by the enum; an
		// empty event list makes every entry false and forces Easy.
		if (!cRst[(int)inChapterStage.DifficultyType]) inChapterStage.DifficultyType = eBattleDifficulty.Easy;
		SetDifficultyToggleFocus(inChapterStage.DifficultyType);


		// Entries are obtained under this object from the prefab, one per event; each is placed on
		// the matching StagePositionList slot, which must therefore hold at least as many
		// positions.
		StageEntryList = UGui.Extension.GetComponentsInChildren<UGui.StageEntryHandler>(gameObject, StageEntryPrefab, mainBattleEvents.Count);
		for (int i = 0; i < StageEntryList.Count; i++)
		{
			StageEntryList[i].transform.position = StagePositionList[i].position;
			StageEntryList[i].name = _prefabName + "_" + i;

			// The last entry's marker is never switched on here.
			if (i < StageEntryList.Count - 1)
			{
				// A marker is shown when the stage's battle is cleared at this difficulty, when it
				// is a battle-less stage whose mission is finished, or for event 101011 on any
				// difficulty other than Easy.
				if (ManagerSave.Flags.HasBattleFlag(mainBattleEvents[i].BattleID, inChapterStage.DifficultyType)
					|| IsLockStagePass(mainBattleEvents[i])
					|| (mainBattleEvents[i].ID == 101011 && inChapterStage.DifficultyType != eBattleDifficulty.Easy))
				{
					StagePositionList[i].gameObject.SetActive(true);
				}
			}

			StageEntryList[i].Refresh(mainBattleEvents[i], inChapterStage.DifficultyType);
		}

		// Star totals run before the focus is chosen; RefreshFocusStageInfo runs last so the
		// bottom controls follow whichever stage is focused, or its null case.
		SetTotalBattleStar(inChapterStage.Chapterindex, inChapterStage.DifficultyType);
		SetFocusStage(inChapterStage.Chapterindex, inChapterStage.DifficultyType);
		RefreshFocusStageInfo(inChapterStage.DifficultyType);

		UGui.UIHelper.SetEnum(StarImage, (int)inChapterStage.DifficultyType);
	}

	private void SetDifficultyToggleFocus(eBattleDifficulty inType)
	{
		for (int i = 0; i < DifficultyToggle.Length; i++)
		{
			DifficultyToggle[i].isOn = (i == (int)inType);
		}
	}

	/// <summary>
	/// Each difficulty opens only if every previous one has all of its battles cleared. With three
	/// difficulties, all battles cleared on the first but one missing on the second, the result is
	/// [true, true, false]; events with BattleID 0 or below are ignored.
	/// </summary>
	public static List<bool> CheckDifficultyOpen(List<baseEvent> inEvents)
	{
		// With no events, every difficulty comes back closed.
		bool preClear = (inEvents.Count > 0) ? true : false;
		List<bool> rst = new List<bool>();
		int aa = System.Enum.GetNames(typeof(eBattleDifficulty)).Length;
		for (int i = 0; i < aa; i++)
		{
			rst.Add(preClear);

			// Once one difficulty is found incomplete, preClear stays false, so every later
			// difficulty is recorded as closed without further checks.
			if (preClear)
			{
				foreach (baseEvent ev in inEvents)
				{
					if (ev.BattleID > 0
						&& !ManagerSave.Flags.HasBattleFlag(ev.BattleID, (eBattleDifficulty)i))
					{
						preClear = false;
						break;
					}
				}
			}
		}

		return rst;
	}

	/// <summary>
	/// Applies only to events without a battle: they count as passed when the mission they mark
	/// finished has a save entry at Step 1.
	/// </summary>
	private bool IsLockStagePass(baseEvent eventdata)
	{
		if (eventdata.BattleID != 0)
		{
			return false;
		}

		List<unitMission> mission = ManagerSave.Flags.MissionFlags;

		foreach (unitMission each in mission)
		{
			if (each.ID == eventdata.MarkFinishedMissionID && each.Step == 1)
			{
				return true;
			}
		}


		return false;
	}
	
	private void RefreshBisuit()
	{
		// When both are set but no battle info exists for the focused battle, the cost display is
		// left as it was.
		if (CurrentChapter!= null && FocusStage != null)
		{
			unitBattleInfo openEventInfo = ManagerData.GameData.GetNewBattleInfo(FocusStage.EventData.BattleID,CurrentChapter.DifficultyType);
			if (openEventInfo.ID != 0)
			{
				// For event 101011 on Easy the repeat-cost text is blanked while the normal and
				// sweep costs are still filled in.
				if (CurrentChapter.DifficultyType == eBattleDifficulty.Easy
					&& FocusStage.EventData.ID == 101011)
				{
					UGui.UIHelper.SetText(BisuitAgainCost, string.Empty);
				}
				else
				{
					UGui.UIHelper.SetText(BisuitAgainCost, openEventInfo.Biscuit.ToString());
				}

				UGui.UIHelper.SetActive(CostBisuit, true);
				UGui.UIHelper.SetText(BisuitCost, openEventInfo.Biscuit.ToString());
				UGui.UIHelper.SetText(SweepCost, openEventInfo.Biscuit.ToString());
			}
		}
		else
		{
			UGui.UIHelper.SetActive(CostBisuit, false);
		}
	}

	/// <summary>
	/// Uses the difficulty stored on CurrentChapter and does nothing before the first Refresh.
	/// </summary>
	public void RefreshFocusStageInfo()
	{
		if (CurrentChapter != null) RefreshFocusStageInfo(CurrentChapter.DifficultyType);
	}

	public void RefreshFocusStageInfo(eBattleDifficulty inType)
	{
		// With no focused stage, gifts and costs are hidden and the launch button stays usable
		// with the generic label.
		if (FocusStage == null)
		{
			UGui.UIHelper.SetActive(GiftUI, false);
			UGui.UIHelper.SetActive(CostBisuit, false);
			UGui.UIHelper.SetInteractable(LanuchMainBattleButton, true);
			UGui.UIHelper.SetText(LanuchMainBattleText, LocalizeManager.Instance.GetMessage("BattleMenuPanel_MainBattle"));
			return;
		}
		unitBattleInfo openEventInfo = ManagerData.GameData.GetNewBattleInfo(FocusStage.EventData.BattleID,inType);
		UGui.UIHelper.SetActive(GiftUI, true);
		GiftUI.Refresh(openEventInfo.GiftList,false);

		// These run first; the branches below may then hide CostBisuit again or change the launch
		// label, so reordering them changes what the player sees.
		RefreshBisuit();
		RefreshSweep();

		if (inType == eBattleDifficulty.Easy
				&& FocusStage.EventData.ID == 101011)
		{
			// On Easy, event 101011 leads to the map until it is flagged, then locks the launch
			// button behind the tutorial label.
			if (!ManagerSave.Flags.HasBattleFlag(FocusStage.EventData.ID, eBattleDifficulty.Easy))
			{
				UGui.UIHelper.SetActive(CostBisuit, false);
				UGui.UIHelper.SetInteractable(LanuchMainBattleButton, true);
				UGui.UIHelper.SetText(LanuchMainBattleText, LocalizeManager.Instance.GetMessage("MainBattleStageUI_ButtonText_GoMap"));
			}
			else
			{
				UGui.UIHelper.SetInteractable(LanuchMainBattleButton, false);
				UGui.UIHelper.SetText(LanuchMainBattleText, LocalizeManager.Instance.GetMessage("MainBattleStageUI_ButtonText_TutorialStage"));
			}
		}
		else if (openEventInfo.ID != 0)
		{

			if (ManagerSave.Flags.HasBattleFlag(FocusStage.EventData.ID, eBattleDifficulty.Easy))
			{
				// The cost color enum switches to 1 and launch is blocked when the biscuit cost
				// exceeds the player's biscuits; equal amounts are enough.
				if (openEventInfo.Biscuit > ManagerSave.Player.PlayerBiscuit)
				{
					UGui.UIHelper.SetEnum(BisuitCostColor, 1);
					UGui.UIHelper.SetInteractable(LanuchMainBattleButton, false);
					UGui.UIHelper.SetText(LanuchMainBattleText, LocalizeManager.Instance.GetMessage("Connect_BetteryNotEnough"));
				}
				else
				{
					UGui.UIHelper.SetEnum(BisuitCostColor, 0);
					UGui.UIHelper.SetInteractable(LanuchMainBattleButton, true);
					// Shows the repeat label on Easy or when this difficulty is already cleared;
					// otherwise the join label.
					UGui.UIHelper.SetText(LanuchMainBattleText, (inType == eBattleDifficulty.Easy || ManagerSave.Flags.HasBattleFlag(FocusStage.EventData.ID, CurrentChapter.DifficultyType))
						? LocalizeManager.Instance.GetMessage("Button_OneMore") : LocalizeManager.Instance.GetMessage("Button_Join"));
				}
			}
			else
			{
				// An uncleared stage on Easy sends the player to the map, so no cost is shown.
				UGui.UIHelper.SetEnum(BisuitCostColor, 0);
				UGui.UIHelper.SetActive(CostBisuit, false);

				UGui.UIHelper.SetInteractable(LanuchMainBattleButton, true);
				UGui.UIHelper.SetText(LanuchMainBattleText, LocalizeManager.Instance.GetMessage("MainBattleStageUI_ButtonText_GoMap"));
			}
		}
		else
		{
			UGui.UIHelper.SetActive(CostBisuit, false);
			UGui.UIHelper.SetInteractable(LanuchMainBattleButton, true);
			var buttonText = "MainBattleStageUI_ButtonText_GoMap";
			// A battle-less stage whose marked mission is at Step 1 gets a disabled button and the
			// mission-complete label instead of the map label.
			if (FocusStage.EventData.BattleID == 0)
			{
				var mission = ManagerSave.Flags.MissionFlags.Find(x => x.ID == FocusStage.EventData.MarkFinishedMissionID);
				if (mission != null && mission.ID != 0 && mission.Step == 1)
				{
					UGui.UIHelper.SetInteractable(LanuchMainBattleButton, false);
					buttonText = "GameQuestHintPanel_MissionComplete";
				}
			}
			UGui.UIHelper.SetText(LanuchMainBattleText, LocalizeManager.Instance.GetMessage(buttonText));
		}


	}

	private void RefreshSweep()
	{
		UGui.UIHelper.SetText(ButtonSweepText, LocalizeManager.Instance.GetMessage("BattleMenuNewPanel_Hunting"));

		// With charges left the count is shown; at zero a countdown to BattleSweepTime appears,
		// and when it expires the charges are reset to the FastClearance parameter.
		int SweepCountNum = ManagerSave.Player.GetBattleSweepCount();
		if (SweepCountNum > 0)
		{
			UGui.UIHelper.SetActive(SweepCount, true);
			UGui.UIHelper.SetText(SweepCount, string.Format(LocalizeManager.Instance.GetMessage("BattleMenuNewPanel_SweepTime"), SweepCountNum.ToString()));
			UGui.UIHelper.SetActive(TimerUiSweep, false);
		}
		else
		{
			UGui.UIHelper.SetActive(SweepCount, false);
			UGui.UIHelper.SetActive(TimerUiSweep, true);
			UGui.UIHelper.SetText(ButtonSweepText, LocalizeManager.Instance.GetMessage("BattleMenuNewPanel_Hunting"));
			TimerUiSweep.SetCountdownDateTime(ManagerSave.Player.BattleSweepTime, () =>
			{
				ManagerSave.Player.BattleSweepCount = (int)ManagerData.GameData.Parameter["FastClearance"];
			});
		}

		if (CurrentChapter.DifficultyType == eBattleDifficulty.Easy
				&& FocusStage.EventData.BattleID == 101011)
		{
			UGui.UIHelper.SetActive(ButtonSweep, false);
		}
		else
		{
		// The sweep button appears only for a full-star clear at the current difficulty and can be
		// pressed only with enough biscuits and at least one charge; lacking biscuits also swaps
		// its label.
		if (ManagerSave.Flags.GetBattleFlag(FocusStage.EventData.ID, CurrentChapter.DifficultyType).IsFullStar)
		{
			UGui.UIHelper.SetActive(ButtonSweep, true);
			unitBattleInfo openEventInfo = ManagerData.GameData.GetNewBattleInfo(FocusStage.EventData.BattleID, CurrentChapter.DifficultyType);

			bool binBisukit = ManagerSave.Player.PlayerBiscuit >= openEventInfo.Biscuit;
			if (!binBisukit)
			{
				UGui.UIHelper.SetText(ButtonSweepText, LocalizeManager.Instance.GetMessage("Connect_BetteryNotEnough"));
			}
			UGui.UIHelper.SetInteractable(ButtonSweep, binBisukit && SweepCountNum > 0);
		}
		else
		{
			UGui.UIHelper.SetActive(ButtonSweep, false);
		}
		}
	}

	private void SetTotalBattleStar(int chapterindex, eBattleDifficulty inType)
	{
 
			int doneStarCnt = 0;
			int totalStarCnt = 0;
			Util.EventHelper.GetStarCount(chapterindex, out doneStarCnt, out totalStarCnt, inType);

		// Fragment frame and mask are reset on every call so a previous character-fragment reward
		// does not leave them visible.
		UGui.UIHelper.SetActive(StarIconBg, true);
		UGui.UIHelper.SetActive(StarFragmentFrame, false);
		UGui.UIHelper.SetEnable(StarFragmentMask, false);

		UGui.UIHelper.SetText(StarCount, doneStarCnt.ToString());
		// The midpoint label rounds up, so 15 total stars give 8; the slider is done over total,
		// for example 6/15 = 0.4, and stays at 0 when the chapter has no stars.
		UGui.UIHelper.SetText(StarMidCount, System.Math.Ceiling(totalStarCnt / 2f).ToString());
		UGui.UIHelper.SetText(StarMaxCount, totalStarCnt.ToString());
		StarSlider.value = (totalStarCnt == 0 ? 0 : (float)doneStarCnt / totalStarCnt);

		// Rewards returned for the done-star count are sorted by their StarCount ascending, so the
		// loop below offers the lowest unclaimed tier first.
		List<unitNewStarReward> rewards = ManagerData.GameData.GetNewStarData(chapterindex, doneStarCnt);
		if (rewards.Count > 0)
		{
			rewards.Sort((x, y) =>
			{
				if (x.StarCount > y.StarCount) return 1;
				if (x.StarCount == y.StarCount) return 0;
				return -1;
			});
			for (int i = 0; i < rewards.Count; i++)
			{
				_starRewardData = rewards[i];
				// The first reward not yet claimed at this difficulty becomes _starRewardData, and
				// the method returns after setting up its icon.
				if (!ManagerSave.Player.IsBattleRewarded(_starRewardData.ID, inType))
				{
					List<baseGift> gifts = _starRewardData.GetReward(inType);
					if (gifts.Count > 0)
					{
						// Only the first gift of the reward drives the badge; mixed-list gifts get
						// the recipe scale and full alpha, others the original scale and half
						// alpha.
						baseGift gift = gifts[0];
						UGui.UIHelper.SetEnum(StarRewareTypeImage, (int)gift.GiftKind);
						UGui.UIHelper.SetScale(StarRewardImage, gift.GiftKind == E_OwnerKind.MixList ? UGui.GeneralIcon.KindBgRecipeScale : UGui.GeneralIcon.KindBgOrigiScale);
						UGui.UIHelper.SetAlpha(StarRewareTypeImage, gift.GiftKind == E_OwnerKind.MixList ? 1f : 0.5f);

						switch (gift.GiftKind)
						{
							case E_OwnerKind.CharacterFragment:
								UGui.UIHelper.SetActive(StarRewardImage, gift.GiftID > 0);
								UGui.UIHelper.SetActive(StarFragmentFrame, true);
								UGui.UIHelper.SetEnable(StarFragmentMask, true);
								baseCharacter baseCharacter = ManagerData.GameData.GetCharacter(gift.GiftID);
								ManagerBundle.GameBundle.GetSpriteAsync(baseCharacter.IconID, E_BundleKind.Icon_Characters, StarRewardImage.MyImage, true);
								break;
							case E_OwnerKind.Equip:
								UGui.UIHelper.SetActive(StarRewardImage, gift.GiftID > 0);
								baseEquip baseEquip = ManagerData.GameData.GetEquip(gift.GiftID);
								ManagerBundle.GameBundle.GetSpriteAsync(baseEquip.IconID, E_BundleKind.Icon_Equips, StarRewardImage.MyImage, true);
								break;
							case E_OwnerKind.Item:
							case E_OwnerKind.MixList:
								UGui.UIHelper.SetActive(StarRewardImage, gift.GiftID > 0);
								baseItem baseItem = ManagerData.GameData.GetItem(gift.GiftID);
								ManagerBundle.GameBundle.GetSpriteAsync(baseItem.IconID, E_BundleKind.Icon_Items, StarRewardImage.MyImage, true);
								break;
							case E_OwnerKind.Material:
								UGui.UIHelper.SetActive(StarRewardImage, gift.GiftID > 0);
								baseMaterial baseMaterial = ManagerData.GameData.GetMaterial(gift.GiftID);
								ManagerBundle.GameBundle.GetSpriteAsync(baseMaterial.IconID, E_BundleKind.Icon_Materials, StarRewardImage.MyImage, true);
								break;
							case E_OwnerKind.ShopItem:
								UGui.UIHelper.SetActive(StarRewardImage, gift.GiftID > 0);
								baseShopItem baseShopItem = ManagerData.GameData.GetShopItem(gift.GiftID);
								ManagerBundle.GameBundle.GetSpriteAsync(baseShopItem.IconID, E_BundleKind.Icon_ShopItem, StarRewardImage.MyImage, true);
								break;
							case E_OwnerKind.Ticket:
								UGui.UIHelper.SetActive(StarRewardImage, gift.GiftID > 0);
								baseTicket baseTicket = ManagerData.GameData.GetTicket(gift.GiftID);
								ManagerBundle.GameBundle.GetSpriteAsync(baseTicket.IconId, E_BundleKind.Icon_Tickets, StarRewardImage.MyImage, true);
								break;
							// Kinds without a looked-up icon fall back to showing the gift kind as
							// an enum icon.
							default:
								UGui.UIHelper.SetActive(StarRewardImage, true);
								UGui.UIHelper.SetEnum(StarRewardImage, (int)gifts[0].GiftKind);

								break;
						}
					}

					// The star count and the reward-type icon swap places depending on whether the
					// reward icon ended up visible, and the claim button follows the same state.
					UGui.UIHelper.SetActive(StarCount, !StarRewardImage.isActiveAndEnabled);
					UGui.UIHelper.SetActive(StarRewareTypeImage, StarRewardImage.isActiveAndEnabled);
					SetStarRewardButton(StarRewardImage.isActiveAndEnabled);
					return;
				}
			}
		}

		// With no unclaimed reward, a fully starred chapter hides the whole star badge; otherwise
		// the plain count is shown and the claim button is turned off.
		if(totalStarCnt == doneStarCnt)
		{
			UGui.UIHelper.SetActive(StarIconBg, false);
		}
		else
		{
			UGui.UIHelper.SetActive(StarCount, true);
			UGui.UIHelper.SetActive(StarRewardImage, false);
			UGui.UIHelper.SetActive(StarRewareTypeImage, false);
			_starRewardData = null;
			SetStarRewardButton(false);
		}

	}

	private void SetStarRewardButton(bool isEnable)
	{
		UGui.UIHelper.SetEnable(ButtonGetStarReward, isEnable);
		UGui.UIHelper.SetActive(StarParticle, isEnable);

		// Killing the old tween and snapping the badge back to y = 58 ensures a new bounce starts
		// from rest instead of stacking on the old one.
		if (StarButtonTweener != null)
		{
			StarButtonTweener.Pause();
			StarButtonTweener.Kill(false);
			StarIconBg.transform.localPosition = new Vector2(0, 58);
		}

		if (isEnable)
		{
			if (StarIconBg == null) return;
			// Loops forever between y = 58 and y = 68, 0.3 seconds each way.
			StarButtonTweener = StarIconBg.transform.DOLocalMoveY(68, 0.3f, false).SetEase(Ease.InOutQuad).SetLoops(-1, LoopType.Yoyo);
			Resorted();
		}
	}

	private void Resorted()
	{
		if (StarRewardImage.isActiveAndEnabled)
		{
			// Particles get the panel's sort order plus one and the reward icon's Canvas plus two,
			// so the icon draws over the particles; StarRewardImage needs its own Canvas
			// component.
			int SortOrder = Page.Panel.GetSortOrder();
			UGui.CanvasControl.ParticleRendererResort(StarParticle.gameObject,
			UGui.CanvasControl.Instance.gameObject.layer,
			UGui.CanvasControl.Instance.Canvas.sortingLayerName,
			++SortOrder);

			StarRewardImage.GetComponent<Canvas>().sortingOrder = ++SortOrder;
		}
	}

	public void OnButtonMainBattleStageUIClicked(UGui.StageEntryHandler inStageEntryHandler)
	{
		UGui.UIAudioHelper.Play(UGui.eAudioType.Select);

		// Tapping the already-focused stage only plays the sound and redraws nothing.
		if (FocusStage != inStageEntryHandler)
		{
			FocusStage = inStageEntryHandler;
			FocusStage.Refresh(inStageEntryHandler.EventData, CurrentChapter.DifficultyType);

			RefreshFocusStageInfo(CurrentChapter.DifficultyType);
		}
	}

	public void OnButtonMainBattleStageLaunchClicked()
	{
		UGui.UIAudioHelper.Play(UGui.eAudioType.Enter);

		// Only a battle cleared on Easy launches directly, at the chapter's current difficulty;
		// with no focus or no Easy clear the player is sent to the story map.
		if (FocusStage != null && ManagerSave.Flags.HasBattleFlag(FocusStage.EventData.BattleID, eBattleDifficulty.Easy))
		{
			FocusStage.LaunchMainBattleEvent(CurrentChapter.DifficultyType);
		}
		else
		{
			Util.EventHelper.GotoMainStoryMap(true);
		}
	}

	public void OnButtonSweepClicked()
	{
		// Sweeping needs a full-star clear at the current difficulty; otherwise the tap is ignored
		// before any confirmation appears.
		BattleFlag BF = ManagerSave.Flags.GetBattleFlag(FocusStage.EventData.BattleID,CurrentChapter.DifficultyType);
		if(!BF.IsFullStar) return;

		unitBattleInfo openEventInfo =
				ManagerData.GameData.GetNewBattleInfo(FocusStage.EventData.BattleID, CurrentChapter.DifficultyType);

		UGui.MessageBox.ShowConfirmMessage(
			LocalizeManager.Instance.GetMessage("BattleMenuNewPanel_Hunting"),
			string.Format(LocalizeManager.Instance.GetMessage("BattleMenuNewPanel_HuntingAsk"), openEventInfo.Biscuit),
			(inRef) =>
			{
				if (inRef)
				{
					ZalviMex.NetworkData.RequestSweepData request = new ZalviMex.NetworkData.RequestSweepData();
                    request.battleid = FocusStage.EventData.BattleID;
                    request.type = (int)CurrentChapter.DifficultyType;
					
					// On success the focus info is redrawn so charges, costs and labels reflect
					// the sweep, then any returned rewards are shown; a failed reply changes
					// nothing.
					ManagerConnect.Battle.Sweep(request, delegate(bool ret, ZalviMex.NetworkData.ResponseSweepData callback)
					{
						if (!ret)
						{
							return;
						}
						
						RefreshFocusStageInfo(CurrentChapter.DifficultyType);

						if(callback.reward != null)
						{
							UGui.RewardPanel panel = UGui.CanvasControl.Instance.ShowPanel<UGui.RewardPanel>("UGuiPrefabs/RewardPanel", null);
							panel.Refresh(callback.reward, null);
						}
					});
				}
			}
			);
	}

	 
	/// <summary>
	/// 다음 네모칸에 해당하는 스테이지를 띄움 ,
	///
	/// 각 case 에 관한 처리는 다음과 같다.
	///
	/// 1. 다음 네모칸에 해당하는 스테이지를 이미 클리어한 경우
	/// 	스테이지 띠워줌
	///
	/// 2. 다음 네모칸에 해당하는 스테이지를 클리어하지 않은 경우
	///
	/// 		가. 조건 만족
	/// 			스테이지 띄워줌
	///
	/// 		나. 조건 불만족
	/// 			안띄워줌
	/// 			
	/// </summary>
	public void OnButtonNextBattleStageLaunchClicked()
	{
		if (FocusStage != null)
		{
			// nStageIndex is used as a one-based position: with indexes starting at 1, a focus at
			// stage 3 picks StageEntryList[3], the fourth entry, and the last stage has no next
			// one.
			int nextIdx = FocusStage.EventData.nStageIndex;
			if (nextIdx < StageEntryList.Count)
			{
                if (ManagerSave.Flags.HasBattleFlag(StageEntryList[nextIdx].EventData.BattleID,eBattleDifficulty.Easy) || Util.EventHelper.CheckEventPreCondition(StageEntryList[nextIdx].EventData))
                {
                    // Focusing first replaces FocusStage, so the launch that follows applies to
                    // the new stage.
                    OnButtonMainBattleStageUIClicked(StageEntryList[nextIdx]);
				    FocusStage.LaunchMainBattleEvent(CurrentChapter.DifficultyType);
                }
				
			}
		}
	}

    private void CloseAllStagePosDisplay()
    {
        for (int i = 0; i < StagePositionList.Count; i++)
        {
            StagePositionList[i].gameObject.SetActive(false);
        }
		// The panel's VelnefenRenderer object is switched off along with the markers on every
		// refresh.
		Panel.VelnefenRenderer.gameObject.SetActive(false);
    }

	public void OnButtionBiscuitClicked()
	{
		UGui.UIAudioHelper.Play(UGui.eAudioType.Enter);

		// RefreshBisuit is handed to the shop panel as a callback so the cost display can be
		// redrawn.
		SystemSwitchHelper.ShowShopPanel(UGui.ShopPanel.EShopPage.CrystalPackage, RefreshBisuit);
	}


	public void SetFocusStage(baseEvent focusevent, eBattleDifficulty inType)
	{
		// If no entry matches the event ID, the focus is left unchanged.
		foreach (UGui.StageEntryHandler stage in StageEntryList)
		{
			if (stage.EventData.ID == focusevent.ID)
			{
				FocusStage = stage;
                FocusStage.Refresh(focusevent, inType);
                RefreshFocusStageInfo(inType);
                break;
			}
		}
	}

	private void SetFocusStage(int inChapterindex, eBattleDifficulty inType)
	{
		// Finds the chapter's highest selectable stage event, then chooses a default focus based
		// on it.
		int eachdays = inChapterindex;

        // stage select 할수있는 max 값을 받아 옴
        baseEvent BE = ManagerData.GameData.GetMainBattleMaxStageIndexEvent(eachdays);
      
        // When that event is a battle-less stage whose mission is finished, chapter 1 focuses
        // stage 3 and other chapters focus stage 1.
        if (IsLockStagePass(BE))
        {
            foreach (UGui.StageEntryHandler stage in StageEntryList)
            {
                baseEvent stageevent;
                if (eachdays == 1)
                {
                    stageevent = ManagerData.GameData.GetMainBattleEventsByChapterAndStage(eachdays, 3);
                } else
                {
                    // 1스테이지로 시작
                    stageevent = ManagerData.GameData.GetMainBattleEventsByChapterAndStage(eachdays, 1);
                }
                if (stage.EventData.ID == stageevent.ID)
                {
                    FocusStage = stage;
                    FocusStage.Refresh(stageevent, inType);
                    RefreshFocusStageInfo(inType);
                    break;
                }
            }
        } else
        {
            // Otherwise stage 1 is focused only when the highest stage's battle is cleared on
            // Easy; if not, FocusStage keeps its value, which is null after chapter paging.
            if (ManagerSave.Flags.HasBattleFlag(BE.BattleID, eBattleDifficulty.Easy))
            {
                foreach (UGui.StageEntryHandler stage in StageEntryList)
                {
                    baseEvent stageevent = ManagerData.GameData.GetMainBattleEventsByChapterAndStage(eachdays, 1);
                    if (stage.EventData.ID == stageevent.ID)
                    {
                        FocusStage = stage;
                        FocusStage.Refresh(stageevent, inType);
                        RefreshFocusStageInfo(inType);
                        break;
                    }
                }
            }
        }

	}

	public void OnButtonGetStarRewardClicked()
	{
		if (CurrentChapter == null
			|| _starRewardData == null)
		{
			return;
		}

		ZalviMex.NetworkData.RequestNewStrtRewardData request = new ZalviMex.NetworkData.RequestNewStrtRewardData();
		request.id = _starRewardData.ID;
		request.type = (int)CurrentChapter.DifficultyType;

		ManagerConnect.Battle.BattleGetNewStarReward(request, delegate(bool ret, ZalviMex.NetworkData.ResponseNewStrtRewardData response)
		{
			if (!ret)
			{
				return;
			}

			// The reward is marked claimed locally before SetTotalBattleStar runs again, so the
			// recount skips it and offers the next unclaimed tier.
			ManagerSave.Player.UpdateNewStarReward(_starRewardData.ID,(int)CurrentChapter.DifficultyType);

			if (response.reward != null)
			{
				UGui.RewardPanel panel = UGui.CanvasControl.Instance.ShowPanel<UGui.RewardPanel>("UGuiPrefabs/RewardPanel", null);
				panel.Refresh(response.reward, null);
			}

			SetTotalBattleStar(CurrentChapter.Chapterindex, CurrentChapter.DifficultyType);
		});
	}

	public void CheckButtons(int inEventID)
	{
		baseEvent outNewEvent;
		// Each button is usable only when the neighbouring chapter exists and is open.
		UGui.UIHelper.SetInteractable(ButtonPrev, GetChapter(inEventID, -1, out outNewEvent));
		UGui.UIHelper.SetInteractable(ButtonNext, GetChapter(inEventID, +1, out outNewEvent));
	}

	public bool GetChapter(int inEventID, int inIndexAdd, out baseEvent outNewEvent)
	{
		outNewEvent = new baseEvent();

		// A missing ID gives -1, so an offset of +1 lands on index 0 and yields the first chapter.
		int foundIndex = Page.CharpterEventList.FindIndex(x => x.ID == inEventID);
		foundIndex = foundIndex + inIndexAdd;

		// Out-of-range results return false with an empty event; a closed neighbour returns false
		// but still sets outNewEvent.
		if (foundIndex < 0 || foundIndex >= Page.CharpterEventList.Count)
		{
			return false;
		}

		outNewEvent = Page.CharpterEventList[foundIndex];

		int outChapterIndex;
		return (int.TryParse(outNewEvent.CharterIndex, out outChapterIndex) && Util.EventHelper.IsChapterOpen(outChapterIndex));
	}

	public void OnButtonPrevClicked()
	{
		baseEvent outNewEvent;
		if (CurrentChapter != null && GetChapter(CurrentChapter.ID, -1, out outNewEvent))
		{
			// Clearing the focus lets SetFocusStage pick the new chapter's default stage during
			// Refresh.
			FocusStage = null;
			Refresh(outNewEvent, CurrentChapter.DifficultyType);
		}
	}

	public void OnButtonNextClicked()
	{
		baseEvent outNewEvent;
		if (CurrentChapter != null && GetChapter(CurrentChapter.ID, +1, out outNewEvent))
		{
			FocusStage = null;
			Refresh(outNewEvent, CurrentChapter.DifficultyType);
		}
	}

	public void OnButtonDifficultyEasyCkicked(bool isOn)
	{
		// The isOn and difficulty checks ignore deselection events and stop the loop where Refresh
		// setting the toggles would fire this handler again.
		if (isOn && CurrentChapter != null && CurrentChapter.DifficultyType != eBattleDifficulty.Easy)
		{
			CurrentChapter.DifficultyType = eBattleDifficulty.Easy;
			Refresh(CurrentChapter);
		}
	}

	public void OnButtonDifficultyHardCkicked(bool isOn)
	{
		if (isOn && CurrentChapter != null && CurrentChapter.DifficultyType != eBattleDifficulty.Hard)
		{
			CurrentChapter.DifficultyType = eBattleDifficulty.Hard;
			Refresh(CurrentChapter);
		}
	}

	public void OnButtonDifficultyExtremeCkicked(bool isOn)
	{
		if (isOn && CurrentChapter != null && CurrentChapter.DifficultyType != eBattleDifficulty.Extreme)
		{
			CurrentChapter.DifficultyType = eBattleDifficulty.Extreme;
			Refresh(CurrentChapter);
		}
	}

	public class ChapterStage
	{
		public int ID { get; set; }
		public int Chapterindex { get; set; }
		public string SceneryName { get; set; }
		public string ChapterTitle { get; set; }
		public string ChapterName { get; set; }
		public string StageSlogan1 { get; set; }
		public string StageSlogan2 { get; set; }
		public string Facial { get; set; }
		public string ChapterBackGround { get; set; }
		public eBattleDifficulty DifficultyType { get; set; }

		/// <summary>
		/// Copies the display fields and the difficulty from the event; returns false and leaves
		/// every property at its default when the chapter index does not parse as an integer.
		/// </summary>
		public bool Init(baseEvent inEvent, eBattleDifficulty inType)
		{
			int outChapterIndex;
			if (int.TryParse(inEvent.CharterIndex, out outChapterIndex))
			{
				ID = inEvent.ID;
				Chapterindex = outChapterIndex;
				SceneryName = Util.EventHelper.GetSceneryName(inEvent);
				ChapterTitle = Util.EventHelper.GetChapterTitle(inEvent);
				ChapterName = Util.EventHelper.GetChapterName(inEvent);
				StageSlogan1 = Util.EventHelper.GetStageSlogan1(inEvent);
				StageSlogan2 = Util.EventHelper.GetStageSlogan2(inEvent);
				Facial = inEvent.Facial;
				ChapterBackGround = inEvent.ChapterBackGround;
				DifficultyType = inType;
				return true;
			}
			return false;
		}
	}
}
