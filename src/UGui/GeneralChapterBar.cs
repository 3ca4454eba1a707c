/*
 * Fills one chapter bar from a chapter event by parsing the event's chapter index text and then
 * either disabling the bar or enabling it and showing per-difficulty star counts. The background
 * sprite, the name text and ChapterFirstStage are set whether or not the parse succeeds.
 * SetBarDisable and CollectionStageEventList both write the same button, name colour and
 * difficulty panels, so each path must set every one of them. PanelBgImage is set only after a
 * successful parse.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    public class GeneralChapterBar : MonoBehaviour
    {
        public EnumIcon PanelBgImage;
        
        public Image ChapterBgImage;

        public Button ChapterButton;
        public Text ChapterName;
        //章节标题
        public Text ChapterTitle;
        public baseEvent ChapterFirstStage;
        
        public MainBattlePage MBP;

        public Text[] DifficultyStartCount;
        //难度过关标记
        public GameObject[] DifficultyStartPanel;

        public void RefreshChapterBar(baseEvent inEvent)
        {

            // TryParse overwrites this starting value, and on failure the index is not used.
            int ChapterIndex = 1;
            if (int.TryParse(inEvent.CharterIndex, out ChapterIndex))
            {
                CollectionStageEventList(ChapterIndex);
            }
            else
            {
                SetBarDisable();
                Debug.LogWarning("RefreshChapterBar parse failed by give id: " + inEvent.ID);             
            }
            
            ManagerBundle.GameBundle.GetSpriteAsync(inEvent.ChapterBackGround, E_BundleKind.Chapters, ChapterBgImage, true);
            UIHelper.SetText(ChapterName, Util.EventHelper.GetChapterTitle(inEvent) + " " + Util.EventHelper.GetChapterName(inEvent));
            ChapterFirstStage = inEvent;
        }

        private void SetBarDisable()
        {
            ChapterButton.interactable = false;
            // Alpha 0.3 dims the name, and the open branch restores alpha 1 because the same bar
            // can be refreshed again.
            ChapterName.color = new Color(1,1,1, 0.3f);

            for(int i = 0; i< DifficultyStartPanel.Length; i++)
            {
                UIHelper.SetActive(DifficultyStartPanel[i], false);
            }
        }

		private void CollectionStageEventList(int ChapterIndex)
        {
            bool isOpen = Util.EventHelper.IsChapterOpen(ChapterIndex);
            if (!isOpen)
            {
                SetBarDisable();
            }
            else
            {
                ChapterButton.interactable = true;
                ChapterName.color = new Color(1, 1, 1, 1.0f);

                // Caps j to the number of declared eBattleDifficulty names before j is cast to
                // that enum.
                int tmpCount = Enum.GetNames(typeof(eBattleDifficulty)).Length;
				List<bool> isOpenDifficulty = MainBattleStageUI.CheckDifficultyOpen(ManagerData.GameData.GetMainBattleEventsByChapterIndex(ChapterIndex));
				for (int j = 0; j < isOpenDifficulty.Count; j++)
				{
					// With three open flags and two panels, j = 2 is skipped. A panel without a
					// matching count text is hidden.
					if (DifficultyStartPanel.Length > j && DifficultyStartCount.Length > j && tmpCount > j)
					{
						UIHelper.SetActive(DifficultyStartPanel[j], isOpenDifficulty[j]);
						int currentStarNum = 0;
						int currentEventNum = 0;
						Util.EventHelper.GetStarCount(ChapterIndex, out currentEventNum,out currentStarNum,(eBattleDifficulty)j);
						// Shows the two GetStarCount outputs as "events / stars" in that order.
						UIHelper.SetText(DifficultyStartCount[j], currentEventNum + " / " + currentStarNum); 
					}
					else if (DifficultyStartPanel.Length > j)
					{
						UIHelper.SetActive(DifficultyStartPanel[j], false);
					}
				}
			}
			// Uses 1 for an open chapter and 0 for a closed one.
			UIHelper.SetEnum(PanelBgImage, isOpen ? 1 : 0);
		}

    }
}
