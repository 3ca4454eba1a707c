/*
 * Builds one chapter block of the story album from an AlbumStoryTableData row. It reuses or
 * creates one AlbumStoryUnit per story id under Container. The chapter with Id 0 uses a fixed
 * localized title and background and is always shown. Every other chapter takes its number, name
 * and background from the event of its first story id, and is shown only when that event's flag is
 * set. An empty id list clears both texts and hides the block.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    public class AlbumChapterUnit : MonoBehaviour
    {
        public const string StoryBeginingKey = "AlbumStory_Begining";
        public const string StoryBackground = "103041";

        #region UI Element
        public GameObject Container;
        public AlbumStoryUnit StoryUnit;

        public Text ChpaterNum;
        public Text ChapterTitle;
        public Image ChapterBg;
        #endregion

        #region
        protected List<AlbumStoryUnit> DataList;
        #endregion

        #region Public Method

        public void Refresh(AlbumStoryTableData inData)
        {
            List<int> _ids = inData.StoryIdList;
            // The loop below indexes _ids by position, so it relies on this list having no more
            // entries than _ids.
            DataList = Container.GetComponentsInChildren<AlbumStoryUnit>(StoryUnit, _ids.Count);

            for (int i = 0; i < DataList.Count; i++)
            {
                // The second argument is true only for the opening chapter, the one with Id 0.
                DataList[i].Refresh(_ids[i], inData.Id == 0);
                // Every unit except the last shows the "next" marker. With 3 ids, units 0 and 1
                // show it and unit 2 does not.
                DataList[i].ShowNext(!(i == DataList.Count - 1));
                // All focus is cleared here; AlbumStoryPage focuses one unit after every chapter
                // is built.
                DataList[i].SetFocus(false);
            }

            if (_ids.Count > 0)
            {
                if(inData.Id == 0)
                {
                    UIHelper.SetText(ChpaterNum, string.Empty);
                    UIHelper.SetText(ChapterTitle, LocalizeManager.Instance.GetMessage(StoryBeginingKey));
                    ManagerBundle.GameBundle.GetSpriteAsync(StoryBackground, E_BundleKind.Chapters, ChapterBg);
                    UIHelper.SetActive(this, true);
                    return;
                }

                // The header of a normal chapter comes only from the event of its first story id.
                baseEvent _event = ManagerData.GameData.GetEvent(_ids[0]);
                UIHelper.SetText(ChpaterNum, Util.EventHelper.GetChapterTitle(_event) );
                UIHelper.SetText(ChapterTitle, Util.EventHelper.GetChapterName(_event) );
                ManagerBundle.GameBundle.GetSpriteAsync(_event.ChapterBackGround, E_BundleKind.Chapters, ChapterBg);
                // Visibility follows the saved flag of the first story event, so a chapter stays
                // hidden until that event has been seen.
                UIHelper.SetActive(this, ManagerSave.Flags.ChcekEvent(_ids[0]));
            }
            else
            {
                UIHelper.SetText(ChpaterNum, string.Empty );
                UIHelper.SetText(ChapterTitle, string.Empty);
                UIHelper.SetActive(gameObject, false);
            }
        }

        #endregion
    }
}
