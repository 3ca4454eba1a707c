/*
 * Reports an album entry, given by its kind and ID, to the server through the baseConnect stored
 * by Init, and hands the raw response JSON to the caller.
 */
using UnityEngine;

public class ConnectAlbum : MonoBehaviour
{
    static baseConnect serverConnect;

    public void Init()
    {
        serverConnect = gameObject.GetComponent<baseConnect>();
    }

    //图鉴上报接口
    public void Report(eAlbumType inType,int inID, System.Action<JSONObject> _callback)
    {
        JSONObject _object_data = new JSONObject();
        _object_data.AddField("kind", (int)inType);
        _object_data.AddField("id", inID);

        serverConnect.JsonConnect(E_ConnectKind.Album, E_ConnectChoose.Album_Report, E_ConnectType.Post, _object_data, (_value) =>
        {
            // No result check happens here, so the callback gets the response as it is.
            ManagerInfo.BuhoLog(E_ConnectChoose.Album_Report, _value);
            _callback(_value);
        },true);
    }
}
