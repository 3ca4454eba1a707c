/*
 * Shows one player's message board with a player name, popularity, an editable introduction and a
 * scrolling list of messages, and lets the local player post, delete and page through messages.
 * Open must be called first; it stores the MessageBoardInfo that every other method reads and
 * changes, and the callback that pushes the newest message text back to the caller. Server replies
 * from ManagerConnect.ConnectHomepage are merged into CurData.Info.msg by RefreshMessage, which
 * keeps one entry per player, sorts them newest first and rebinds the FriendBoardItem views.
 * Scrolling past the bottom asks the server for further pages, limited by a cooldown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using ZalviMex;
using ZalviMex.NetworkData;
using UGui;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Util;

public class FriendBoardPanel : BaseUiPanel
{
    public enum FriendBoardType
    {
        MyBoard = 0,
        FriendBoard = 1
    }

    /// <summary>
    /// Length budget used by CheckTeamNameMaxlen, where each character in the 一-龥 range counts as 2
    /// and every other character as 1.
    /// </summary>
    const int MaxTextCount = 60;

    public const string Name = "UGuiPrefabs/FriendBoardPanel";

    public Text TextName;
    public InputField TextMyInfo;
    public Text TextDefaultMyInfo;
    public Text TextPopularity;
    public InputField BoardEdit;
    public Text TextDefaultBoardEdit;
    public Button ButtonSendBoard;
    public Button ButtonEditInfo;
    public GridLayoutGroup BoardInfoContainer;
    public FriendBoardItem FriendBoardItemPrefab;
    MessageBoardInfo CurData;
    /// <summary>
    /// While true, OnScrollValueChanged starts no page request; it is cleared when a page reply
    /// succeeds.
    /// </summary>
    bool IsRequesting = false;
    public SourceLoader Source;
    SkeletonAnimation SKAnim;
    List<FriendBoardItem> FriendBoardItems = new List<FriendBoardItem>();
    /// <summary>
    /// Next page number for GetLeavemessage; Init resets it to 2, and it goes up by one after each
    /// reply that holds messages.
    /// </summary>
    int Curpage = 2;
    /// <summary>
    /// Set to false once a page reply comes back empty, which stops further scroll-triggered page
    /// requests until the next Open.
    /// </summary>
    bool HaveNewData = true;
    DateTime LastRequestTime = new DateTime();
    /// <summary>
    /// Minimum seconds between page requests, measured from LastRequestTime, which Open also sets.
    /// </summary>
    public double NextMayRequestSec = 3;
    /// <summary>
    /// Sort key handed to SortHelper.Sort, which RefreshMessage uses in descending order.
    /// </summary>
    SortOption Sortoption = new SortOption
    {
        FieldNames = new string[] {"time"}
    };

    Action<string> RefreshIconMessage;

    /// <summary>
    /// Resets paging state and clears both input fields so a reused panel does not show the
    /// previous board's text.
    /// </summary>
    void Init()
    {
        Curpage = 2;
        HaveNewData = true;
        IsRequesting = false;
        FriendBoardItems = BoardInfoContainer.gameObject.GetComponentsInChildren(FriendBoardItemPrefab);
        TextMyInfo.SetText(string.Empty);
        BoardEdit.SetText(string.Empty);
    }

    /// <summary>
    /// RefreshBoard needs CurData, and SetCharacter must run before any PlayAnim call, because
    /// PlayAnim uses the SkeletonAnimation that SetCharacter caches.
    /// </summary>
    public void Open(MessageBoardInfo inMessageBoardInfo, unitCharacter inCharacter, Action<string> inRefreshMessage)
    {
        IsRequesting = true;
        Init();
        CurData = inMessageBoardInfo;
        RefreshIconMessage = inRefreshMessage;
        RefreshBoard();
        SetCharacter(inCharacter);
        LastRequestTime = DateTimeHelper.DateTimeNow;
        IsRequesting = false;
    }

    void RefreshMessage(HomepageMessage inData)
    {
        RefreshMessage(new List<HomepageMessage>() {inData});
    }

    /// <summary>
    /// Merges incoming messages by player_id, so the board holds at most one message per player. A
    /// known author's entry is overwritten in place, an unknown one is appended, and then the whole
    /// list is re-sorted and rebound.
    /// </summary>
    void RefreshMessage(List<HomepageMessage> inDataList)
    {
        var haveBoardPower = CurData.PlayerId == ManagerSave.Player.PlayerID;
        var isNewList = new List<HomepageMessage>();
        foreach (var msg in inDataList)
        {
            var orgMsg = CurData.Info.msg.Find((x) => { return x.player_id == msg.player_id; });
            if (orgMsg != null)
            {
                orgMsg.msg = msg.msg;
                orgMsg.character_id = msg.character_id;
                orgMsg.time = msg.time;
            }
            else
            {
                isNewList.Add(msg);
            }
        }

        CurData.Info.msg.AddRange(isNewList);
        // After the descending sort, index 0 holds the newest message, which
        // RemoveFriendBoardInList relies on for the preview text.
        CurData.Info.msg = SortHelper.Sort(CurData.Info.msg, Sortoption, ESortDirection.Desc);
        FriendBoardItems = BoardInfoContainer.gameObject.GetComponentsInChildren<FriendBoardItem>(FriendBoardItemPrefab, CurData.Info.msg.Count);
        for (int i = 0; i < FriendBoardItems.Count; i++)
        {
            // The second argument is true for every item when the local player owns the board, and
            // otherwise only for the local player's own message.
            FriendBoardItems[i].Refresh(CurData.Info.msg[i], haveBoardPower ? true : ManagerSave.Player.PlayerID == CurData.Info.msg[i].player_id);   
        }
    }

    public void RefreshBoard()
    {
        if (CurData == null)
        {
            return;
        }
        // The owner can edit the introduction but cannot post. A visitor can post but cannot edit
        // the introduction.
        if (ManagerSave.Player.PlayerID == CurData.PlayerId)
        {
            ButtonEditInfo.SetActive(true);
            ButtonSendBoard.SetInteractable(false);
            TextDefaultMyInfo.SetText(LocalizeManager.Instance.GetMessage("Button_PlsIuputMsg"));
            TextDefaultBoardEdit.SetText(string.Empty);
            TextMyInfo.interactable = true;
            BoardEdit.interactable = false;
        }
        else
        {
            ButtonEditInfo.SetActive(false);
            ButtonSendBoard.SetInteractable(true);
            TextDefaultBoardEdit.SetText(LocalizeManager.Instance.GetMessage("Button_PlsIuputMsg"));
            TextDefaultMyInfo.SetText(string.Empty);
            TextMyInfo.interactable = false;
            BoardEdit.interactable = true;
        }
        TextName.SetText(CurData.PlayerName);
        // N0 adds group separators and drops decimals, so 12345 is shown as "12,345" in cultures
        // that use a comma.
        TextPopularity.SetText(string.Format("{0:N0}", CurData.Info.info.popularity));
        TextMyInfo.SetText(CurData.Info.info.introduction);
        // Passing CurData.Info.msg into itself matches every entry to itself, so nothing is added;
        // the call only re-sorts the list and rebinds the item views.
        RefreshMessage(CurData.Info.msg);
    }

    public void OnCloseButtonClicked()
    {
        UIAudioHelper.Play(eAudioType.Cancel);
        ClosePanel();
    }


    public void OnSendMsgButtonClicked()
    {
        if (string.IsNullOrEmpty(BoardEdit.text))
        {
            return;
        }
        // The text is first cut to the length budget and then passed through banned-word
        // replacement, and the result is written back into the field, so the field shows what gets
        // sent.
        BoardEdit.text = BannedWordTableData.ReplaceBannedWord(CheckTeamNameMaxlen(BoardEdit.text));
        ManagerConnect.ConnectHomepage.Reportleavemessage(BoardEdit.text, CurData.PlayerId, (isSuccess) =>
        {
            if (isSuccess)
            {
                // Reuses the local player's existing entry if there is one; otherwise it builds a
                // new one, which RefreshMessage appends because no entry with that player_id
                // exists yet.
                var orgMsg = CurData.Info.msg.Find((x) => { return x.player_id == ManagerSave.Player.PlayerID; });
                if (orgMsg == null)
                {
                    orgMsg = new HomepageMessage();
                    orgMsg.player_id = ManagerSave.Player.PlayerID;
                    orgMsg.player_name = ManagerSave.Player.PlayerName;
                }
                orgMsg.msg = BoardEdit.text;
                orgMsg.character_id = ManagerSave.Player.SupportId;
                // The time is stored as a millisecond string so that the "time" sort places this
                // message first.
                orgMsg.time = DateTimeHelper.DateTimeToMs(DateTimeHelper.DateTimeNow).ToString();
                RefreshMessage(orgMsg);
                BoardEdit.SetText(string.Empty);
                StartCoroutine(PlayAnim(E_Anim.Win));
                if (RefreshIconMessage != null)
                {
                    RefreshIconMessage(orgMsg.msg);    
                }
            }
        });
    }

    /// <summary>
    /// The confirmation callback checks who owns the board to choose the server call.
    /// </summary>
    public void OnDeleteBoardButtonClicked(FriendBoardItem inData)
    {
        UIAudioHelper.Play(eAudioType.Cancel);
        MessageBox.ShowConfirmMessage(LocalizeManager.Instance.GetMessage("MessageBox_Title_Notice"), LocalizeManager.Instance.GetMessage("FriendBoardPanel_DeleteCheck"), (isOk) =>
        {
            if (isOk)
            {
                // The owner deletes any message by its author's player_id. A visitor can only
                // delete their own message on this board, identified by the board owner's id.
                if (CurData.PlayerId == ManagerSave.Player.PlayerID)
                {
                    ManagerConnect.ConnectHomepage.DelLeaveMessage(inData.Data.player_id, (isSuccess) =>
                    {
                        if (isSuccess)
                        {
                            RemoveFriendBoardInList(inData.Data);
                        }
                    });
                }
                else
                {
                    ManagerConnect.ConnectHomepage.delMyLeaveMessage(CurData.PlayerId, (isSuccess) =>
                    {
                        if (isSuccess)
                        {
                            RemoveFriendBoardInList(inData.Data);
                        }
                    });
                }
            }
        }, null);
    }

    void RemoveFriendBoardInList(HomepageMessage inMsg)
    {
        // The view is found by matching message text, not player_id.
        var data = FriendBoardItems.Find((x) => x.Data.msg == inMsg.msg);
        var scorller = BoardInfoContainer.GetComponentInParent<UI_ScrollRectOcclusion>();
        // If no UI_ScrollRectOcclusion parent is found, neither the view nor the data entry is
        // removed.
        if (data != null && scorller != null)
        {
            FriendBoardItems.Remove(data);
            scorller.RemoveItem(data.GetComponent<RectTransform>());
            CurData.Info.msg.Remove(inMsg);
            if (RefreshIconMessage != null)
            {
                // The preview shows the newest remaining message, or the default board caption
                // when the list is empty.
                if (CurData != null && CurData.Info.msg.Count > 0)
                {
                    RefreshIconMessage(CurData.Info.msg[0].msg);
                }
                else
                {
                    RefreshIconMessage(LocalizeManager.Instance.GetMessage("FriendBoardPanel_MessageBoard"));
                }
            }
        }
    }

    /// <summary>
    /// Text is shortened only when it is made up entirely of 一-龥 characters, ASCII letters and
    /// digits; any other text, including empty text or text with spaces, is returned unchanged.
    /// Example: 29 such wide characters (58) followed by "abc" keeps a at 59 and b at 60, and drops
    /// c at 61. Once the running total passes 60 it only grows, so no later character is kept.
    /// </summary>
    string CheckTeamNameMaxlen(string inText)
    {
        string pattern = @"^[一-龥a-zA-Z0-9]+$";
        if (!Regex.IsMatch(inText, pattern))
        {
            return inText;
        }
        pattern = @"[一-龥]";
        var resultText = string.Empty;
        var desiredLength = 0;
        for (int i = 0; i < inText.Length; i++)
        {
            desiredLength++;
            if (Regex.IsMatch(inText[i].ToString(), pattern))
            {
                desiredLength++;
            }
            if (desiredLength <= MaxTextCount)
            {
                resultText += inText[i];
            }
        }
        return resultText;
    }

    public void OnMyInfoEndEdit()
    {
        TextMyInfo.text = BannedWordTableData.ReplaceBannedWord(CheckTeamNameMaxlen(TextMyInfo.text));
        // The edit is only confirmed and sent if the cleaned text differs from the stored
        // introduction.
        if (TextMyInfo.text == CurData.Info.info.introduction)
        {
            return;
        }
        MessageBox.ShowConfirmMessage(LocalizeManager.Instance.GetMessage("MessageBox_Title_Notice"), string.Format(LocalizeManager.Instance.GetMessage("FriendBoardPanel_MyInfo"), TextMyInfo.text), (isOk) =>
        {
            if (isOk)
            {
                ManagerConnect.ConnectHomepage.ReportSetintroduction(TextMyInfo.text, (isSuccess, inResponse) =>
                {
                    if (isSuccess && CurData != null)
                    {
                        // The server's returned introduction is stored, not the local field text.
                        CurData.Info.info.introduction = inResponse.info.introduction;
                        StartCoroutine(PlayAnim(E_Anim.Buff));
                    }
                });
            }
            else
            {
                // On cancel, the field goes back to the stored introduction.
                TextMyInfo.SetText(CurData.Info.info.introduction);
            }
        }, null);
    }

    public void OnScrollValueChanged(Vector2 inVec)
    {
        var position = inVec.y;
        // A normalized position inside 0..1 is ordinary scrolling. Only an elastic pull past an
        // edge reaches the checks below, and only y below 0 (past the bottom) loads more.
        if (position >= 0 && position <= 1)
        {
            return;
        }
        if (!HaveNewData || IsRequesting)
        {
            return;
        }
        if (position < 0)
        {
            SendTopRequestToServer();
        }
    }

    public void SendTopRequestToServer()
    {
        // Cooldown check: if the last request was at t=10s, then 10+3=13 is later than now=12, so
        // the call returns.
        if (LastRequestTime.AddSeconds(NextMayRequestSec) > DateTimeHelper.DateTimeNow)
        {
            return;
        }
        IsRequesting = true;
        // An empty id is sent when the local player owns the board.
        ManagerConnect.ConnectHomepage.GetLeavemessage(CurData.PlayerId == ManagerSave.Player.PlayerID ? string.Empty : CurData.PlayerId, Curpage, (isSuccess, inResponse) =>
        {
            if (isSuccess && CurData != null)
            {
                if (inResponse.msg.Count > 0)
                {
                    RefreshMessage(inResponse.msg);
                    Curpage++;
                }
                else
                {
                    HaveNewData = false;
                }
                LastRequestTime = DateTimeHelper.DateTimeNow;
                IsRequesting = false;
            }
        });
    }

    void SetCharacter(unitCharacter inCharacter)
    {
        var art = inCharacter.CosplayArtSource();
        Source.SetLoader(SourceLoader.E_SourceType.SpineData, art.Module.SpineName, art.Module.SkinName);
        Source.SetLoaderAnim(E_Anim.Idle);
        SKAnim = Source.transform.GetComponent<SkeletonAnimation>();
        // Sorting one above the panel canvas draws the spine model over the panel's UI.
        Source.transform.GetComponent<Renderer>().sortingOrder = PanelCanvas.sortingOrder + 1;
    }

    /// <summary>
    /// Plays the requested animation for 2 seconds and then returns to Idle; if the skeleton lacks
    /// that animation, it switches straight to Idle.
    /// </summary>
    IEnumerator PlayAnim(E_Anim inAnim)
    {
        var anim = ManagerInfo.Animation(inAnim);
        if (SKAnim.IsAnimationExist(anim))
        {
            SKAnim.PlayAnim(anim);
            yield return new WaitForSeconds(2);
            SKAnim.PlayAnim(ManagerInfo.Animation(E_Anim.Idle));
        }
        else
        {
            SKAnim.PlayAnim(ManagerInfo.Animation(E_Anim.Idle));
        }
    }
}
