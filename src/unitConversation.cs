/*
 * Defines dialogue data: a baseConversation holds ordered baseTalk lines, each with a speaker ID,
 * seat, expression, audio, background, effects and an optional gift. Localized name and text are
 * looked up by keys built from the conversation ID and the talk's index. ReIndex keeps those keys
 * in step after talks are added or moved. ShowText inserts the player's name, and
 * FirstTalkHaveBackground tells whether the opening line sets a background.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

#region 一段對話  = 對話人 + 文字

[Serializable]
public struct baseTalk
{
    public const string LocalizeKeyCharacterName = "{0}_{1:00}_CharacterName";
    /// <summary>
    /// {1:00} pads to two digits: ConversationId 12 with TalkId 3 gives "12_03_Text".
    /// </summary>
    public const string LocalizeKeyText = "{0}_{1:00}_Text";

    public baseLocalMessage LocalizeCharacterName;
    public baseLocalMessage LocalizeText;

    public int ConversationId;
    public int TalkId;

    public int CharacterID; //改成 不靠對話人 而是靠人物ID,對話裏所出現的任一人物都只需要設立到CharacterList 就可以了
    public E_Seat Seat;
    public string Facial;
    public E_Mood Mood;
    public string AudioPrefab;
    public float AudioDelay;

    /// <summary>@20130821 戰鬥背景音樂</summary>
    public string BGM;

    public ePlayTextSpeed eSpeed;    
    public string BackGround;
    public eInterludeType eInterlude;    
    public eTalkEffect eEffectType;
    public E_Seat eEffectPos;
    public string FaceOff;
    public E_Seat ExitSeat;
    public bool SwitchDisplayMode;
    public E_OwnerKind GiftType;
    public int GiftID;
    public int GiftCount;
    public bool CanSkip;
    public bool ShowClickHint;
    public string VoicePrefab;

    public string KeyCharacterName { get { return string.Format(LocalizeKeyCharacterName, ConversationId, TalkId); } }
    public string CharacterName { get { return LocalizeCharacterName.GetMessage(); } }
    public string KeyText { get { return string.Format(LocalizeKeyText, ConversationId, TalkId); } }
    public string Text { get { return LocalizeText.GetMessage(); } }
    public string ShowText
    {
        get
        {
            string showWords = string.Empty;            
            // Replaces every occurrence of the placeholder tag with the player name from the save.
            showWords = Text.Replace("[s]playname[/s]", ManagerSave.Player.PlayerName);
            return showWords;
        }
    }

    /// <summary>
    /// Not all defaults are zero: GiftCount is 1, CanSkip is true and speed is Normal.
    /// ConversationId and TalkId are left as they were; ReIndex sets them.
    /// </summary>
    public void Init()
    {
        LocalizeCharacterName = default(baseLocalMessage);
        LocalizeText = default(baseLocalMessage);
        CharacterID = 0;
        Seat = E_Seat.None;
        Facial = string.Empty;
        Mood = E_Mood.None;
        AudioPrefab = string.Empty;
        AudioDelay = 0;
        BGM = string.Empty;
        eSpeed = ePlayTextSpeed.Normal;
        BackGround = string.Empty;
        eInterlude = eInterludeType.None;
        eEffectType = eTalkEffect.None;
        eEffectPos = E_Seat.None;
        FaceOff = string.Empty;
        ExitSeat = E_Seat.None;
        SwitchDisplayMode = false;
        GiftType = E_OwnerKind.None;
        GiftID = 0;
        GiftCount = 1;
        CanSkip = true;
        ShowClickHint = false;
        VoicePrefab = string.Empty;

        LocalizeCharacterName = default(baseLocalMessage);
        LocalizeText = default(baseLocalMessage);
    }
}
#endregion

#region 一段對話  = 對話人 + 文字
[Serializable]
public struct baseConversation
{
    public const string LocalizeKeyName = "{0}_Name";

    public enum ELocalizeFiled
    {
        Name,
    }

    public baseLocalMessage LocalizeName;

    public int ID;
    public E_TalkType TType;
    public List<baseTalk> Talks;
    public bool Enable;
    public bool IsForcePerform;
    public bool IsRandomType;
    public E_BundleKind BundleKind;

    public string KeyName { get { return string.Format(LocalizeKeyName, ID); } }
    public string Name { get { return LocalizeName.GetMessage(); } }
    public void Init()
    {
        this.ID = 0;
        this.TType = E_TalkType.MainTalk;
        this.Talks = new List<baseTalk>();
        this.Enable = true;
        this.IsForcePerform = false;
        this.IsRandomType = false;
        this.BundleKind = E_BundleKind.Voice_Ch1;

        LocalizeName = default(baseLocalMessage);
    }
    public void ReIndex()
    {
        if (null == Talks) return;
        for (int i = 0; i < Talks.Count; i++)
        {
            // baseTalk is a struct, so the list indexer returns a copy. The copy must be changed
            // and written back, or the new IDs would be lost.
            baseTalk t = Talks[i];
            t.ConversationId = ID;
            t.TalkId = i;
            Talks[i] = t;
        }
    }

    public bool FirstTalkHaveBackground
    {
        get
        {
            // Bubble talks and a null or empty Talks list never count. Otherwise the first talk's
            // background must be non-empty and not "0".
            if (TType == E_TalkType.BubbleTalk
                || null == Talks
                || Talks.Count == 0)
            {
                return false;
            }
            string bgPath = Talks[0].BackGround;
            if (string.IsNullOrEmpty(bgPath) || bgPath.Equals("0"))
                return false;
            return true;
        }
    }
}
#endregion

public class unitConversation
{

}
