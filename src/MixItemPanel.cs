using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UGui;
using ZalviMex.NetworkData;

/// <summary>
/// Item mixing: lists the items of the Mix table's recipes that the player has learned, at the
/// level of each mix, with the focused one's details and the materials a mix uses up. A mix goes
/// through Item/Item_Mix (ConnectItem.DoMix, field "id"): the materials taken and the item made
/// come back and are applied to the save. The info's level-up button opens MixLevelPanel.
/// </summary>
public class MixItemPanel : BaseUiPanel
{
    public Text TextEmpty;
    public GeneralIconListUI MixListUi;
    public ItemInfoUI InfoUi;
    /// <summary>
    /// What the focused mix uses up: "name need/held" per material.
    /// </summary>
    public Text TextFormula;
    public Button ButtonMix;

    public List<baseMix> Mixes { get; protected set; }
    public baseMix FocusMix { get; protected set; }

    public void Refresh()
    {
        Mixes = ManagerData.GameData.GetMix().FindAll(x => ManagerSave.Flags.IsMixExist(x.ID));
        UIHelper.SetActive(TextEmpty, Mixes.Count == 0);

        MixListUi.Refresh(Mixes.ConvertAll(ToItem));
        if (FocusMix == null || !Mixes.Contains(FocusMix))
        {
            FocusMix = Mixes.Count > 0 ? Mixes[0] : null;
        }
        RefreshInfo();
    }

    /// <summary>
    /// The item a mix makes as the player holds it, at the mix's level.
    /// </summary>
    private static unitItem ToItem(baseMix inMix)
    {
        unitItem held = ManagerSave.Player.FindItem(inMix.ItemId);
        unitItem item = new unitItem { OwnerCount = held == null ? 0 : held.OwnerCount };
        item.Item_SetInfo(inMix.ItemId);
        MixData flag = ManagerSave.Flags.MixFlags.Find(x => x.flags_mixtable_id == inMix.ID);
        item.Level = flag == null ? 1 : flag.lv;
        return item;
    }

    /// <summary>
    /// Whether the player holds all that the mix uses up.
    /// </summary>
    private static bool CanPay(baseMix inMix)
    {
        foreach (baseGift cost in inMix.Formula)
        {
            if (cost.OwnerCount < cost.GiftCount)
            {
                return false;
            }
        }
        return true;
    }

    private void RefreshInfo()
    {
        GeneralIcon focusIcon = FocusMix == null ? null : MixListUi.Icons[Mixes.IndexOf(FocusMix)];
        MixListUi.SetFocus(focusIcon);
        InfoUi.Refresh(focusIcon == null ? null : focusIcon.GetData<unitItem>());

        List<string> lines = new List<string>();
        if (FocusMix != null)
        {
            foreach (baseGift cost in FocusMix.Formula)
            {
                baseMaterial material = ManagerData.GameData.GetMaterial(cost.GiftID);
                lines.Add((material == null ? string.Empty : material.Name) + " " + cost.GiftCount + "/" + cost.OwnerCount);
            }
        }
        UIHelper.SetText(TextFormula, string.Join("\n", lines));
        UIHelper.SetInteractable(ButtonMix, FocusMix != null);
    }

    public void OnIconClicked(GeneralIcon inIcon)
    {
        UIAudioHelper.Play(eAudioType.Select);
        int index = MixListUi.Icons.IndexOf(inIcon);
        if (index < 0 || index >= Mixes.Count)
        {
            return;
        }
        FocusMix = Mixes[index];
        RefreshInfo();
    }

    /// <summary>
    /// Mixes the focused recipe; too few materials are told and nothing is sent.
    /// </summary>
    public void OnButtonMixClicked()
    {
        UIAudioHelper.Play(eAudioType.Enter);
        if (FocusMix == null)
        {
            return;
        }
        if (!CanPay(FocusMix))
        {
            SystemSwitchHelper.ShowNotEnough(E_OwnerKind.Material);
            return;
        }

        JSONObject data = new JSONObject();
        data.AddField("id", FocusMix.ID);
        ManagerConnect.Item.DoMix(data, (JSONObject _callback) =>
        {
            if (ManagerInfo.ServerCallbackCheck(MessageBox.TitleString(MessageBox.E_MessageBoxTitle.Warning), _callback) == false) return;

            UIAudioHelper.Play(eAudioType.MixStart);
            JSONObject take = _callback["take"];
            for (int i = 0; take != null && i < take.Count; i++)
            {
                NetworkUpdate.TakeUpdate(Util.JsonHelper.JSONObjectToObject<Take>(take[i]));
            }
            if (_callback.HasField("reward"))
            {
                ZalviMex.RewardPanelHelper.UpdatePlayerAndShowPanel(RewardData.JsonToRewardData(_callback["reward"]));
            }
            Refresh();
        });
    }

    /// <summary>
    /// The info's level-up button: MixLevelPanel raises the focused mix a level.
    /// </summary>
    public void OnButtonLevelUpClicked()
    {
        UIAudioHelper.Play(eAudioType.Enter);
        if (InfoUi.Data == null)
        {
            return;
        }
        MixLevelPanel panel = CanvasControl.Instance.ShowPanel<MixLevelPanel>(MixLevelPanel.Name);
        panel.Refresh(InfoUi.Data, (bool inNeedRefresh) =>
        {
            if (inNeedRefresh)
            {
                Refresh();
            }
        });
    }

    public void OnButtonCloseClicked()
    {
        UIAudioHelper.Play(eAudioType.Cancel);
        ClosePanel();
    }
}
