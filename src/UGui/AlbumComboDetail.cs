/*
 * Detail panel for one team combo. It shows the claim button only when AlbumHelper reports the
 * combo complete and claimable, and sets the title, description and ability view. It then builds
 * one icon per team member and one prize icon per gift before playing the scroll effect. IconData
 * is kept so the claim handler can report which combo was claimed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    public class AlbumComboDetail : MonoBehaviour
    {
        public List<GeneralIcon> Icons { get; protected set; }

        #region UI Element
        public baseAlbumTeam IconData;
        public GameObject Container;
        public AlbumComboIcon IconTemplate;

        public Text TitleText;
        public Text DescText;

        public GameObject ButtonObject;

        public GameObject PrizeContainer;
        public GeneralIcon IconPrefab;
        public ScrollRectRefreshEffect ScrollEffect;

        public ComboAbilityUI AbilityUI;
        
        private List<AlbumComboIcon> IconList;
        #endregion

        #region Public Methods
        public void Refresh(baseAlbumTeam inData)
        {
            // 取得獎勵按鈕
            bool bShow = ZalviMex.AlbumHelper.IsCompleteAndMayGetPrize(inData);
            UIHelper.SetActive(ButtonObject, bShow);

            // 設定圖鑑內容
            UIHelper.SetText(TitleText, inData.Title);
            UIHelper.SetText(DescText, inData.Description);

            // 設定員工能力值
            if (AbilityUI != null) { AbilityUI.Refresh(inData); }
            
            // 所有角色
            IconData = inData;
            // The loop indexes TeamList by position, so it relies on this list having no more
            // entries than TeamList.
            IconList = Container.GetComponentsInChildren<AlbumComboIcon>(IconTemplate, IconData.TeamList.Count);
            for (int i = 0; i < IconList.Count; i++)
            {
                // Members are refreshed as pets, so an icon counts as unlocked only when the
                // player owns that character.
                IconList[i].Refresh(IconData.TeamList[i], true);
            }

            // 列出獎勵道具
            Icons = PrizeContainer.GetComponentsInChildren<GeneralIcon>(IconPrefab, inData.GiftList.Count);
            for (int i = 0; i < Icons.Count; i++) 
            {
                baseGift _gift = inData.GiftList[i];
                // Each gift is wrapped in OwnerKindData for the generic icon.
                Icons[i].Refresh(new OwnerKindData(_gift));
            }

            // 播放Scrollrect 動畫
            if (ScrollEffect != null)
            {
                ScrollEffect.Refresh();
            }
        }
        #endregion
    }
}
