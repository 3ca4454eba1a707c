/*
 * Shows a draggable icon with a preview of a player's latest board message, and opens
 * FriendBoardPanel when clicked. Refresh fetches the board data through ReportInfo and builds the
 * MessageBoardInfo that OnMsgButtonClicked hands to the panel. It also passes RefreshMessage to
 * the panel, so posts and deletions made there update this icon's preview text.
 */
using System;
using ZalviMex;
using ZalviMex.NetworkData;
using UGui;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class FriendMessageBoardIconPanel : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
{
    bool StopDrag;
    public bool Draging { get; protected set; }

    public Text TextMessage;
    unitCharacter Character;
    MessageBoardInfo CurData;

    /// <summary>
    /// Canvas-space bounds that OnDrag clamps the icon's position to.
    /// </summary>
    public float WanderRangeX_Max = 4.5f;
    public float WanderRangeX_Min = -3.0f;
    public float WanderRangeY_Max = -1.5f;
    public float WanderRangeY_Min = -3.0f;

    void Awake()
    {
        TextMessage.SetText(LocalizeManager.Instance.GetMessage("FriendBoardPanel_MessageBoard"));
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (StopDrag)
        {
            return;
        }
        Draging = true;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (StopDrag)
        {
            return;
        }
        Draging = false;
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (StopDrag)
        {
            return;
        }
        Vector3 curMousePosInWorld = CanvasControl.Instance.Canvas.worldCamera.ScreenToWorldPoint(eventData.position);
        Vector2 curMousePosInCanvas = CanvasControl.Instance.WorldToCanvasPoint(CanvasControl.Instance.Canvas.worldCamera, curMousePosInWorld);
        curMousePosInCanvas.x = Mathf.Clamp(curMousePosInCanvas.x, WanderRangeX_Min, WanderRangeX_Max);
        curMousePosInCanvas.y = Mathf.Clamp(curMousePosInCanvas.y, WanderRangeY_Min, WanderRangeY_Max);
        // The jitter is added after clamping, so y can leave the range by up to 1: a y clamped to
        // -1.5 plus a jitter of 0.8 ends at -0.7.
        curMousePosInCanvas.y += UnityEngine.Random.Range(-1f, 1f);
        var rect = transform.GetComponent<RectTransform>();
        rect.localPosition = curMousePosInCanvas;
    }

    public void Refresh(string inFriendId, string inName, unitCharacter inCharacter)
    {
        Character = inCharacter;
        ManagerConnect.ConnectHomepage.ReportInfo(inFriendId, (isSuccess, inResponse) =>
        {
            CurData = new MessageBoardInfo();
            CurData.PlayerName = inName;
            // An empty friend id means the local player's own board, so the local PlayerID is used
            // as the board owner.
            CurData.PlayerId = string.IsNullOrEmpty(inFriendId) ? ManagerSave.Player.PlayerID : inFriendId;
            CurData.Info = inResponse;
            if (inResponse.msg.Count > 0)
            {
                // The preview takes the last entry of the reply's message list.
                TextMessage.SetText(inResponse.msg[inResponse.msg.Count - 1].msg);    
            }
            else
            {
                TextMessage.SetText(LocalizeManager.Instance.GetMessage("FriendBoardPanel_MessageBoard"));
            }
        });
    }

    public void OnMsgButtonClicked()
    {
        var window = CanvasControl.Instance.ShowPanel<FriendBoardPanel>(FriendBoardPanel.Name);
        // Until the ReportInfo reply arrives, CurData is null, and the panel's RefreshBoard then
        // returns without filling anything in.
        window.Open(CurData, Character, RefreshMessage);
    }

    void RefreshMessage(string inText)
    {
        TextMessage.SetText(inText);
    }
}
