using UnityEngine;
using UnityEngine.UI;
using UGui;
using ZalviMex.NetworkData;

/// <summary>
/// Cosplay page of the team editor: the focused character and the costume it wears; wearing an
/// owned costume sends ConnectCosplay.RequestChangeSkin.
/// </summary>
public class CharacterCosplayPage : MonoBehaviour
{
    public Text TextName;

    /// <summary>
    /// The canvas of the character's model, sorted above the panel.
    /// </summary>
    public Canvas ModelCanvas;

    public int FocusCharacterId { get; protected set; }

    public void Refresh()
    {
        unitCharacter character = FocusCharacterId > 0 ? ManagerSave.Player.FindCharacter(FocusCharacterId) : null;
        UIHelper.SetText(TextName, character != null ? character.Name : string.Empty);
    }

    public void AddSortingLayer(int inSortOrder)
    {
        if (ModelCanvas != null)
        {
            ModelCanvas.sortingOrder = inSortOrder;
        }
    }

    public void SetFocusCharacter(int inCharacterId)
    {
        FocusCharacterId = inCharacterId;
        Refresh();
    }

    public void OnButtonWearClicked(int inCosplayId)
    {
        if (FocusCharacterId <= 0 || !ManagerSave.Player.HaveCosplay(inCosplayId))
        {
            return;
        }
        UIAudioHelper.Play(eAudioType.Enter);
        RequestMakeUpData data = new RequestMakeUpData { character_id = FocusCharacterId, cosplay_id = inCosplayId };
        ManagerConnect.Cosplay.RequestChangeSkin(data, inResult =>
        {
            if (inResult)
            {
                ManagerSave.Player.CharacterChangeSkin(data);
                Refresh();
            }
        });
    }
}
