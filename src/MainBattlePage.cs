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
}
