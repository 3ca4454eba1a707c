using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The main-story page of the battle menu: the chapters' first-stage events, in chapter order,
/// for MainBattleStageUI's previous/next buttons, and the stage UI shown on the page.
/// </summary>
public class MainBattlePage : MonoBehaviour
{
	public UGui.BattleMenuNewPanel Panel;
	public MainBattleStageUI MBStageUi;

	public List<baseEvent> CharpterEventList = new List<baseEvent>();

	/// <summary>
	/// Takes stage 1 of every chapter from 1 to the highest one; a chapter without a stage 1 is
	/// left out.
	/// </summary>
	private void Awake()
	{
		CharpterEventList.Clear();
		int maxChapter = ManagerData.GameData.GetMainBattleEventMaxChapterIndex();
		for (int i = 1; i <= maxChapter; i++)
		{
			baseEvent first = ManagerData.GameData.GetMainBattleEventsByChapterAndStage(i, 1);
			if (first != null)
			{
				CharpterEventList.Add(first);
			}
		}
	}

	/// <summary>
	/// Forgets the chapter the stage UI showed, so the next Refresh loads its pictures again.
	/// </summary>
	public void ResetMainBattleUI()
	{
		if (MBStageUi != null)
		{
			MBStageUi.CurrentChapter = null;
		}
	}

	/// <summary>
	/// Shows the latest open chapter (the last one in CharpterEventList that EventHelper finds open,
	/// else the first) on its Easy stages.
	/// </summary>
	public void Refresh()
	{
		if (MBStageUi == null || CharpterEventList.Count == 0)
			return;

		baseEvent latest = CharpterEventList.FindLast(x => Util.EventHelper.IsChapterOpen(Util.EventHelper.GetChapterIndex(x))) ?? CharpterEventList[0];
		MBStageUi.Refresh(latest, eBattleDifficulty.Easy);
	}

	/// <summary>
	/// Shows the chapter of inEvent at difficulty inType with inEvent's stage focused.
	/// </summary>
	public void GoMainBattleStagePage(baseEvent inEvent, eBattleDifficulty inType)
	{
		if (MBStageUi == null || inEvent == null)
			return;

		int chapter = 0;
		int.TryParse(inEvent.CharterIndex, out chapter);
		baseEvent first = ManagerData.GameData.GetMainBattleEventsByChapterAndStage(chapter, 1);
		if (first == null)
			return;

		MBStageUi.Refresh(first, inType);
		MBStageUi.SetFocusStage(inEvent, inType);
	}
}
