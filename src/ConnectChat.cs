/*
 * Handles chat and the news ticker over the shared baseConnect. Request methods post small
 * hand-built JsonObject bodies with JsonConnectNew, parse the reply with Unity's JsonUtility and
 * report success plus the typed result. The component also polls for news on its own: Start
 * schedules CheckNews after ListenTime seconds. CheckNews either skips a round or fetches news
 * from the last seen serial number, shows any new items in NewsTickerPanel and schedules the next
 * check. Each skip path reschedules at once, and the request path reschedules from its callback,
 * so the poll keeps repeating once started.
 */
using ZalviMex;
using ZalviMex.NetworkData;
using SimpleJson;
using System;
using System.Collections.Generic;
using UGui;
using UnityEngine;
using Util;

public class ConnectChat : MonoBehaviour
{
    /// <summary>
    /// Static and set by Init; the news poll and every request method use it.
    /// </summary>
    static baseConnect serverConnect;
    /// <summary>
    /// Serial number of the last news item seen. It starts at 0 and is replaced by each successful
    /// reply's last_sno, so the next poll continues from there.
    /// </summary>
    private int NowPage;
    /// <summary>
    /// Delay in seconds between news checks, used by every Invoke call.
    /// </summary>
    public float ListenTime = 30f;

    public ConnectChat()
    {

    }


    /// <summary>
    /// 初始聊天系统
    /// </summary>
    public void Init()
    {
        serverConnect = gameObject.GetComponent<baseConnect>();

    }

    private void Start()
    {
        // Scenes whose name contains Test, and standalone battle mode, never start the poll.
        if (SceneHelper.CheckSceneContains("Test"))
            return;

        BattleStandaloneSetting settings = GameObject.FindObjectOfType<BattleStandaloneSetting>();
        if (settings != null && settings.IsStandaloneMode())
        {
            return;
        }

        OrderNextCheckTime();
    }

    private void OrderNextCheckTime()
    {
        // Invoke calls CheckNews by its name string after ListenTime seconds, so renaming that
        // method without changing the string stops the poll.
        Invoke("CheckNews", ListenTime);
    }

    private void CheckNews()
    {
        // The round is skipped, but the next one is still scheduled, in four cases: on the sign-in
        // scene, when there is no canvas, while ManagerMain reports it is not suitable for
        // connecting, and while the tutorial panel is active.
        if (SceneHelper.CheckScene(E_Scene.SignIn))
        {
            OrderNextCheckTime();
            return;
        }

        if (CanvasControl.Instance == null)
        {
            OrderNextCheckTime();
            return;
        }

        if (ManagerMain.IsNotSuitForConnecting)
        {
            OrderNextCheckTime();
            return;
        }

        var tutPanel = UGui.CanvasControl.Instance.FindPanel<TutorialPanel>();
        if (tutPanel != null && tutPanel.isActiveAndEnabled)
        {
            OrderNextCheckTime();
            return;
        }

        // The time argument is left empty, so only the serial number selects which news to fetch.
        RequestNewsTicker(NowPage, string.Empty, (ret, callback) =>
          {
              if (!ret)
              {
                  OrderNextCheckTime();
                  return;
              }

              // The serial number advances before the panel is shown, so the next round does not
              // request the same items again.
              NowPage = callback.last_sno;
              List<string> resultArray = callback.NewsList;

              if (resultArray.Count > 0)
              {
                  // The panel is shown only when there is at least one item; an empty list just
                  // reschedules.
                  var resultPanel = CanvasControl.Instance.ShowPanel<NewsTickerPanel>("UGuiPrefabs/NewsTickerPanel");
                  if (resultPanel != null)
                      resultPanel.AddNews(resultArray);
              }

              OrderNextCheckTime();
          });
    }

    public void RequestNewsTicker(int inSno, string inTime, Action<bool, ResponseNewsTicker> inCallback)
    {

        JsonObject jobj = new JsonObject();
        jobj.Add("sno", inSno);
        jobj.Add("time", inTime);

        // Passes false as the last argument. The chat calls made by the user pass true or their
        // caller's flag instead.
        serverConnect.JsonConnectNew("info/systemMsg", E_ConnectType.Post, jobj,
                                                    (NetworkError inError, JsonObject inResultJson) =>
                                                    {
                                                        // These handlers parse the reply's text form with
                                                        // JsonUtility rather than the shared JsonSerializer.
                                                        ResponseNewsTicker resultData = UnityEngine.JsonUtility.FromJson<ResponseNewsTicker>(inResultJson.ToString());
                                                        if (resultData == null || inError.IsError)
                                                        {
                                                            if (inCallback != null)
                                                                inCallback(false, null);
                                                            return;
                                                        }
                                                        if (inCallback != null)
                                                            inCallback(true, resultData);
                                                    }, false);
    }

    /// <summary>
    /// inLastWorldSno and inLastSystemSno are sent as sno and sys_sno, and bShowConnecting is
    /// forwarded to JsonConnectNew.
    /// </summary>
    public void RequestWorldChat(int inLastWorldSno, int inLastSystemSno, Action<bool, ResponseWorldChatData> inCallback, bool bShowConnecting)
    {
        JsonObject jobj = new JsonObject();
        jobj.Add("sno", inLastWorldSno);
        jobj.Add("sys_sno", inLastSystemSno);

        serverConnect.JsonConnectNew("chat/getWorldChat", E_ConnectType.Post, jobj,
                                                        (NetworkError inError, JsonObject inResultJson) =>
                                                        {
                                                            ResponseWorldChatData resultData = UnityEngine.JsonUtility.FromJson<ResponseWorldChatData>(inResultJson.ToString());
                                                            if (resultData == null || inError.IsError)
                                                            {
                                                                if (inCallback != null)
                                                                    inCallback(false, null);
                                                                return;
                                                            }
                                                            if (inCallback != null)
                                                                inCallback(true, resultData);
                                                        }, bShowConnecting);
    }

    public void RequestMyWorldChatMsg(string inMsg, Action<bool, ResponseChatData> inCallback)
    {
        JsonObject jobj = new JsonObject();
        jobj.Add("msg", inMsg);

        serverConnect.JsonConnectNew("chat/worldChat", E_ConnectType.Post, jobj,
                                                            (NetworkError inError, JsonObject inResultJson) =>
                                                            {
                                                                ResponseChatData resultData = UnityEngine.JsonUtility.FromJson<ResponseChatData>(inResultJson.ToString());
                                                                // Any network error is copied into the result so
                                                                // callers can read it. If parsing returned null,
                                                                // there is no result to copy it into.
                                                                if (inError != null && resultData != null)
                                                                    resultData.error = inError;

                                                                if (resultData == null || inError.IsError)
                                                                {
                                                                    if (inCallback != null)
                                                                        inCallback(false, resultData);
                                                                    return;
                                                                }
                                                                if (inCallback != null)
                                                                    inCallback(true, resultData);
                                                            }, true);
    }
    /// <summary>
    /// Sends the friend id and message. It copies the network error into the result and handles
    /// failure the same way as RequestMyWorldChatMsg.
    /// </summary>
    public void RequestToFriendChatMsg(string inFriendId, string inMsg, Action<bool, ResponseChatData> inCallback)
    {
        JsonObject jobj = new JsonObject();
        jobj.Add("id", inFriendId);
        jobj.Add("msg", inMsg);

        serverConnect.JsonConnectNew("chat/friendChat", E_ConnectType.Post, jobj,
                                                        (NetworkError inError, JsonObject inResultJson) =>
                                                        {
                                                            ResponseChatData resultData = UnityEngine.JsonUtility.FromJson<ResponseChatData>(inResultJson.ToString());
                                                            if (inError != null && resultData != null)
                                                                resultData.error = inError;

                                                            if (resultData == null || inError.IsError)
                                                            {
                                                                if (inCallback != null)
                                                                    inCallback(false, resultData);
                                                                return;
                                                            }
                                                            if (inCallback != null)
                                                                inCallback(true, resultData);
                                                        }, true);
    }

    /// <summary>
    /// inNumber is sent as sno, the same key world chat uses for its last world serial number.
    /// </summary>
    public void RequestFriendChatMsg(string inFriendId, int inNumber, Action<bool, ResponseFriendChatData> inCallback, bool bConnecting)
    {
        JsonObject jobj = new JsonObject();
        jobj.Add("id", inFriendId);
        jobj.Add("sno", inNumber);

        serverConnect.JsonConnectNew("chat/getFriendChat", E_ConnectType.Post, jobj,
                                                (NetworkError inError, JsonObject inResultJson) =>
                                                {
                                                    ResponseFriendChatData resultData = UnityEngine.JsonUtility.FromJson<ResponseFriendChatData>(inResultJson.ToString());
                                                    if (inError != null && resultData != null)
                                                        resultData.error = inError;

                                                    if (resultData == null || inError.IsError)
                                                    {
                                                        if (inCallback != null)
                                                            inCallback(false, resultData);
                                                        return;
                                                    }
                                                    // RefreshToChatKind runs only on success, before the
                                                    // caller sees the data.
                                                    resultData.RefreshToChatKind();
                                                    if (inCallback != null)
                                                        inCallback(true, resultData);
                                                }, bConnecting);
    }

    /// <summary>
    /// Posts an empty body; bConnecting defaults to true.
    /// </summary>
    public void RequestHaveNewFriendChat(Action<bool, ResponseNewFriendChat> inCallback, bool bConnecting = true)
    {
        serverConnect.JsonConnectNew("chat/haveNewFriendChat", E_ConnectType.Post, new JsonObject(),
                                                (NetworkError inError, JsonObject inResultJson) =>
                                                {
                                                    {
                                                        ResponseNewFriendChat resultData = UnityEngine.JsonUtility.FromJson<ResponseNewFriendChat>(inResultJson.ToString());
                                                        if (inError != null && resultData != null)
                                                            resultData.error = inError;

                                                        if (resultData == null || inError.IsError)
                                                        {
                                                            if (inCallback != null)
                                                                inCallback(false, resultData);
                                                            return;
                                                        }
                                                        if (inCallback != null)
                                                            inCallback(true, resultData);
                                                    }
                                                }, bConnecting);
    }
}
