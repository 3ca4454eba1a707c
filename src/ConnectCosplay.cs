/*
 * Changes a character's skin on the server and mirrors the choice into PlayerPrefs.
 * RequestChangeSkin posts the typed request through the baseConnect that Init finds and reports
 * only success or failure, logging an analytics event after a successful callback.
 * SaveCosplayPrefs then rewrites the list stored under WelcomeCharacter.WelcomeCharacterKey,
 * updating the entry for the character or appending a new one.
 */
using System;
using Obrivel;

using ZalviMex;
using SimpleJson;
using ZalviMex.NetworkData;

using UnityEngine;
using UGui;
using Util;

public class ConnectCosplay : MonoBehaviour
{
    /// <summary>
    /// Static and null until Init runs.
    /// </summary>
    static baseConnect serverConnect;

    public void Init()
    {
        serverConnect = gameObject.GetComponent<baseConnect>();
    }

    /// <summary>
    /// Request to change skin 
    /// </summary>
    public void RequestChangeSkin(RequestMakeUpData inData, Action<bool> inCallback, bool bShowConnectPanel = true)
    {
        var jsonValue = JsonSerializer.s_JsonSerializer.SerializeToJson(inData);
        serverConnect.JsonConnectNew("character/makeUP", E_ConnectType.Post, jsonValue,
                            (NetworkError inError, JsonObject inResultJson) =>
                            {
                                if (inError.IsError)
                                {
                                    if (inCallback != null)
                                        inCallback(false);
                                    return;
                                }

                                // The analytics event is logged only on success, after the
                                // callback has run.
                                if (inCallback != null)
                                    inCallback(true);

                                // GA log event
                                Singleton<GoogleAnalyticsSingleton>.Instance.LogEvent(eTrackerEvent.Cosplay.ToString(), eCosplayAction.UseSkin.ToString(), inData.cosplay_id.ToString() , 0);
                            }, bShowConnectPanel);

        // Called right after the request is issued, not from the response handler, so the saved
        // prefs change whatever the server answers.
        SaveCosplayPrefs(inData);
    }

    /// <summary>
    /// 歡迎矩阵pose需求 
    /// </summary>
    /// <param name="inData"></param>
    void SaveCosplayPrefs(RequestMakeUpData inData)
    {
        // A temporary unitCharacter built from the character id and cosplay id supplies the art
        // source whose spine and skin names are stored.
        unitCharacter tmpCharacter = new unitCharacter();
        tmpCharacter.SetData(inData.character_id);
        tmpCharacter.CosplayId = inData.cosplay_id;

        ArtSources val = tmpCharacter.CosplayArtSource();
        string value = val.Module.SpineName;
        string skinValue = val.Module.SkinName;

        string json = string.Empty;
        if (PlayerPrefs.HasKey(WelcomeCharacter.WelcomeCharacterKey))
        {
            json = PlayerPrefs.GetString(WelcomeCharacter.WelcomeCharacterKey);
        }

        // The stored value is read as a JSON list of entries, each with id, spineName and
        // skinName.
        JSONObject jsonobj = new JSONObject(json);
        for (int _index = 0; _index < jsonobj.Count; _index++)
        {
            // The first entry with a matching id is updated in place and saved, and the method
            // returns. Any later duplicates are left alone.
            if (jsonobj[_index].GetIntValue("id") == inData.character_id)
            {
                jsonobj[_index].SetField("spineName", JSONObject.CreateStringObject(value));
                jsonobj[_index].SetField("skinName", JSONObject.CreateStringObject(skinValue));
                PlayerPrefs.SetString(WelcomeCharacter.WelcomeCharacterKey, jsonobj.ToString());
                PlayerPrefs.Save();
                return;
            }
        }
        // With no matching entry, a new one is appended and the whole list is saved.
        JSONObject tmpDataJson = new JSONObject();
        tmpDataJson.AddField("id", inData.character_id);
        tmpDataJson.AddField("spineName", value);
        tmpDataJson.AddField("skinName", skinValue);
        jsonobj.Add(tmpDataJson);
        PlayerPrefs.SetString(WelcomeCharacter.WelcomeCharacterKey, jsonobj.ToString());
        PlayerPrefs.Save();
    }

}
