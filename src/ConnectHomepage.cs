/*
 * Wraps the homepage board endpoints with the same request pattern as the guild calls. Each method
 * builds a JSON body, posts it through a shared baseConnect component and reports the outcome
 * through a callback. Reads parse the reply into ResponseBoardInfo and attach the transport error
 * to it. Message posting and deletion only report whether the error object is flagged. Init must
 * run first, since it sets the static connection used by every call, and nothing is stored
 * locally.
 */
using ZalviMex.NetworkData;
using System;
using UnityEngine;

public class ConnectHomepage : MonoBehaviour {

    /// <summary>
    /// Static, so every instance uses the component from the latest Init call.
    /// </summary>
    private static baseConnect serverConnect;
    
    public void Init() {
        serverConnect = gameObject.GetComponent<baseConnect>();
    }

    public void ReportInfo(string inId, Action<Boolean, ResponseBoardInfo> inCallback) {
        var request = new SimpleJson.JsonObject();

        // The id key is left out of the body entirely when inId is null or empty, rather than
        // being sent as an empty value.
        if (!string.IsNullOrEmpty(inId)) {
            request.Add("id", inId);
        }

        serverConnect.JsonConnectNew("homepage/info", E_ConnectType.Post, request, (error, resultJson) => {

            ResponseBoardInfo response = JsonUtility.FromJson<ResponseBoardInfo>(resultJson.ToString());

            if (error != null && response != null) {
                response.error = error;
            }

            if (response == null || error.IsError) {

                if (inCallback != null) inCallback.Invoke(false, response);

                return;
            }

            if (inCallback != null) inCallback.Invoke(true, response);

        });
    }

    public void ReportSetintroduction(string inMsg, Action<Boolean, ResponseBoardInfo> inCallback) {
        var request = new SimpleJson.JsonObject();
        request.Add("msg", inMsg);

        serverConnect.JsonConnectNew("homepage/setintroduction", E_ConnectType.Post, request, (error, resultJson) => {

            ResponseBoardInfo response = JsonUtility.FromJson<ResponseBoardInfo>(resultJson.ToString());

            if (error != null && response != null) {
                response.error = error;
            }

            if (response == null || error.IsError) {

                if (inCallback != null) inCallback.Invoke(false, response);

                return;
            }

            if (inCallback != null) inCallback.Invoke(true, response);
        });
    }

    public void Reportleavemessage(string inMsg, string inId, Action<Boolean> inCallback) {

        // A missing id fails at once, synchronously, before any request is sent.
        if(string.IsNullOrEmpty(inId)) {
            if (inCallback != null) inCallback.Invoke(false);
            return;
        }

        var request = new SimpleJson.JsonObject();
        request.Add("msg", inMsg);
        request.Add("id", inId);

        serverConnect.JsonConnectNew("homepage/leavemessage", E_ConnectType.Post, request, (error, resultJson) => {

            // The reply body is ignored; success is simply the negation of the error flag.
            if (inCallback != null) inCallback.Invoke(!error.IsError);

        });
    }

    public void GetLeavemessage(string inId, int inPage, Action<Boolean, ResponseBoardInfo> inCallback) {
        var request = new SimpleJson.JsonObject();
        request.Add("id",   inId);
        // The page number is sent as an int alongside the board id.
        request.Add("page", inPage);

        serverConnect.JsonConnectNew("homepage/getLeavemessage", E_ConnectType.Post, request, (error, resultJson) => {

            // Logs the full raw reply on every call before it is parsed.
            Debug.Log(resultJson.ToString());
            ResponseBoardInfo response = JsonUtility.FromJson<ResponseBoardInfo>(resultJson.ToString());

            if (error != null && response != null) {
                response.error = error;
            }

            if (response == null || error.IsError) {

                if (inCallback != null) inCallback.Invoke(false, response);

                return;
            }

            if (inCallback != null) inCallback.Invoke(true, response);



        });
    }

    public void delMyLeaveMessage(string inId, System.Action<bool> inCallback) {

        var request = new SimpleJson.JsonObject();
        request.Add("id", inId);
        // Same success rule as Reportleavemessage; only the id is sent, with no local check that
        // it is non-empty.
        serverConnect.JsonConnectNew("homepage/delMyLeaveMessage", E_ConnectType.Post, request, (error, resultJson) => {
            
            if (inCallback != null) inCallback.Invoke(!error.IsError);
        });
    }

    public void DelLeaveMessage(string inId, System.Action<bool> inCallback) {

        var request = new SimpleJson.JsonObject();
        request.Add("id", inId);

        // Differs from delMyLeaveMessage only in the endpoint path; the body and the success rule
        // are the same.
        serverConnect.JsonConnectNew("homepage/DelLeaveMessage", E_ConnectType.Post, request, (error, resultJson) => {

            if (inCallback != null) inCallback.Invoke(!error.IsError);

        });
    }
}
