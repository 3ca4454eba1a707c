/*
 * Runs the friend screen, which has three pages: incoming requests, search, and the player's own
 * friends. Each time the panel is enabled it shows the friend-coin balance and lights the request
 * page button's hint if any invites are pending. When a page is shown, its page object is
 * activated and the other two are hidden. Only the my-friends page asks the server for data when
 * opened. The gacha button opens a separate friend gacha panel and refreshes it.
 */
using UnityEngine;
using UnityEngine.UI;
using ZalviMex;

public class FriendInfoPanel : BaseZalviMexPanel
{
    /// <summary>
    /// Values are cast to and from int as page indexes (NoticeFriend 0, SearchFriend 1, MyFriend
    /// 2), so this order must match the order of MainBoardUi's page buttons.
    /// </summary>
    public enum eFriendInfoPage
    {
        NoticeFriend,
        SearchFriend,
        MyFriend
    }
    
    public const int PetTeamId = 3;
    public const string Name = "UGuiPrefabs/FriendInfoPanel";
    public MyFriendPage MyFriendPage;
    public SearchFriendPage SearchFriendPage;
    public NoticeFriendPage NoticeFriendPage;
    public UnityEngine.UI.Text FriendPointText;
    
    public FriendInfoPanel.eFriendInfoPage Currentpage { get; protected set; }
    
    private void OnEnable()
    {
        // The thousands format is used only for positive amounts because "{0:0,0}" turns 0 into
        // "00". For example, 12345 is shown as "12,345" and 0 is shown as "0".
        UGui.UIHelper.SetText(this.FriendPointText, string.Format((ManagerSave.Player.FriendCoin <= 0) ? "{0}" : "{0:0,0}", ManagerSave.Player.FriendCoin));
        this.SetPageButtonHintActive(FriendInfoPanel.eFriendInfoPage.NoticeFriend, ManagerSave.Player.InviteFriendsAmount > 0);
    }
    
    public void SetPageButtonHintActive(FriendInfoPanel.eFriendInfoPage _page, bool _active)
    {
        // Does nothing for a page that has no button, so a board with fewer buttons than pages is
        // tolerated.
        if(this.MainBoardUi.PageButtonCount > (int)_page)
        {
            this.MainBoardUi.PageButtons[(int)_page].SetPageButtonHintActive(_active);
        }
    }
    
    public void OnButtonGachaFriendClicked()
    {
        GachaFriendPanel gachaFriendPanel = UGui.CanvasControl.Instance.ShowPanel< GachaFriendPanel >("UGuiPrefabs/GachaFriendPanel", null);
        gachaFriendPanel.Refresh();
    }
    
    protected override void OnPageShow(int inPageIndex)
    {
        FriendInfoPanel.eFriendInfoPage eFriendInfoPage = (FriendInfoPanel.eFriendInfoPage)inPageIndex;
        UGui.UIHelper.SetActive(this.MyFriendPage, eFriendInfoPage == FriendInfoPanel.eFriendInfoPage.MyFriend);
        UGui.UIHelper.SetActive(this.SearchFriendPage, eFriendInfoPage == FriendInfoPanel.eFriendInfoPage.SearchFriend);
        UGui.UIHelper.SetActive(this.NoticeFriendPage, eFriendInfoPage == FriendInfoPanel.eFriendInfoPage.NoticeFriend);
        switch(eFriendInfoPage)
        {
            case FriendInfoPanel.eFriendInfoPage.MyFriend:
            {
                // This is the only page that fetches anything when shown; the other two cases only
                // switch visibility.
                this.MyFriendPage.SendFriendListRequestToServer();
                break;
            }
            case FriendInfoPanel.eFriendInfoPage.SearchFriend:
            {
                break;
            }
            case FriendInfoPanel.eFriendInfoPage.NoticeFriend:
            {
                break;
            }
        }
        // Recorded only after the page objects have been toggled and any request has been sent.
        this.Currentpage = eFriendInfoPage;
    }
}
