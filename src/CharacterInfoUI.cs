/*
 * Fills the labels, icons, experience bar and leader button for one character. Refresh stores the
 * character and can capture its current buffed HP, ATK and DEF as a baseline; RefreshData then
 * writes the labels and RefreshExp sets the bar. Diff labels compare the current stats with that
 * baseline, so changes since the last reset show as green (+n) or red (-n). Passing null blanks
 * the texts and hides the icons. The leader button reflects whether the character's DataID equals
 * the player's SupportId, and clicking it asks the server to change the leader.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 角色資訊UI
/// </summary>
public class CharacterInfoUI : MonoBehaviour
{
    public Image ImageIcon;
    public Text TextName;
    public Text TextNickName;
    public Text TextBreed;
    public Text TextFeature;
    public Text TextMold;

    public Text TextLevel;
    public Text TextLevelShort;
    public Text TextLevelMaxLevel;
    public Text TextHp;
    public Text TextAtk;
    public Text TextDef;
    public Text TextSpeed;

    public Text TextBaseHp;
    public Text TextBaseAtk;
    public Text TextBaseDef;

    public EnumIcon MoodIcon;
    public EnumIcon GenderIcon;
    public EnumIcon PropertyBg;
    public Image ImageExpBar;

    /// <summary>
    /// These show the change since the baseline captured at the last Refresh with inReset.
    /// </summary>
    public Text TextHpDiff;
    public Text TextAtkDiff;
    public Text TextDefDiff;
    public Text TextSpeedAdd;

    public Text TextMood;
    /// <summary>
    /// These show the buffed value minus the base value and are hidden when that difference is not
    /// positive.
    /// </summary>
    public Text TextHpBuff;
    public Text TextAtkBuff;
    public Text TextDefBuff;
    public EnumIcon FeatureIcon;

    public Button ButtonLeader;
    public Image ImageLeaderOn;
    public Text TextExp;

    /// <summary>
    /// Set by Refresh, and read by RefreshButtonLeader and OnButtonLeaderClicked.
    /// </summary>
    public unitCharacter Data
    {
        get;
        protected set;
    }

    /// <summary>
    /// The baseline for the diff labels. Until the first reset these fields are 0, so a buffed HP
    /// of 120 shows as (+120).
    /// </summary>
    private int _oldHp;
    private int _oldAtk;
    private int _oldDef;

    /// <summary>
    /// 刷新
    /// </summary>
    /// <param name="inData"></param>
    public void Refresh( unitCharacter inData, bool inReset = false )
    {
        Data = inData;

        // A reset with null data keeps the previous baseline.
        if( inReset && Data != null )
        {
            _oldHp = Data.HpPlusBuff;
            _oldAtk = Data.AtkPlusBuff;
            _oldDef = Data.DefPlusBuff;
        }

        RefreshData( Data );
        RefreshExp( Data );
    }

    /// <summary>
    /// 取得加成文字
    /// </summary>
    /// <param name="inBaseValue"></param>
    /// <param name="inCurrentValue"></param>
    /// <returns></returns>
    protected string GetAddString( int inBaseValue, int inCurrentValue )
    {
        // Gives text only when the current value exceeds the base. For example, base 100 and
        // current 130 give "(30)", while equal or lower values give an empty string.
        if( inBaseValue >= inCurrentValue )
        {
            return string.Empty;
        }

        return "(" + ( inCurrentValue - inBaseValue ) + ")";
    }

    /// <summary>
    /// 刷新經驗
    /// </summary>
    /// <param name="inData"></param>
    protected void RefreshExp( unitCharacter inData )
    {
        if( ImageExpBar == null )
            return;

        // Null data empties the bar. TextExp has already been cleared by RefreshData.
        if( inData == null )
        {
            ImageExpBar.fillAmount = 0f;
            return;
        }

        // An ExpMax of 0 shows a full bar instead of dividing by zero. The float cast avoids
        // integer division, so Exp 30 of 120 gives 0.25.
        ImageExpBar.fillAmount = inData.ExpMax == 0 ? 1f : ( (float)inData.Exp / inData.ExpMax );
        UGui.UIHelper.SetText( TextExp, string.Format( "{0}/{1}", inData.Exp, inData.ExpMax ) );
    }

    /// <summary>
    /// 更新
    /// </summary>
    /// <param name="inData"></param>
    protected void RefreshData( unitCharacter inData )
    {
        if( inData == null )
        {
            UGui.UIHelper.SetText( TextName, string.Empty );
            UGui.UIHelper.SetText( TextNickName, string.Empty );
            UGui.UIHelper.SetText( TextBreed, string.Empty );
            UGui.UIHelper.SetText( TextFeature, string.Empty );
            UGui.UIHelper.SetText( TextMold, string.Empty );

            UGui.UIHelper.SetText( TextLevel, string.Empty );
            UGui.UIHelper.SetText( TextLevelShort, string.Empty );
            UGui.UIHelper.SetText( TextLevelMaxLevel, string.Empty );
            UGui.UIHelper.SetText( TextHp, string.Empty );
            UGui.UIHelper.SetText( TextAtk, string.Empty );
            UGui.UIHelper.SetText( TextDef, string.Empty );
            UGui.UIHelper.SetText( TextSpeed, string.Empty );
            UGui.UIHelper.SetText( TextExp, string.Empty );

            UGui.UIHelper.SetText( TextHpDiff, string.Empty );
            UGui.UIHelper.SetText( TextAtkDiff, string.Empty );
            UGui.UIHelper.SetText( TextDefDiff, string.Empty );

            UGui.UIHelper.SetText( TextMood, string.Empty );

            UGui.UIHelper.SetActive( MoodIcon, false );
            UGui.UIHelper.SetActive( GenderIcon, false );
            UGui.UIHelper.SetActive( PropertyBg, false );
            // Besides hiding PropertyBg, this resets its enum to None.
            UGui.UIHelper.SetEnum( PropertyBg, (int)ZalviMex.eUnitCharacter_PropertyType.None );
            UGui.UIHelper.SetActive( ImageIcon, false );
            UGui.UIHelper.SetActive( ButtonLeader, false );
        }
        else
        {
            var lvBaseHp = inData.BaseHP;
            var lvBaseAtk = inData.BaseAtk;
            var lvBaseDef = inData.BaseDef;

            var lvHp = inData.HpPlusBuff;
            var lvAtk = inData.AtkPlusBuff;
            var lvDef = inData.DefPlusBuff;

            UGui.UIHelper.SetText( TextName, inData.Name );
            // Falls back to the character's Name when no custom name is set.
            UGui.UIHelper.SetText( TextNickName, string.IsNullOrEmpty( inData.CustomName ) ? inData.Name : inData.CustomName );
            UGui.UIHelper.SetText( TextBreed, inData.Breed );
            // Localization keys are built from the enum's integer value, such as "Feature_"
            // followed by that number.
            UGui.UIHelper.SetText( TextFeature, LocalizeManager.Instance.GetMessage( "Feature_" + (int)inData.Feature ) );
            UGui.UIHelper.SetText( TextMold, LocalizeManager.Instance.GetMessage( "Mold_" + (int)inData.Mold ) );

            // A level of zero or less is shown as 1 in all three level labels.
            UGui.UIHelper.SetText( TextLevel, "Lv." + ( inData.Level <= 0 ? 1 : inData.Level ) );
            UGui.UIHelper.SetText( TextLevelShort, inData.Level <= 0 ? "1" : inData.Level.ToString() );
            UGui.UIHelper.SetText( TextLevelMaxLevel, string.Format( "{0}/{1}", inData.Level <= 0 ? 1 : inData.Level, inData.MaxLevel ) );
            UGui.UIHelper.SetText( TextHp, lvHp.ToString() );
            UGui.UIHelper.SetText( TextAtk, lvAtk.ToString() );
            UGui.UIHelper.SetText( TextDef, lvDef.ToString() );
            UGui.UIHelper.SetText( TextSpeed, inData.ShowSpeed );

            UGui.UIHelper.SetText( TextBaseHp, lvBaseHp.ToString() );
            UGui.UIHelper.SetText( TextBaseAtk, lvBaseAtk.ToString() );
            UGui.UIHelper.SetText( TextBaseDef, lvBaseDef.ToString() );

            // With a base of 100 and a buffed value of 130, the label shows +30. A difference of 0
            // or less hides the label.
            RefreshBuff( lvHp - lvBaseHp, TextHpBuff );
            RefreshBuff( lvAtk - lvBaseAtk, TextAtkBuff );
            RefreshBuff( lvDef - lvBaseDef, TextDefBuff );

            // Compares against the baseline captured at the last reset. Right after a reset all
            // three differences are 0 and the labels clear.
            RefreshDiff( lvHp - _oldHp, TextHpDiff );
            RefreshDiff( lvAtk - _oldAtk, TextAtkDiff );
            RefreshDiff( lvDef - _oldDef, TextDefDiff );

            UGui.UIHelper.SetText( TextMood, inData.MoodValue.ToString() );
            UGui.UIHelper.SetEnum( MoodIcon, (int)inData.Mood );
            UGui.UIHelper.SetEnum( GenderIcon, (int)inData.SexType );
            UGui.UIHelper.SetEnum( PropertyBg, (int)inData.Property );
            UGui.UIHelper.SetEnum( FeatureIcon, (int)inData.Feature );

            UGui.UIHelper.SetActive( MoodIcon, true );
            UGui.UIHelper.SetActive( GenderIcon, true );
            UGui.UIHelper.SetActive( PropertyBg, true );
            UGui.UIHelper.SetActive( FeatureIcon, true );
            UGui.UIHelper.SetActive( ImageIcon, true );
            UGui.UIHelper.SetActive( ButtonLeader, true );

            // Relies on Data already being set to inData by Refresh.
            RefreshButtonLeader();

            if( ImageIcon != null )
            {
                // Loads the character sprite into ImageIcon asynchronously.
                ManagerBundle.GameBundle.GetSpriteAsync( inData.Icon, E_BundleKind.Icon_Characters, ImageIcon, true );
            }
        }
    }

    /// <summary>
    /// 刷新按鈕
    /// </summary>
    protected void RefreshButtonLeader()
    {
        // Locks the button while this character is already the support character and shows the
        // leader marker only in that case.
        UGui.UIHelper.SetInteractable( ButtonLeader, Data.DataID != ManagerSave.Player.SupportId );
        UGui.UIHelper.SetActive( ImageLeaderOn, Data.DataID == ManagerSave.Player.SupportId );
    }

    /// <summary>
    /// 刷新數值差異
    /// </summary>
    /// <param name="inDiff"></param>
    /// <param name="inText"></param>
    public void RefreshDiff( int inDiff, Text inText )
    {
        // A positive difference shows green, as in "(+5)". A negative one shows red with its own
        // minus sign, as in "(-5)". Zero clears the text and leaves the color unchanged.
        if( inDiff > 0 )
        {
            UGui.UIHelper.SetColor( inText, ZalviMex.ColorSetting.Instance.GetTextColor( "TextGreen" ) );
            UGui.UIHelper.SetText( inText, "(+" + inDiff + ")" );
        }
        else if( inDiff < 0 )
        {
            UGui.UIHelper.SetColor( inText, ZalviMex.ColorSetting.Instance.GetTextColor( "TextRed" ) );
            UGui.UIHelper.SetText( inText, "(" + inDiff + ")" );
        }
        else
        {
            UGui.UIHelper.SetText( inText, string.Empty );
        }
    }

    /// <summary>
    /// 刷新數值buff
    /// </summary>
    /// <param name="inDiff"></param>
    /// <param name="inText"></param>
    public void RefreshBuff( int inDiff, Text inText )
    {
        // The text is written even when the label is hidden, so a hidden label can hold a value
        // such as "+0" or "+-3".
        UGui.UIHelper.SetActive( inText, inDiff > 0 );
        UGui.UIHelper.SetText( inText, string.Format( "+{0}", inDiff ) );
    }
	
	/// <summary>
	/// 按下隊長按鍵
	/// </summary>
	public void OnButtonLeaderClicked()
    {
        // Clicking the current support character does nothing. Data must be set, because it is
        // dereferenced before the null check below.
        if( Data.DataID == ManagerSave.Player.SupportId )
            return;

        if( Data != null )
        {
            ZalviMex.unitCharacterHelper.PlayVoiceWin( Data );
        }

        // The callback ignores inResult and just re-reads SupportId to redraw the button.
        ManagerConnect.Info.RequestChangeLeader( Data.DataID, delegate( bool inResult, ZalviMex.NetworkData.ResponseChangeLeader inResponse )
        {
            RefreshButtonLeader();
        });
    }
}
