/*
 * Fills one friend's entry from a FriendInfoData. It loads the character icon asynchronously from
 * the character-icon bundle, sets the feature and property enum icons, and writes the level,
 * player name and last-login text.
 */
using UnityEngine;
using UnityEngine.UI;
using UGui;

public class FriendInteractiveInfo : BaseChildComponent
{
    public UnityEngine.UI.Image ImageCharacter;
    public UnityEngine.UI.Text TextCharacterLevel;
    public EnumIcon FeatureIcon;
    public EnumIcon PropertyIcon;
    public UnityEngine.UI.Text TextPlayerName;
    public UnityEngine.UI.Text TextPlayerTime;
    
    public bool Equiped { get; protected set; }
    
    public void Refresh(UGui.FriendInfoData inData)
    {
        // Keeps the data on the component so other code can read the entry's friend later.
        this.Data = inData;
        ManagerBundle.GameBundle.GetSpriteAsync(inData.Charactor.Icon, E_BundleKind.Icon_Characters, this.ImageCharacter, true);
        UGui.UIHelper.SetEnum(this.FeatureIcon, (int)inData.Charactor.Feature);
        UGui.UIHelper.SetEnum(this.PropertyIcon, (int)inData.Equip.Property);
        // For example, level 25 is shown as "Lv.25".
        UGui.UIHelper.SetText(this.TextCharacterLevel, "Lv." + inData.Charactor.Level.ToString());
        UGui.UIHelper.SetText(this.TextPlayerName, inData.PlayerName);
        UGui.UIHelper.SetText(this.TextPlayerTime, Util.DateTimeHelper.GetFriendLoginTimeText(inData.LoginTime));
    }
}
