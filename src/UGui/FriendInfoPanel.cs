/*
 * Holds one friend's record, parsed from server JSON into FriendInfoData. GeneralFriendInfo is a
 * list row that binds that record, plus delete and detail callbacks, and draws it. The JSON
 * overload of Refresh builds a FriendInfoData with SetData and then takes the same path as the
 * typed overload, which ends in OnRefresh. Subclasses extend OnRefresh to add their own buttons.
 */
using ZalviMex;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
  public class FriendInfoData
  {
    public const string JsonKey = "friends";

    public unitCharacter Charactor { get; protected set; }
    public unitEquip Equip { get; protected set; }

    /// <summary>
    /// Level is 0 when no character has been set.
    /// </summary>
    public int Level { get { return Charactor == null ? 0 : Charactor.Level; } }

    public string PlayerID { get; set; }
    public string PlayerName { get; set; }

    public string LoginTime { get; set; }
    public string GuildName { get; set; }
    public int GuildType { get; set; }
    public int GuildColor { get; set; }

    public int AddIndex { get; set; }
    public int Avatar { get; set; }

    public int Gender { get; set; }
    public string PlatformId { get; set; }
    /// <summary>
    /// LoginTime is parsed on every read. A null string gives DateTime.MinValue, and text that is
    /// not a date throws FormatException.
    /// </summary>
    public System.DateTime Time { get { return System.Convert.ToDateTime(LoginTime); } }

    public int IsShiny { get; set; }

    //是否贈送
    public int Supped { get; set; }
    // 好友
    public int IsFriend { get; set; }

    public int IsInvite { get; set; }

    /// <summary>
    /// Only the character, the equip and PlatformId are reset. Other fields keep their earlier
    /// values when an instance is reused.
    /// </summary>
    public void Init() {
      Charactor = new unitCharacter();
      Equip = new unitEquip();

      this.PlatformId = string.Empty;
    }

    public void SetData(JSONObject _json) {
      // Init runs first, so each parse starts from a new character and equip object.
      Init();

      // The "character" and "equip" nodes are read without HasField checks, unlike the optional
      // fields below.
      Charactor.Character_SetInfo(_json["character"]["character_id"].IntNum);
      Charactor.Level = _json["character"]["character_level"].IntNum;
      Charactor.MoodValue = _json.GetIntValue("character", "character_mood");

      Equip.Equip_SetInfo(_json["equip"]["equip_id"].IntNum);
      Equip.Level = _json["equip"]["equip_level"].IntNum;

      // Every field from here on is optional. A field missing from the JSON keeps its current
      // value.
      if (_json.HasField("friend_id"))
        PlayerID = _json["friend_id"].str;

      if (_json.HasField("playerinfo")) {
        PlayerName = _json["playerinfo"]["player_name"].str;
        LoginTime = _json["playerinfo"]["player_logintime"].str;

        if (_json["playerinfo"].HasField("gender")) {
          Gender = _json["playerinfo"]["gender"].IntNum;
        }
        if (_json["playerinfo"].HasField("avatar")) {
          Avatar = _json["playerinfo"]["avatar"].IntNum;
        }
        if (_json["playerinfo"].HasField("platform_id")) {
          PlatformId = _json["playerinfo"]["platform_id"].str;
        }
      }

      if (_json.HasField("shiny")) {
        IsShiny = _json["shiny"].IntNum;
      }

      if (_json.HasField("give_flag")) {
        this.Supped = _json["give_flag"].IntNum;
      }

      if (_json.HasField("guild")) {
        if (_json["guild"].HasField("name"))
          GuildName = _json["guild"]["name"].str;
        if (_json["guild"].HasField("flag_type"))
          GuildType = _json["guild"]["flag_type"].IntNum;
        if (_json["guild"].HasField("flag_color"))
          GuildColor = _json["guild"]["flag_color"].IntNum;
      }
    }
  }
}

namespace UGui
{
  public class GeneralFriendInfo : BaseChildComponent
  {
    public bool Equiped { get; protected set; }

    public Image ImageCharacter;
    public Text TextCharacterLevel;
    public EnumIcon PlayerSexual;
    public EnumIcon PropertyIcon;
    public Image ImageEquip;
    public Text TextEquipLevel;
    public Text TextPlayerName;
    public Text TextPlayerTime;
    public Text TextId;

    public PlayerProfileIcon ProfileIcon;

    public FriendInfoData InfoData { get; protected set; }
    public string PlayerId { get { return InfoData.PlayerID; } }

    public GuildFlagIcon FlagIcon;
    public Text GuildNumberText;

    /// <summary>
    /// MyFriendPage passes SupperFriend as the detail callback, so on that page this action starts
    /// a gift.
    /// </summary>
    public System.Action<string> DeleteClick;
    public System.Action<string> DetailClick;

    #region Button

    public void OnButtonDetailClick() {
      this.DetailClick?.Invoke(InfoData.PlayerID);
    }

    public virtual void OnButtonDeleteClick() {
      this.DeleteClick?.Invoke(InfoData.PlayerID);
    }

    #endregion

    public void Refresh(FriendInfoData _data, System.Action<string> _onDeleteClick, System.Action<string> _onDetailClick) {
      // The base Data and the typed InfoData are set to the same object before the callbacks are
      // stored and the row is drawn.
      Data = InfoData = _data;
      this.DeleteClick = _onDeleteClick;
      this.DetailClick = _onDetailClick;
      OnRefresh();
    }

    public void Refresh(JSONObject _json, System.Action<string> _onDeleteClick, System.Action<string> _onDetailClick) {
      var friendData = new FriendInfoData();
      friendData.SetData(_json);
      Refresh(friendData, _onDeleteClick, _onDetailClick);
    }

    #region Override

    public override void OnRefresh() {
      var isNotEmpty = InfoData != null;
      // Equiped is false with no data or an empty equip, and it controls whether the equip level
      // text is shown.
      this.Equiped = isNotEmpty && !unitEquip.IsNullOrEmpty(InfoData.Equip);
      // With no data, the widgets keep whatever they last showed.
      if (isNotEmpty == false)
        return;

      ManagerBundle.GameBundle.GetSpriteAsync(InfoData.Charactor.Icon, E_BundleKind.Icon_Characters, this.ImageCharacter);
      // ImageEquip and ProfileIcon may be left unassigned; the other widgets are used without null
      // checks.
      if (ImageEquip != null) {
        ManagerBundle.GameBundle.GetSpriteAsync(InfoData.Equip.Icon, E_BundleKind.Icon_Equips, this.ImageEquip);
      }
      TextId.SetText(InfoData.PlayerID);
      PlayerSexual.SetEnum(InfoData.Gender);
      PropertyIcon.SetEnum((int)InfoData.Equip.Property);
      TextCharacterLevel.SetText("Lv." + InfoData.Charactor.Level);
      TextEquipLevel.SetText("Lv." + InfoData.Equip.Level);
      TextEquipLevel.SetActive(Equiped);
      TextPlayerName.SetText(InfoData.PlayerName);
      TextPlayerTime.SetText(Util.DateTimeHelper.GetFriendLoginTimeText(InfoData.LoginTime));
      if (this.ProfileIcon != null) {
        this.ProfileIcon.Refresh(new PlayerProfileInfo() { FacebookID = InfoData.PlatformId, PictureCode = InfoData.Avatar });
      }

      // The guild flag and name are shown only when the guild name is non-empty.
      if (string.IsNullOrEmpty(InfoData.GuildName)) {
        FlagIcon.SetActive(false);
        GuildNumberText.SetActive(false);
      } else {
        FlagIcon.SetActive(true);
        GuildNumberText.SetActive(true);
        GuildNumberText.SetText(InfoData.GuildName);
        FlagIcon.Refresh(InfoData.GuildType, InfoData.GuildColor);
      }
    }

    #endregion
  }
}
