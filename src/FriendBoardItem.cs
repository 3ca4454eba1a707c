/*
 * Fills one homepage message row from a HomepageMessage and loads the sender's character icon.
 */
using UnityEngine;
using UnityEngine.UI;
using UGui;
using ZalviMex.NetworkData;

public class FriendBoardItem : BaseChildComponent
{
    public Image ImageCharacter;
    public Button DeleteBtn;
    public Text Name;
    public Text Msg;
    public Text Time;
    public HomepageMessage Data;

    public void Refresh(HomepageMessage inMsg, bool beSelf)
    {
        Data = inMsg;
        // Delete is offered only when beSelf is true.
        UIHelper.SetActive(DeleteBtn, beSelf);
        UIHelper.SetText(Name, inMsg.player_name);
        UIHelper.SetText(Msg, inMsg.msg);
        UIHelper.SetText(Time, Util.DateTimeHelper.GetMessageTime(inMsg.time, true));

        // A throwaway unitCharacter maps character_id to an icon name for the asynchronous sprite
        // load into ImageCharacter.
        unitCharacter character = new unitCharacter();
        character.Character_SetInfo(inMsg.character_id);
        ManagerBundle.GameBundle.GetSpriteAsync(character.Icon, E_BundleKind.Icon_Characters, ImageCharacter);
    }
}
