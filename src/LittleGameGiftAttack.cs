/*
 * Runs a timed tapping mini-game in which each tap hits a gift object while a character reacts,
 * and the final tap count is mapped to a result tier. SetParam picks up the character id, GameInit
 * resets state, loads the character and prepares the panel with the tap button disabled, and
 * GameStart enables tapping and starts the time bar. Each tap goes through OnButtonTapClicked,
 * which updates the hint, progress bar and VFX, and ends the game early once the last tier's hit
 * count is reached; otherwise OnTimeOut ends it. GameEnd picks the result from Gift.Params, plays
 * the outcome, and fires the base end callback one second later.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Obrivel;
using ZalviMex;
using UGui;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class LittleGameGiftAttack : LittleGameBase
{
    public const string PetModuleData = "11001 SData";
    public const string PetModuleName = "11001";

    public Button ButtonTap;

    /// <summary>
    /// 消滅 VFX プレハブ
    /// </summary>
    public GameObject DestroyVfx;
    /// <summary>
    /// タップする毎びの VFX プレハブ
    /// </summary>
    public GameObject HitVfx;

    /// <summary>
    /// タップする毎びの VFX 生成先のタップ位置Random
    /// </summary>
    public Vector2 VfxRandomOffset;

    public GameObject Audio;
    public GiftAttack Gift;

    /// <summary>
    /// 専用キャラロダー
    /// </summary>
    public SourceLoader CharacterLoader;
    public MeshRenderer CharacterRenderer;

    public SkeletonAnimation CharacterSkeletion;
    public GameObject CharacterRoot;

    /// <summary>
    /// Index of the Gift.Params entry chosen by ProcessResult, or 5 when the count passes every
    /// entry; GetValue reports it.
    /// </summary>
    public int LotteryId { get; protected set; }
    /// <summary>
    /// Keeps no counter of its own and reads Gift.HitCount on every access.
    /// </summary>
    public int ClickCount { get { return Gift.HitCount; } }
    public int CharacterId { get; protected set; }
    public bool IsGameEnd { get; protected set; }
    /// <summary>
    /// Becomes true only through DoManualReturn, and AutoReturn reports it.
    /// </summary>
    public bool IsRewardFinshed { get; protected set; }

    /// <summary>
    /// 消滅完了時
    /// </summary>
    public bool IsCompletelyDestroyed { get; protected set; }

    /// <summary>
    /// Hit count of the last Gift.Params entry, which is where the gift is destroyed; Params must
    /// not be empty.
    /// </summary>
    public int DestroyCount { get { return Gift.Params[Gift.Params.Count - 1].HitCount; } }
    /// <summary>
    /// Base parsing runs first, then CharacterId is read, so SetData must run before GameInit loads
    /// the character.
    /// </summary>
    protected override void SetParam(JSONObject inParam)
    {
        base.SetParam(inParam);
        CharacterId = inParam.GetIntValue(ParamCharacterKey);
    }

    public void LoadCharacter(Canvas inPanelCanvas, int inCharacterId)
    {
        unitCharacter lCharacter = ManagerSave.Player.FindCharacter(inCharacterId);
        // A character the player doesn't own is built from the id alone, so its art can still be
        // resolved.
        if (lCharacter == null)
        {
            lCharacter = new unitCharacter();
            lCharacter.SetData(inCharacterId);
        }
        ArtSources lSource = unitCharacterHelper.CosplayArtSource(lCharacter);
        CharacterLoader.SetLoader(SourceLoader.E_SourceType.SpineData, lSource.Module.SpineName, lSource.Module.SkinName);

        //判定左右
        Vector3 lEuler = CharacterLoader.transform.localEulerAngles;
        // Facing comes from the y rotation: 0 when the battle mold data contains "(R)", 180
        // otherwise.
        lEuler.y = lCharacter.Info.BattleMold.sData.Contains("(R)") ? 0 : 180;
        CharacterLoader.transform.localEulerAngles = lEuler;
        Vector3 lScale = CharacterLoader.transform.localScale;
        // Scale x is forced positive so that facing depends only on the rotation and a negative
        // scale can't flip it back.
        lScale.x = Mathf.Abs(lScale.x);
        CharacterLoader.transform.localScale = lScale;

        CharacterRenderer.sortingLayerID = inPanelCanvas.sortingLayerID;
        // One sorting order above the panel canvas, so the mesh draws on top of that canvas's UI.
        CharacterRenderer.sortingOrder = inPanelCanvas.sortingOrder + 1;

        if (CharacterSkeletion != null)
            CharacterSkeletion.PlayAnim(ManagerInfo.Animation(E_Anim.Idle));

    }

    public override void GameInit(LittleGamePanel inPanel)
    {
        base.GameInit(inPanel);

        // End and destroy flags and the gift are cleared before each round; the tap button then
        // stays disabled until GameStart.
        IsGameEnd = false;
        IsCompletelyDestroyed = false;
        Gift.Reset();
        LoadCharacter(inPanel.PanelCanvas, CharacterId);

        LotteryId = 0;
        IsRewardFinshed = false;

        UIHelper.SetInteractable(ButtonTap, false);

        RootPanel.TapScalePlay(true, Vector3.one);
        RootPanel.TapFadePlay(true);
        RootPanel.SetTapImage(eLittleGameResult.Good);
        RootPanel.ShowTimeBar();
        RootPanel.SetGameHintMessage(eLittleHintType.FastClick);
        RootPanel.ShowHintMessage();
        RootPanel.ShowProgressBar();
        RootPanel.SetProgressActive();
        RootPanel.SetProgressBar(0);
        Singleton<AudioSingleton>.Instance.PlayPool(Audio);
    }

    public override int GetValue()
    {
        return LotteryId;
    }

    public override void GameStart()
    {
        UIHelper.SetInteractable(ButtonTap, true);
        RootPanel.TapScalePlay(true, Vector3.one);
        RootPanel.TapFadePlay(true);

        // OnTimeOut runs when Duration expires.
        RootPanel.PlayTimeBar(Duration, OnTimeOut);
    }

    public override bool AutoReturn
    {
        // Keeps the panel from returning on its own until DoManualReturn sets the flag.
        get { return IsRewardFinshed; }
    }

    public override void DoManualReturn()
    {
        IsRewardFinshed = true;
        RootPanel.ResetTapImageFade();
    }

    protected void OnTimeOut()
    {
        // A timeout that arrives after the gift was destroyed must not end the game a second time.
        if (IsGameEnd) return;
        GameEnd();
    }

    protected override void GameEnd()
    {
        // Set first so that OnTimeOut ignores a late timer callback.
        IsGameEnd = true;
        UIHelper.SetInteractable(ButtonTap, false);

        // The result has to be chosen before the panel shows MyResult and before the animation and
        // sound are picked from it.
        ProcessResult();

        if (RootPanel != null)
        {
            RootPanel.StopTimeBar();
            RootPanel.ShowTimeBar(false);
            RootPanel.ShowHintMessage(false);
            RootPanel.ShowProgressBar(false);
            RootPanel.EndTap();
            RootPanel.SetTapImage(MyResult, false);
            RootPanel.ScoreShowing();
        }

        string lAnim =
            MyResult == eLittleGameResult.Perfect ? E_Anim.Win.ToString() :
            E_Anim.Weak.ToString(); ;
        if (CharacterSkeletion != null)
            CharacterSkeletion.PlayAnim(lAnim);

        // Any result other than Bad, Good included, plays the win sound.
        bool lVictory = MyResult != eLittleGameResult.Bad;
        Singleton<AudioSingleton>.Instance.Play(lVictory ? WinSfx : LoseSfx);

        // base.GameEnd and its end callback wait one second so that the end animation and score
        // can play first.
        StartCoroutine(DelayGameEnd(1.0f));
    }

    IEnumerator DelayGameEnd(float inSec)
    {
        yield return new WaitForSeconds(inSec);
        base.GameEnd();
    }

    public override void ClosePanel()
    {
    }

    private void ProcessResult()
    {
        // Takes the first entry whose HitCount is at least ClickCount. With hit counts 5, 10 and
        // 20 and 7 taps, entry 0 is skipped (7 > 5), and entry 1 sets the result and gives
        // LotteryId 1.
        for (int i = 0; i < Gift.Params.Count; i++)
        {
            GiftAttack.GiftParam lParam = Gift.Params[i];
            if (ClickCount > lParam.HitCount)
                continue;

            MyResult = lParam.Result;

            LotteryId = i;
            return;
        }
        // Reached only when the count is above every entry: Perfect, with LotteryId 5.
        MyResult = eLittleGameResult.Perfect;
        LotteryId = 5;
    }

    public void OnButtonTapClicked()
    {
        Gift.OnHit();
        RefreshText();
        // The float cast keeps the ratio fractional: 10 of 20 hits gives 0.5 rather than integer
        // 0.
        RootPanel.SetProgressBar(ClickCount / (float)DestroyCount);

        // The flag lets the destroy branch run once; any later tap falls into the else branch.
        if (!IsCompletelyDestroyed && ClickCount >= DestroyCount)
        {
            IsCompletelyDestroyed = true;

            PlayVfx(DestroyVfx, Gift.transform, Vector3.zero, 3);

            GameEnd();
        }
        else
        {
            // Random.Range(0, 2) returns 0 or 1, so this picks Fear or the E_Anim value right
            // after it with even odds.
            E_Anim lAnimation = E_Anim.Fear + (Random.Range(0, 2) > 0 ? 0 : 1);

            if (CharacterSkeletion != null)
                CharacterSkeletion.PlayAnim(ManagerInfo.Animation(lAnimation), 3,
                    CharacterToIdle, false);

            // Random spot within plus or minus VfxRandomOffset on each axis; an offset of (20, 10)
            // gives x in [-20, 20] and y in [-10, 10].
            Vector3 lPos = new Vector3(Random.Range(-VfxRandomOffset.x, VfxRandomOffset.x), Random.Range(-VfxRandomOffset.y, VfxRandomOffset.y), 0);
            PlayVfx(HitVfx, Gift.transform, lPos, 3);
        }
    }

    private void CharacterToIdle()
    {
        if (CharacterSkeletion != null)
            CharacterSkeletion.PlayAnim(ManagerInfo.Animation(E_Anim.Idle), 2f, true);
    }

    public void RefreshText()
    {
        // Uses the same first-match rule as ProcessResult and stops at that entry; results other
        // than Good, Great and Perfect, or a count above every entry, leave the panel unchanged.
        foreach (GiftAttack.GiftParam lParam in Gift.Params)
        {
            if (ClickCount > lParam.HitCount) continue;

            switch (lParam.Result)
            {
                case eLittleGameResult.Good:
                    RootPanel.SetTapImage(eLittleGameResult.Good, false);
                    RootPanel.SetGameHintMessage(eLittleHintType.GoodClick);
                    break;
                case eLittleGameResult.Great:
                    RootPanel.SetTapImage(eLittleGameResult.Great, false);
                    RootPanel.SetGameHintMessage(eLittleHintType.GreatClick);
                    break;
                case eLittleGameResult.Perfect:
                    RootPanel.SetTapImage(eLittleGameResult.Perfect, false);
                    RootPanel.SetGameHintMessage(eLittleHintType.PerfectClick);
                    break;
            }
            break;
        }
    }

    /// <summary>
    /// VFX プレハブから生成、SortOrder の調整をします。
    /// </summary>
    public GameObject PlayVfx(GameObject inPrefab, Transform inParent, Vector3 inPos, int inSortOrderOffset)
    {
        // A missing prefab or a failed spawn returns null without touching sorting.
        if (inPrefab == null)
        {
            return null;
        }
        GameObject lVfx = Singleton<VisualEffectSingleton>.Instance.Play(inPrefab, inPos, Vector3.zero, true);
        if (lVfx == null)
        {
            return null;
        }
        // Without a panel, it falls back to the shared CanvasControl canvas and its last sort
        // order.
        Canvas lCanvas = RootPanel == null ? CanvasControl.Instance.Canvas : RootPanel.PanelCanvas;
        int lSortOrder = RootPanel == null ? CanvasControl.Instance.LastSortOrder : RootPanel.PanelCanvas.sortingOrder;

        // Particle renderers move to the chosen sorting layer at the base order plus the offset,
        // so panel order 10 with offset 3 gives 13.
        CanvasControl.ParticleRendererResort(lVfx, gameObject.layer, lCanvas.sortingLayerName, lSortOrder + inSortOrderOffset);

        // With worldPositionStays false the local values are kept, so the spawned transform ends
        // up placed relative to inParent.
        lVfx.transform.SetParent(inParent, false);
        return lVfx;
    }
}
