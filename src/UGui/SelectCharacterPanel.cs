/*
 * Shows a list of characters to pick from and reports the chosen character id to a callback on
 * close. GetSelectionList builds the list by type: owned characters minus those on dispatch for
 * Gacha, characters from a gacha table for Lottery, and every owned character otherwise. Refresh
 * stores the type, the starting selection and the callback, then fills the list. DoClosePanel
 * closes the panel and runs the callback once with the final selection. Lottery mode is view-only,
 * and the back button is shown only in that mode.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    public class SelectCharacterPanel : BaseUiPanel
    {
        public const string Name = "UGuiPrefabs/SelectCharacterPanel";

        // For All Character Panel
        public const string NameTypeAll = "UGuiPrefabs/SelectCharacter2Panel";

        public CharacterListUI ListUi;
        public EnumText TitleText;
        public GameObject NoCharacterText;
        public Button ButtonBack;

        /// <summary>
        /// Set by Refresh and cleared after its single call in DoClosePanel and on destroy.
        /// </summary>
        private Action<int> CloseCallback;
        /// <summary>
        /// The id reported on close. It starts as the id passed to Refresh and becomes the clicked
        /// character's id.
        /// </summary>
        private int FinalSelect;
        private eSelectCharacterType NowType;

        private void OnDestroy()
        {
            CloseCallback = null;
        }

        /// <summary>
        /// 取得可供選擇的角色清單
        /// </summary>
        public static List<unitCharacter> GetSelectionList(eSelectCharacterType inType, int lotteryId = 0)
        {
            List<unitCharacter> tmpList = new List<unitCharacter>();

            switch (inType)
            {
                case eSelectCharacterType.Gacha:
                    // 排除探索中的角色
                    tmpList = ManagerSave.Player.Characters.ConvertAll(x => x.Clone());
                    var despatchInfo = ManagerSave.Player.DespatchInfo;
                    for (var i = 0; i < despatchInfo.Count; i++)
                    {
                        for (var j = 0; j < despatchInfo[i].Pets.Count; j++)
                        {
                            var characterId = despatchInfo[i].Pets[j];
                            // Each id in each dispatch's Pets removes at most one character with a
                            // matching DataID.
                            var item = tmpList.Find(x => characterId == x.DataID);
                            if (item != null)
                            {
                                tmpList.Remove(item);
                            }
                        }
                    }
                    break;

                case eSelectCharacterType.Lottery:
                    // 秀出機率表中所有的角色
                    var lottery = ManagerData.GameData.GetGacha(lotteryId);
                    var allGifts = new List<baseGift>();
                    if (lottery != null && lottery.Tables != null)
                    {
                        foreach (var chanceTable in lottery.Tables) {
                          foreach (var gift in chanceTable.Gifts) {
                            // A gift is added only when allGifts has no gift with that id yet (the
                            // found item's GiftID is 0), its own id is non-zero and it is a
                            // character. This way each character is listed once.
                            baseGift item = allGifts.Find(tmp => tmp.GiftID == gift.GiftID);
                            if (item.GiftID == 0 &&
                                gift.GiftID != 0 &&
                                gift.GiftKind == E_OwnerKind.Character) {
                              allGifts.Add(gift);
                            }
                          }
                        }
                    }
                    for (var i = 0; i < allGifts.Count; i++)
                    {
                        // Each lottery entry is a new unitCharacter built from the gift id, not
                        // one the player owns.
                        var item = new unitCharacter();
                        item.Character_SetInfo(allGifts[i].GiftID);
                        tmpList.Add(item);
                    }
                    break;

                case eSelectCharacterType.All:
                default:
                    // 列表中包含任何角色
                    tmpList = ManagerSave.Player.Characters.ConvertAll(x => x.Clone());
                    break;
            }

            return tmpList;
        }

        /// <summary>
        /// Selected is the starting choice. In Lottery mode it is also read as a character id whose
        /// LotteryId selects the gacha table.
        /// </summary>
        public void Refresh(eSelectCharacterType inType, int Selected, Action<int> inCloseCallback)
        {
            NowType = inType;
            CloseCallback = inCloseCallback;
            FinalSelect = Selected;
            if (ListUi != null)
            {
                int lotteryId = 0;
                if (inType == eSelectCharacterType.Lottery)
                {
                    var chaBase = ManagerData.GameData.GetCharacter(FinalSelect);
                    // The character looked up from Selected is used with no null check, so Lottery
                    // mode needs a valid character id.
                    lotteryId = chaBase.LotteryId;
                }

                List<unitCharacter> listColleague = GetSelectionList(inType, lotteryId);

                var ingreIDList = new List<int>();

                // 排除要選的角色
                if (inType != eSelectCharacterType.Lottery)
                {
                    ingreIDList.Add(FinalSelect);
                }

                // 顯示
                if (NowType == eSelectCharacterType.Gacha) {
                    ListUi.Refresh(listColleague, ingreIDList);
                } else {
                    var sortOpt = new SortOption {FieldNames = new string[] {"SortJoinType"} };
                    ListUi.RefreshSortCustom(listColleague, ingreIDList, sortOpt, ESortDirection.Desc);
                }
                UIHelper.SetActive(NoCharacterText, listColleague.Count == 0);
            }

            UIHelper.SetEnum(TitleText, (int) inType);
            // The back button appears only in Lottery mode.
            UIHelper.SetActive(ButtonBack, NowType == eSelectCharacterType.Lottery);
        }

        public void OnButtonCancelClicked()
        {
            UIAudioHelper.Play(eAudioType.Cancel);

            DoClosePanel();
        }

        public void DoClosePanel()
        {
            // The panel closes before the callback runs. The callback is cleared after it runs, so
            // a second close reports nothing.
            ClosePanel(null);
            if (CloseCallback != null)
            {
                CloseCallback(FinalSelect);
                CloseCallback = null;
            }
        }

        public void OnButtonCharacterClicked(CharacterIcon inIcon)
        {
            // Lottery lists are view-only, so a click changes nothing.
            if (NowType == eSelectCharacterType.Lottery)
            {
                return;
            }

            if (inIcon == null)
            {
                return;
            }

            var tmpCharacterId = inIcon.Character.DataID;

            UIAudioHelper.Play(eAudioType.Enter);

            if (ListUi != null)
            {
                // 第一個參數角色ID, 第二個參數是否選取

                ListUi.SetSelect(FinalSelect, false);
                ListUi.SetSelect(tmpCharacterId, true);
            }
            // The clicked id becomes the result and the panel closes at once, so one click both
            // selects and confirms.
            FinalSelect = tmpCharacterId;

            DoClosePanel();
        }

        /// <summary>
        /// 長按顯示角色資訊
        /// </summary>
        public void ReceiveHoldEvent(CharacterIcon inIcon)
        {
            // Opens the detail panel for the held icon's character. If ShowPanel returns null,
            // nothing is refreshed.
            var tmpPage =
                CanvasControl.Instance.ShowPanel<CharacterDetailPanel>("UGuiPrefabs/CharacterDetailPanel", null);

            if (tmpPage != null)
            {
                tmpPage.Refresh(inIcon.Character);
            }
        }
    }
}
