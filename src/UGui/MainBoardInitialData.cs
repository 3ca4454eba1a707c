/*
 * Serializable settings for a main board: the page button list, a title key and the vertical
 * spacing between buttons. CheckData makes the list non-null and removes null entries before
 * MainBoardUI reads it.
 */
namespace UGui
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;

    [Serializable]
    public class MainBoardInitialData
    {
        public List<PageButtonData> PageButtonData;
        public string TitleKey;
        public float ButtonSpace = 40f;

        /// <summary>
        /// 檢查MainBoardPanel的資料是否有異常。
        /// </summary>
        public void CheckData()
        {
            if (PageButtonData == null)
            {
                PageButtonData = new List<PageButtonData>();
            }

            // Walks backwards so RemoveAt does not shift unchecked items: with [a, null, null], a
            // forward loop would skip the second null.
            for (int i = PageButtonData.Count - 1; i >= 0; i--)
            {
                PageButtonData mData = PageButtonData[i];

                if (mData == null)
                {
                    PageButtonData.RemoveAt(i);
                }
            }
        }
    }
}
