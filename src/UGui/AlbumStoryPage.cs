/*
 * Builds one AlbumChapterUnit per story table row and refreshes each one. It then focuses the last
 * AlbumStoryUnit returned by a scene-wide search.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UGui
{
    public class AlbumStoryPage : MonoBehaviour
    {
        #region UI Element
        public GameObject Container;
        public AlbumChapterUnit ChapterUnit;
        #endregion

        protected List<AlbumChapterUnit> DataList;

        #region public Method
        public void Refresh()
        {
            List<AlbumStoryTableData> _datas = AlbumStoryTableData.DataSource.Datas;
            // The loop indexes _datas by position, so it relies on this list having no more
            // entries than _datas.
            DataList = Container.GetComponentsInChildren<AlbumChapterUnit>(ChapterUnit, _datas.Count);

            for (int i = 0; i < DataList.Count; i++)
            {
                DataList[i].Refresh(_datas[i]);
            }

            // The search covers the whole scene, not only Container. Chapter blocks hidden during
            // refresh are inactive, so their units are left out.
            AlbumStoryUnit[] _storyUnits = GameObject.FindObjectsOfType<AlbumStoryUnit>();
            if (_storyUnits != null && _storyUnits.Length > 0)
            {
                _storyUnits[_storyUnits.Length - 1].SetFocus(true);
            }
        }
        #endregion
    }
}
