/*
 * Reports the entered map id to the server and, when the reply passes ServerCallbackCheck, stores
 * the returned map id and the event-lottery counts on the player.
 */
using UnityEngine;
public class ConnectSyncEnterMap :MonoBehaviour
{
    /// <summary>
    /// Static and set by Init, which must run before SyncMapInfo.
    /// </summary>
    private static baseConnect serverConnect;
    public void Init()
    {
        serverConnect = this.gameObject.GetComponent<baseConnect>();
    }
    public void SyncMapInfo(string mapid, System.Action<bool> _callback = null)
    {
        JSONObject _json = new JSONObject();
        _json.AddField("id", mapid);
        serverConnect.JsonConnect(E_ConnectKind.SyncMapInfo, E_ConnectChoose.Info_SyncEnterMap,
       E_ConnectType.Post, _json, (value) =>
            {
                ManagerInfo.BuhoLog("SyncMapInfo", value, ManagerInfo.LogType.Normal);
                // A failed check reports false and leaves the player data unchanged.
                if (ManagerInfo.ServerCallbackCheck("SyncMapInfo", value, null) == false)
                {
                    if (_callback != null)
                    {
                        _callback(false);
                    }
                    return;
                }
                int iValue = 0;
                string mapID = value.GetStrValue("id");
                // Only a numeric id is stored. Example: "12" sets ServerDefaultMap and the lottery
                // for map 12, while a non-numeric id skips both but still reports true.
                if (int.TryParse(mapID, out iValue))
                {
                    ManagerSave.Player.ServerDefaultMap = mapID;
                    int chance = value["chance"].IntNum;
                    int used = value["used"].IntNum;
                    ManagerSave.Player.SetMapEventLottery(iValue, used, chance);
                }
                if (_callback != null)
                {
                    _callback(true);
                }
            }, true);

    }
}
