using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UGui;

/// <summary>
/// Item mixing: lists the mixes of the Mix table whose recipe the player has learned, and mixes
/// one through Item/Item_Mix (ConnectItem.DoMix, field "id"); the reply's player values and
/// reward are applied to the save.
/// </summary>
public class MixItemPanel : BaseUiPanel
{
    public Text TextEmpty;

    public List<baseMix> Mixes { get; protected set; }

    public void Refresh()
    {
        Mixes = ManagerData.GameData.GetMix().FindAll(x => ManagerSave.Flags.IsMixExist(x.ID));
        UIHelper.SetActive(TextEmpty, Mixes.Count == 0);
    }

    public void OnButtonMixClicked(int inMixId)
    {
        UIAudioHelper.Play(eAudioType.Enter);

        JSONObject data = new JSONObject();
        data.AddField("id", inMixId);
        ManagerConnect.Item.DoMix(data, (JSONObject _callback) =>
        {
            if (ManagerInfo.ServerCallbackCheck(MessageBox.TitleString(MessageBox.E_MessageBoxTitle.Warning), _callback) == false) return;

            UIAudioHelper.Play(eAudioType.MixStart);
            ManagerSave.Player.UpdatePlayerValues(_callback);
            if (_callback.HasField("reward"))
            {
                ManagerSave.Player.UpdateReward(_callback["reward"]);
            }
            Refresh();
        });
    }

    public void OnButtonCloseClicked()
    {
        UIAudioHelper.Play(eAudioType.Cancel);
        ClosePanel();
    }
}
