/*
 * One row in the team-combo list. Refresh stores the combo, sets its title and builds one member
 * icon per team id. OnRefresh recomputes state from save data: owned members, completion and the
 * claimed flag. It switches the progress, finished and exclamation visuals and updates the text
 * and fill. OnRefresh returns true only when the combo is complete and unclaimed, and
 * AlbumComboList uses this for ordering. Focus toggles the row highlight.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    public class AlbumComboUnit : MonoBehaviour
    {
        #region UI Element
        public baseAlbumTeam IconData;
        public GameObject Container;
        public AlbumComboIcon IconTemplate;

        public Text TitleText;
        public Text ProgressText;
        public Image ProgressImage;
        public Image ExclamationImage;
        public GameObject ProgressObject;
        public GameObject FinishObject;
        public GameObject RectFocus;
        #endregion

        #region
        /// <summary>
        /// Format for the owned and total counts, for example "2/3".
        /// </summary>
        public static string strProgressFormat = "{0}/{1}";
        #endregion

        private System.Collections.Generic.List<AlbumComboIcon> IconList;

        #region Public Method

        public bool Refresh(baseAlbumTeam inData)
        {
            IconData = inData;

            UIHelper.SetText(TitleText, IconData.Title);

            // The loop indexes TeamList by position, so it relies on this list having no more
            // entries than TeamList.
            IconList = Container.GetComponentsInChildren<AlbumComboIcon>(IconTemplate, IconData.TeamList.Count);
            for (int i = 0; i < IconList.Count; i++)
            {
                IconList[i].Refresh(IconData.TeamList[i]);
            }

            return OnRefresh();
        }

        public bool OnRefresh()
        {
            int ownCount = 0;
            for (int i = 0; i < IconData.TeamList.Count; i += 1)
            {
                if(ManagerSave.Player.CheckCharacter(IconData.TeamList[i]))
                {
                    ownCount += 1;
                }
            }
            // An empty team uses 1 as the total to avoid dividing by zero. It then shows "0/1"
            // with zero fill and can never count as complete.
            int totalCount = IconData.TeamList.Count > 0 ? IconData.TeamList.Count : 1;
            // With 3 of 3 members owned the combo is complete. With 2 of 3 it is not, and the fill
            // is 0.667.
            bool bIsCompleteAndMayGetPrize
                = ownCount == totalCount
                && ownCount > 0;

            // 從Flag是否開啟來判斷是否已經領過獎勵
            bool bIsGetPrized = ManagerSave.Flags.HasAlbumFlag(eAlbumType.Combo, IconData.ID);
            bool bIsStillNotGetPriked = bIsCompleteAndMayGetPrize && !bIsGetPrized;

            // Once the prize is claimed, the finished state shows regardless of current ownership.
            UIHelper.SetActive(ProgressObject, !bIsGetPrized);
            UIHelper.SetActive(FinishObject, bIsGetPrized);
            UIHelper.SetActive(ExclamationImage, bIsStillNotGetPriked);
            UIHelper.SetText(ProgressText, string.Format(strProgressFormat, ownCount, totalCount));
            UIHelper.SetFillAmount(ProgressImage, (float)ownCount / totalCount);

            return bIsStillNotGetPriked;
        }

        public void Focus(bool bActive)
        {
            UIHelper.SetActive(RectFocus,bActive);
        }
        #endregion
    }
}
