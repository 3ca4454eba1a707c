/*
 * Loads the game's static data tables once at startup and serves them to the rest of the game
 * through lookup methods. ReadFile is a coroutine that walks a fixed list of read requests,
 * fetches each named asset from Resources or from the "gamedata" bundle, and hands it to a reader
 * that fills one static or instance collection. Once every request has run, IsReady turns true.
 * After that the getters search those collections by ID, enum index or filter, and most return the
 * stored lists themselves. The first ManagerData to run Awake or Init becomes the shared GameData
 * instance that callers go through.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Diagnostics;
using AssetBundles;
using UGui;
using static ManagerBundle;
using Util;

/// <summary>
/// 管理所有實作 ScriptableObject 的類別資料
/// </summary>
public class ManagerData : MonoBehaviour
{

    /// <summary>
    /// Shared instance set by Init; it stays on the first component that initialised and is never
    /// replaced by later ones.
    /// </summary>
    public static ManagerData GameData = null;
    /// <summary>
    /// Backing flag for IsReady; it starts false and only ReadFile sets it, after the last request
    /// has been processed.
    /// </summary>
    private static bool m_isReady = false;

    private static int[][] dStarPrice;
    public ManagerData()
    {
    }

    /// <summary>
    /// Callers poll this to know whether the collections below have been filled; the setter is
    /// public, so any code can reset or force it.
    /// </summary>
    public static bool IsReady
    {
        get { return m_isReady; }
        set { m_isReady = value; }
    }

    //GrowLists是為了assetimport，一次全資料先全部load，不然使用GetClass之類的function的時候每一次都會load
    private static List<baseClass> _growLists = null;
    /// <summary>
    /// Lazily builds a placeholder list with one Init'ed baseClass per E_GrowClass value, so
    /// GetClass can index it before ReadClass runs; ReadClass later replaces the whole list with
    /// file data, whose order must then match the enum for the (int) indexing in GetClass to land
    /// on the right entry.
    /// </summary>
    public static List<baseClass> GrowLists
    {
        get
        {
            if (_growLists != null)
            {
                return _growLists;
            }
            else
            {
                _growLists = new List<baseClass>();
                int iLen = System.Enum.GetValues(typeof(E_GrowClass)).Length;
                for (int n = 0; n < iLen; n++)
                {
                    baseClass _class = new baseClass();
                    _class.Init();
                    _growLists.Add(_class);
                }
                return _growLists;
            }
        }
    }
    //地圖事件列表
    public List<baseMap> dMap = new List<baseMap>();
    //票券列表
    public List<baseTicket> dTicket = new List<baseTicket>();
    //委派事件
    public List<baseDespatch> dDespatch = new List<baseDespatch>();
    //情報聯動活動
    public List<baseRaidEvent> dRaidEvent = new List<baseRaidEvent>();
    //情報聯動BOSS
    public List<baseRaidBoss> dRaidBoss = new List<baseRaidBoss>();
    //開啟系統的事件狀況
    public List<int> dSystemOpenEventList = new List<int>();
    //活動模式 所對應地圖事件資料
    public List<MapEventGroupData> dMapEventGroupDataList = new List<MapEventGroupData>();
    #region 啟動讀檔
    /// <summary>
    /// These static lists start empty and are swapped wholesale by the read callbacks in ReadFile,
    /// so a lookup before ReadFile reaches the matching request searches an empty list and gets
    /// null or an empty result.
    /// </summary>
    private static List<baseCharacter> dCharacters = new List<baseCharacter>();

    private static List<baseEquip> dEquips = new List<baseEquip>();
    private static List<baseItem> dItems = new List<baseItem>();
    private static List<baseMaterial> dMaterials = new List<baseMaterial>();

    private static List<baseSkill> dSkills = new List<baseSkill>();
    public static List<baseEvent> dEvents = new List<baseEvent>();

    private static List<baseConversation> dConversations = new List<baseConversation>();
    public static List<baseMix> dMixs = new List<baseMix>();
    private static List<baseMission> dMissions = new List<baseMission>();
    private static List<baseAchievement> dAchievement = new List<baseAchievement>();
    private static List<baseSkilltree> dSkilltree = new List<baseSkilltree>();
    private static List<baseAI> dEnemyAI = new List<baseAI>();
    private static List<unitTips> dTips = new List<unitTips>();


    /// <summary>
    /// Parameter values keyed by ParaKey; filled only by ReadParameter and read through
    /// GetParameterValue / GetParameterInt.
    /// </summary>
    private static Dictionary<string, float> gParameter = new Dictionary<string, float>();
    private static List<baseParaBiscuit> dParaBiscuit = new List<baseParaBiscuit>();
    /// <summary>
    /// Localised messages keyed by message key; ReadLocalMessage replaces the whole dictionary
    /// rather than merging into it.
    /// </summary>
    public static Dictionary<string, baseLocalMessage> dMessageList = new Dictionary<string, baseLocalMessage>();
    private static List<baseLottery> dGachaData = new List<baseLottery>();
    private static List<baseDaily> dDaily = new List<baseDaily>();

    private static List<ShopProduct> dShop = new List<ShopProduct>();
    private static List<baseShopItem> dShopItem = new List<baseShopItem>();

    private static List<SkillSettingData> dSkillKindList = new List<SkillSettingData>();
    private static List<baseLeader> dLeaderSkillList = new List<baseLeader>();
    private static List<baseChocoRemind> dChocoRemindList = new List<baseChocoRemind>();

    private static List<baseAlbumTeam> dAlbumTeam = new List<baseAlbumTeam>();

    private static List<baseEventReward> dEventRewardList = new List<baseEventReward>();

    //儲存裝飾物資料
    private static List<baseDecoration> dDecorationList = new List<baseDecoration>();

    //儲存活動的資料
    public static List<unitActivity> dActivityList = new List<unitActivity>();

    //儲存會社增加的素材
    private static List<unitGuildItem> dGuildItemList = new List<unitGuildItem>();

    //儲存新戰鬥物資料
    private static List<unitBattle> dBattleList = new List<unitBattle>();

    private static List<unitNewStarReward> dNewStarList = new List<unitNewStarReward>();

    private static List<unitCosplay> dCosplayList = new List<unitCosplay>();
    private static List<unitPlayerPicture> dPlayerPicList = new List<unitPlayerPicture>();
    #endregion

    #region ReadDataList
    
    
    /// <summary>
    /// Registers this component as GameData only when no instance exists yet, so duplicate
    /// ManagerData objects leave the first one in place.
    /// </summary>
    void Awake()
    {
        if (GameData == null)
        {
            Init();
        }
    }
    /// <summary>
    /// Can also be called directly before Awake; the early return keeps the first assigned
    /// instance.
    /// </summary>
    public void Init()
    {
        if (GameData != null) return;
        GameData = this;
    }


    /// <summary>
    /// Coroutine meant to run once at startup; each request is processed in list order, so readers
    /// that depend on earlier data (for example anything needing parameters) must come after the
    /// Parameter request, and IsReady is only set after the final request returns.
    /// </summary>
    public IEnumerator ReadFile()
    {
        #region 讀檔進度紀錄
        Stopwatch sw = new Stopwatch();
        sw.Start();
        #endregion
        // Each entry pairs an asset name with a reader: plain DataReadRequest entries call a
        // custom method here, while AutoDataReadRequest<T> entries hand a parsed List<T> to a
        // lambda that replaces the target collection; the map event group entry uses a literal
        // name instead of an E_Datas value.
        List<DataReadRequest> requestList = new List<DataReadRequest>()
        {
                new DataReadRequest(E_Datas.Tips.ToString(), ReadTips),
                new AutoDataReadRequest<baseCharacter>(E_Datas.Characters.ToString(), (inDatas) => { dCharacters = inDatas; }),
                new AutoDataReadRequest<baseEquip>(E_Datas.Equips.ToString(), (inDatas) => { dEquips = inDatas; }),
                new AutoDataReadRequest<baseItem>(E_Datas.Items.ToString(), (inDatas) => { dItems = inDatas; }),
                new AutoDataReadRequest<baseMaterial>(E_Datas.Materials.ToString(), (inDatas) => { dMaterials = inDatas; }),
                new AutoDataReadRequest<baseShopItem>(E_Datas.ShopItems.ToString(), (inDatas) => { dShopItem = inDatas; }),
                new AutoDataReadRequest<baseSkill>(E_Datas.Skills.ToString(), (inDatas) => { dSkills = inDatas; }),
                new AutoDataReadRequest<baseEvent>(E_Datas.Events.ToString(), (inDatas) => { dEvents = inDatas; }),
                new DataReadRequest(E_Datas.Classes.ToString(), ReadClass),
                new AutoDataReadRequest<baseConversation>(E_Datas.Conversation.ToString(), (inDatas) => { dConversations = inDatas; }),
                new AutoDataReadRequest<baseMission>(E_Datas.Missions.ToString(), (inDatas) => { dMissions = inDatas; }),
                new AutoDataReadRequest<baseMix>(E_Datas.Mix.ToString(), (inDatas) => { dMixs = inDatas; }),
                new AutoDataReadRequest<baseAchievement>(E_Datas.Achievement.ToString(), (inDatas) => { dAchievement = inDatas; }),
                new AutoDataReadRequest<baseSkilltree>(E_Datas.Skilltree.ToString(), (inDatas) => { dSkilltree = inDatas; }),
                new AutoDataReadRequest<baseAI>(E_Datas.EnemyAI.ToString(), (inDatas) => { dEnemyAI = inDatas; }),
                new DataReadRequest(E_Datas.Parameter.ToString(), ReadParameter),
                new AutoDataReadRequest<ShopProduct>(E_Datas.Shop.ToString(), (inDatas) => { dShop = inDatas; }),
                new DataReadRequest(E_Datas.Dailys.ToString(), ReadDaily),
                new DataReadRequest(E_Datas.Message.ToString(), ReadLocalMessage),
                new AutoDataReadRequest<SkillSettingData>(E_Datas.SkillSetting.ToString(), (inDatas) => { dSkillKindList = inDatas; }),
                new AutoDataReadRequest<baseLottery>(E_Datas.Lottery.ToString(), (inDatas) => { dGachaData = inDatas; }),
                new AutoDataReadRequest<baseLeader>(E_Datas.LeaderSkill.ToString(), (inDatas) => { dLeaderSkillList = inDatas; }),
                new AutoDataReadRequest<baseChocoRemind>(E_Datas.ChocoRemind.ToString(), (inDatas) => { dChocoRemindList = inDatas; }),
                new AutoDataReadRequest<baseAlbumTeam>(E_Datas.AlbumTeam.ToString(), (inDatas) => { dAlbumTeam = inDatas; }),
                new AutoDataReadRequest<baseEventReward>(E_Datas.EventReward.ToString(), (inDatas) => { dEventRewardList = inDatas; }),
                new AutoDataReadRequest<baseDecoration>(E_Datas.Decoration.ToString(), (inDatas) => { dDecorationList = inDatas; }),
                new AutoDataReadRequest<baseMap>(E_Datas.Map.ToString(), (inDatas) => { dMap = inDatas; }),
                new AutoDataReadRequest<baseTicket>(E_Datas.Ticket.ToString(), (inDatas) => { dTicket = inDatas; }),
                new AutoDataReadRequest<baseDespatch>(E_Datas.Despatch.ToString(), (inDatas) => { dDespatch = inDatas; }),
                new AutoDataReadRequest<unitActivity>(E_Datas.Activity.ToString(), (inDatas) => { dActivityList = inDatas; }),
                new AutoDataReadRequest<baseRaidEvent>(E_Datas.RaidEvent.ToString(), (inDatas) => { dRaidEvent = inDatas; }),
                new AutoDataReadRequest<baseRaidBoss>(E_Datas.RaidBoss.ToString(), (inDatas) => { dRaidBoss = inDatas; }),
                new AutoDataReadRequest<unitGuildItem>(E_Datas.GuildItem.ToString(), (inDatas) => { dGuildItemList = inDatas; }),
                new AutoDataReadRequest<unitBattle>(E_Datas.NewBattle.ToString(), (inDatas) => { dBattleList = inDatas; }),
                new AutoDataReadRequest<unitNewStarReward>(E_Datas.NewStarReward.ToString(), (inDatas) => { dNewStarList = inDatas; }),
                new AutoDataReadRequest<unitCosplay>(E_Datas.Cosplay.ToString(), (inDatas) => { dCosplayList = inDatas; }),
                new AutoDataReadRequest<MapEventGroupData>("MapEventGroup", (inDatas) => { dMapEventGroupDataList = inDatas; }),
                new AutoDataReadRequest<unitPlayerPicture>(E_Datas.PlayerPicture.ToString(), (inDatas) => { dPlayerPicList = inDatas; })
        };

        // The loading bar is sized to the request count so it advances one step per table; a null
        // panel just skips all progress updates.
        LoadingPanel panel = CanvasControl.Instance.ShowPanel<LoadingPanel>("UGuiPrefabs/LoadingPanel", null);
        if (panel != null)
        {
            panel.Refresh(LoadingParam.AssetBundleParam);
            panel.ReSetBar(requestList.Count, eLoadingPercent.OneByOne);
            panel.ShowBar();
        }

        // Each iteration first updates the label, then yields a frame so the label can render
        // before the possibly blocking read.
        foreach (var request in requestList)
        {
            if (panel != null)
            {
                panel.SetDescription("Asset reading: " + request.DataName);
            }

            yield return new WaitForEndOfFrame();

            // NoBundle的時候，基本上會把所有資料一併讀出
            if (AssetBundleManager.IsGameDataNoBundle)
            {
                // Without bundles the reader runs synchronously on the TextAsset loaded by name
                // from Resources.
                TextAsset file = Resources.Load<TextAsset>(request.GetAssetName());
                request.FileReader(file);
            }
            else
            {
                // With bundles the read is delegated to the bundle loader coroutine, which
                // receives the reader as its callback; the loop waits for it to finish before
                // moving on.
                yield return StartCoroutine(GameBundle.BundleLoadDataFile("gamedata", request.GetAssetName(), request.FileReader));
            }

            if (panel != null)
            {
                // Advances the bar once for the request just handled.
                panel.UpdateBar(0f);
            }

            yield return new WaitForEndOfFrame();
        }
#region 讀檔進度紀錄
        sw.Stop();
#endregion
        // One more frame is yielded after the stopwatch stops, so the time logged below covers
        // only the reads.
        yield return new WaitForEndOfFrame();
        UnityEngine.Debug.Log("Read all datas done! Spend time: " + sw.ElapsedMilliseconds + " ms");

        // Setting the flag last guarantees every collection above has been assigned before callers
        // see IsReady as true.
        IsReady = true;
    }

    /// <summary>
    /// Converts the asset text with valvatecCryptography.BinaryToObject and parses the result as
    /// ClassDatas JSON, then makes its Datas the new GrowLists contents, replacing any placeholder
    /// list built earlier.
    /// </summary>
    void ReadClass(TextAsset _file)
    {
        string planePara = valvatecCryptography.BinaryToObject(_file.text).ToString();//二進位解密
        ClassDatas newClass = JsonUtility.FromJson<ClassDatas>(planePara);
        _growLists = newClass.Datas;
    }

    /// <summary>
    /// Converts the text the same way as ReadClass, then wraps each baseTips in a unitTips; the
    /// list is cleared first so a repeated read does not duplicate tips.
    /// </summary>
    void ReadTips(TextAsset inAsset)
    {
        string planePara = valvatecCryptography.BinaryToObject(inAsset.text).ToString();//二進位解密
        ListData<baseTips> newTips = JsonUtility.FromJson<ListData<baseTips>>(planePara);
        dTips.Clear();

        foreach (var tip in newTips.Datas)
        {
            unitTips unit = new unitTips();
            unit.Info = tip;
            dTips.Add(unit);
        }
    }
    /// <summary>
    /// Must run after the Tips request in ReadFile; before that dTips is empty and nothing loads.
    /// </summary>
    public void LoadTipIcons()
    {
        foreach (var obj in dTips)
        {
            obj.LoadIcon();
        }
    }

    //---- 參數 ---> 參數 + 補餅乾參數 + 開啟系統活動補償參數讀取
    void ReadParameter(TextAsset _file)
    {
        // All three target collections are cleared first, so the read fully replaces earlier
        // parameter, biscuit and system-lock data.
        gParameter.Clear();
        dParaBiscuit.Clear();
        dSystemOpenEventList.Clear();

        //解密
        string planePara = valvatecCryptography.BinaryToObject(_file.text).ToString();
        // The converted text is parsed as a JSON object holding "Parameter" and "Biscuit" arrays.
        JSONObject atkData = new JSONObject(planePara, -2);
        for (int n = 0; n < atkData["Parameter"].Count; n++)
        {
            var tempData = new baseParameter();
            tempData.Init(atkData["Parameter"][n]);
            // Each element adds its ParaKey/ParaValue pair; Dictionary.Add throws if two elements
            // share a ParaKey, which stops the rest of this read.
            gParameter.Add(atkData["Parameter"][n]["ParaKey"].str, atkData["Parameter"][n]["ParaValue"].f);
        }

        // Biscuit entries keep their full parsed objects in file order.
        for (int n = 0; n < atkData["Biscuit"].Count; n++)
        {
            var tempData = new baseParaBiscuit();
            tempData.Init(atkData["Biscuit"][n]);
            dParaBiscuit.Add(tempData);
        }

        //先把關閉系統相關活動的數量
        int iSystemOpenMaxCount = GetParameterInt("SystemLockNum");
        // Needs the parameters above already in gParameter; with SystemLockNum = 3 the loop reads
        // SystemLock1, SystemLock2 and SystemLock3, and a missing key adds 0 and logs a warning
        // through GetParameterValue.
        for (int i = 0; i < iSystemOpenMaxCount; i++)
        {
            string paraKey = string.Format("{0}{1}", "SystemLock", i + 1);
            int paraValue = GetParameterInt(paraKey);
            //進行加入動作
            dSystemOpenEventList.Add(paraValue);
        }
    }

    /// <summary>
    /// The whole file is parsed into one baseDaily, so after this read dDaily holds exactly one
    /// entry.
    /// </summary>
    void ReadDaily(TextAsset _file)
    {
        dDaily.Clear();
        //解密
        string planePara = valvatecCryptography.BinaryToObject(_file.text).ToString();
        JSONObject atkData = new JSONObject(planePara, -2);
        baseDaily tempData = new baseDaily();
        tempData.Init(atkData);
        dDaily.Add(tempData);
    }
    //在開始時就會先將多語系資料併入dMessageList，關閉遊戲時清空
    void ReadLocalMessage(TextAsset _file)
    {
        // LocalizeDataReader builds the message dictionary from the asset, and LocalizeManager is
        // notified only after dMessageList has been replaced, so its handler sees the new
        // messages.
        var datareader = new LocalizeDataReader(_file);
        dMessageList = datareader.Datas;
        LocalizeManager.Instance.OnReadLocalMessage();
    }


    #endregion
    #region getters
    /// <summary>
    /// Returns the stored list itself, so changes made by the caller affect every later lookup.
    /// </summary>
    public List<baseCharacter> DataCharacters
    {
        get {
            return dCharacters;           
        }

    }
    public List<baseEquip> DataEquips
    {
        get
        {
            return dEquips;
        }

    }
    public List<baseItem> DataItems
    {
        get
        {
            return dItems;
        }

    }
    public List<baseMaterial> DataMaterials
    {
        get
        {
            return dMaterials;
        }

    }
    public List<baseLottery> DataGachas
    {
        get
        {
            return dGachaData;
        }
    }

    /// <summary>
    /// List.Find returns the first entry with a matching ID, or null when none matches or before
    /// the Characters table is read.
    /// </summary>
    public baseCharacter GetCharacter(int _dataID)
    {
        return dCharacters.Find(x => x.ID == _dataID);
    }
    public baseSkill GetSkill(int _dataID)
    {
        return dSkills.Find(x => x.ID == _dataID);
    }
    /// <summary>
    /// Unlike GetCharacter, this never returns null.
    /// </summary>
    public baseEquip GetEquip(int _dataID)
    {
        // Callers read an unknown equipment as one with ID 0.
        return dEquips.Find(x => x.ID == _dataID) ?? new baseEquip();
    }
    public baseItem GetItem(int _dataID)
    {
        return dItems.Find(x => x.ID == _dataID);
    }
    public baseMaterial GetMaterial(int _dataID)
    {
        return dMaterials.Find(x => x.ID == _dataID);
    }
    public baseEvent GetEvent(int _dataID)
    {
        // Callers read an unknown event as one with ID 0.
        return dEvents.Find(x => x.ID == _dataID) ?? new baseEvent();
    }

    /// <summary>
    /// Per-instance caches built from the static dEvents; they stay null until the first read of
    /// AllActivityEvents or AllMainBattleEvents.
    /// </summary>
    private List<baseEvent> _allActivityEvents = null;
    private List<baseEvent> _allMainBattleEvents = null;

    /// <summary>
    /// Rebuilds both caches in one pass over dEvents, keeping its order; Activity and Battle are
    /// different Kind values, so an event lands in at most one list.
    /// </summary>
    protected void SplitEvents()
    {
        _allActivityEvents = new List<baseEvent>();
        _allMainBattleEvents = new List<baseEvent>();

        for (int i = 0; i < dEvents.Count; i++)
        {
            var ev = dEvents[i];

            // Activity-kind events are kept only if bActivityBattle is set, so non-battle activity
            // events are left out.
            if (ev.Kind == E_EventKind.Activity && ev.bActivityBattle)
            {
                _allActivityEvents.Add(ev);
            }

            // Battle-kind events are kept only if Enable is set.
            if (ev.Kind == E_EventKind.Battle && ev.Enable) 
            {
                _allMainBattleEvents.Add(ev);
            }
                
        }
    }


    /// <summary>
    /// 取出所有類型是活動戰鬥(Activity)以及是否為活動戰鬥(bActivityBattle)中為真的事件
    /// </summary>
    public List<baseEvent> AllActivityEvents
    {
        // The first access fills both caches from the current dEvents and later accesses return
        // the same list objects; reading before the Events request has run caches empty lists.
        get
        {
            if (_allActivityEvents != null)
            {
                return _allActivityEvents;
            }
            else
            {
                SplitEvents();
                return _allActivityEvents;
            }
        }
    }

    /// <summary>
    /// 取出所有類型是戰鬥(Battle)並且是活動(Enable)中的事件
    /// </summary>
    public List<baseEvent> AllMainBattleEvents
    {
        // Shares the SplitEvents cache with AllActivityEvents, so whichever is read first fills
        // both.
        get
        {
            if (_allMainBattleEvents != null)
            {
                return _allMainBattleEvents;
            }
            else
            {
                SplitEvents();
                return _allMainBattleEvents;
            }
        }
    }

    /// <summary>
    /// 依章節取得主線事件
    /// </summary>
    /// <param name="chapterindex"> 章節 </param>
    /// <returns></returns>
    public List<baseEvent> GetMainBattleEventsByChapterIndex(int chapterindex)
    {
        // Builds a new list on each call, so callers may change it without touching the cache.
        var results = new List<baseEvent>();
        var AllbMainBattleEvents = AllMainBattleEvents;

        for (int i = 0; i < AllbMainBattleEvents.Count; i++)
        {
            baseEvent battle = AllbMainBattleEvents[i];
            // Chapters match by string, comparing CharterIndex with the decimal text of the
            // number, so chapter 2 matches "2" only.
            if (battle.CharterIndex == chapterindex.ToString())
            {
                results.Add(battle);
            }

        }
        return results;
    }
    /// <summary>
    /// Returns the first cached main battle whose CharterIndex and StageIndex strings equal the
    /// given numbers' text, e.g. chapter 1, stage 3 matches "1" and "3".
    /// </summary>
    public baseEvent GetMainBattleEventsByChapterAndStage(int chapterindex, int stageindex)
    {
        var AllbMainBattleEvents = AllMainBattleEvents;

        for (int i = 0; i < AllbMainBattleEvents.Count; i++)
        {
            baseEvent battle = AllbMainBattleEvents[i];
            if (battle.CharterIndex == chapterindex.ToString() && battle.StageIndex == stageindex.ToString())
            {
                return battle;
            }

        }
        // Reached when no event matches; default for this reference type is null.
        return default(baseEvent);
    }

    /// <summary>
    /// 依章節取得活動事件
    /// </summary>
    /// <param name="chapterindex"> 章節 </param>
    /// <returns></returns>
    public List<baseEvent> GetActivityBattleEventsByChapterIndex(int chapterindex, bool inCanPlayOnly = false)
    {
        // Same chapter filtering as the main-battle version, applied to the activity cache.
        var results = new List<baseEvent>();
        var AllbActivityBattle = AllActivityEvents;

        for (int i = 0; i < AllbActivityBattle.Count; i++)
        {
            baseEvent battle = AllbActivityBattle[i];

            if (battle.CharterIndex == chapterindex.ToString())
            {
                // With inCanPlayOnly, an event is kept only when
                // EventHelper.CheckEventPreCondition accepts it; otherwise every chapter match is
                // returned.
                if (inCanPlayOnly)
                {
                    if (Util.EventHelper.CheckEventPreCondition(battle))
                    {
                        results.Add(battle);
                    }
                }
                else
                {
                    results.Add(battle);
                }
            }

        }
        return results;
    }

    /// <summary>
    /// 取得主線事件最大章節
    /// </summary>
    /// <returns></returns>
    public int GetMainBattleEventMaxChapterIndex()
    {
        // Starts at 1, so an empty cache still reports chapter 1; with CharterIndex values "1",
        // "3" and "2" the loop ends at 3.
        int maxIndex = 1;
        var AllbMainBattleEvents = AllMainBattleEvents;

        for (int i = 0; i < AllbMainBattleEvents.Count; i++)
        {
            var battle = AllbMainBattleEvents[i];
            int chapterindex = 0;
            // A CharterIndex that is not a number parses to 0 and never raises the maximum.
            int.TryParse(battle.CharterIndex, out chapterindex);
            if (chapterindex > maxIndex)
            {
                maxIndex = chapterindex;
            }

        }
        return maxIndex;
    }

    /// <summary>
    /// 在某章節中取得主線事件最大關卡
    /// </summary>
    /// <param name="inChapterIndex"> 章節 </param>
    /// <returns></returns>
    public int GetMainBattleEventMaxStageIndex(int inChapterIndex)
    {
        // Reads nStageIndex from whatever GetMainBattleMaxStageIndexEvent returns, including its
        // fresh baseEvent when no stage above 1 exists.
        return GetMainBattleMaxStageIndexEvent(inChapterIndex).nStageIndex;
    }
    /// <summary>
    /// 在某章節中取得主線事件最大關卡的event
    /// </summary>
    /// <param name="inChapterIndex"> 章節 </param>
    /// <returns></returns>
    public baseEvent GetMainBattleMaxStageIndexEvent(int inChapterIndex)
    {
        // maxIndex starts at 1 and the check below is strictly greater, so only stages above 1
        // replace maxBattle; for a chapter holding only stage 1, or none at all, the fresh
        // baseEvent is returned.
        int maxIndex = 1;
        baseEvent maxBattle = new baseEvent();
        string tempChapetIndex = inChapterIndex.ToString();
        var AllbMainBattleEvents = AllMainBattleEvents;

        for (int i = 0; i < AllbMainBattleEvents.Count; i++)
        {
            var battle = AllbMainBattleEvents[i];

            // Filters by the chapter's string text, while the stage comparison below uses the
            // integer nStageIndex.
            if (battle.CharterIndex != tempChapetIndex)
                continue;

            int stageindex = battle.nStageIndex;
            // With stages 1, 4 and 2 in the chapter, stage 4 is returned; on ties the earlier
            // event in dEvents is kept.
            if (stageindex > maxIndex)
            {
                maxIndex = stageindex;
                maxBattle = battle;
            }

        }
        return maxBattle;
    }
        /// <summary>
        /// Finds the first entry of the class's ClassList whose Level equals _level, or null if no
        /// level matches.
        /// </summary>
        public baseClassList GetClass(E_GrowClass _class, int _level)
    {
        return GetClass(_class).Find(x => x.Level == _level);
    }

    /// <summary>
    /// Indexes GrowLists by the enum's integer value, so the list must have an entry at that
    /// position, either the placeholder or data from ReadClass.
    /// </summary>
    public List<baseClassList> GetClass(E_GrowClass _class)
    {
        return GrowLists[(int)_class].ClassList;
    }
    /// <summary>
    /// 取得原始的class資料，不會被修改
    /// </summary>
    /// <param name="inClass"></param>
    /// <returns></returns>
    public baseClass GetGlowClass(E_GrowClass inClass)
    {
        //不應該回傳null
        return GrowLists[(int)inClass];
    }
    /// <summary>
    /// Returns the first conversation with the ID; TestConversation below returns every entry
    /// sharing it.
    /// </summary>
    public baseConversation GetConversation(int _dataID)
    {
        return dConversations.Find(x => x.ID == _dataID);
    }

    public List<baseConversation> TestConversation(int _dataID)
    {
        return dConversations.FindAll(x => x.ID == _dataID);
    }

    public baseMission GetMission(int _dataID)
    {
        return dMissions.Find(x => x.ID == _dataID);
    }
    /// <summary>
    /// The kind is matched against each mission's Specialty field.
    /// </summary>
    public List<baseMission> GetMissionByKind(int _missionkind)
    {
        return dMissions.FindAll(x => x.Specialty == _missionkind);
    }
    public baseMix GetMix(int _dataID)
    {
        return dMixs.Find(x => x.ID == _dataID);
    }
    public List<baseMix> GetMix()
    {
        return dMixs;
    }
    public baseAchievement GetAchievement(int _dataID)
    {
        return dAchievement.Find(x => x.ID == _dataID);
    }

    public List<baseAchievement> GetAllAchievement
    {
        get
        {
            return dAchievement;
        }
    }
    /// <summary>
    /// Daily and general achievements are split by bDaily; together the two queries return every
    /// achievement.
    /// </summary>
    public List<baseAchievement> GetDailyAchievement()
    {
        return dAchievement.FindAll(x => x.bDaily == true);
    }
    public List<baseAchievement> GetDailyAchievementByKind(E_AchievementKind Kind)
    {
        return dAchievement.FindAll(x => (x.bDaily == true ) && x.AchievementKind == Kind);
    }
    public List<baseAchievement> GetGeneralAchievement()
    {
        return dAchievement.FindAll(x => x.bDaily == false);
    }
    public List<baseAchievement> GetGeneralAchievementByKind(E_AchievementKind Kind)
    {
        return dAchievement.FindAll(x => (x.bDaily == false ) && x.AchievementKind == Kind);
    }
    public List<baseSkilltree> SkillTrees
    {
        get
        {
            return dSkilltree;
        }
    }
    public baseSkilltree GetSkillTree(int _dataID)
    {
        return dSkilltree.Find(x => x.ID == _dataID);
    }
    public baseAI GetEnemyAI(int _dataID)
    {
        return dEnemyAI.Find(x => x.ID == _dataID);
    }

    public int GetStarPrice(int _star, int _level)
    {
        return 1;
    }
    /// <summary>
    /// The parameter key is built from the star count, e.g. star 3 reads "EquipReinforce_3", and a
    /// missing key yields 0.
    /// </summary>
    public int GetStarPrice( int inStar)
    {
        return GetParameterInt("EquipReinforce_"+inStar);
    }

    public unitTips GetLoadingTips
    {
        get
        {
            // Random.Range with ints excludes the upper bound, so the index ranges over 0 to Count
            // - 1; the tip list must hold at least one entry, since an empty list makes the index
            // access fail.
            int index = UnityEngine.Random.Range(0, dTips.Count);
            return dTips[index];
        }
    }

    public int GetTipCount
    {
        get
        {
            return dTips.Count;
        }
    }
    public List<baseMission> AllMission
    {
        get {
            return dMissions;
        }
    }
    /// <summary>
    /// Exposes the parameter dictionary itself, so keys added here are visible to
    /// GetParameterValue.
    /// </summary>
    public Dictionary<string, float> Parameter
    {
        get {
            return gParameter;
        }
    }
    public List<baseParaBiscuit> ParaBiscuit
    {
        get
        {
            return dParaBiscuit;
        }
    }
    public List<baseDaily> AllDaily
    {
        get {
            return dDaily;
        }
    }



    /// <summary>
    /// ShopProduct entries match on Id, while shop items below match on ID.
    /// </summary>
    public ShopProduct GetShopProduct(int _dataID)
    {
        return dShop.Find(x => x.Id == _dataID);
    }
    /// <summary>
    /// Returns every product of the given shop type in file order, or an empty list when none
    /// match.
    /// </summary>
    public List<ShopProduct> GetShop(EShopType inShopType)
    {
        return dShop.FindAll(x => x.ShopType == inShopType);
    }

    public baseShopItem GetShopItem(int _dataID)
    {
        return dShopItem.Find(x => x.ID == _dataID);
    }



    public baseEvent GetEventByTalkID(int _dataID)
    {
        // Checks the first five ConversationID slots, so every event's array needs at least five
        // entries for this search to complete; the first event holding the ID in any slot is
        // returned.
        return dEvents.Find(x => x.ConversationID[0] == _dataID || x.ConversationID[1] == _dataID || x.ConversationID[2] == _dataID || x.ConversationID[3] == _dataID || x.ConversationID[4] == _dataID);
    }

    public baseEvent GetEventByFinishedMissionID(int _dataID)
    {
        return dEvents.Find(x => x.MarkFinishedMissionID == _dataID);
    }

    /// <summary>
    /// The float is rounded with Mathf.RoundToInt, so 2.6 becomes 3, and a value exactly halfway
    /// such as 2.5 rounds to the even 2; a missing key returns the default and logs a warning.
    /// </summary>
    public int GetParameterInt(string inParamKey, int inDefault = 0)
    {
        return Mathf.RoundToInt(GetParameterValue(inParamKey, inDefault));
    }

    public baseMap GetMap(int inDataId)
    {
        return dMap.Find(x => x.Id== inDataId);
    }

    public baseTicket GetTicket(int inDataId)
    {
        return dTicket.Find(x => x.Id == inDataId);
    }

    public baseDespatch GetDespatch(int inDataId)
    {
        return dDespatch.Find(x => x.Id == inDataId);
    }

    public baseRaidEvent GetRaidEvent(int inId)
    {
        return dRaidEvent.Find(x => x.Id == inId);
    }
    public baseRaidBoss GetRaidBoss(int inId)
    {
        return dRaidBoss.Find(x => x.Id == inId);
    }

    /// <summary>
    /// Map IDs arrive as strings; text that is not an integer, or an ID with no map, gives an empty
    /// string instead of null.
    /// </summary>
    public string GetBgmFromMap(string inMap)
    {
        int mapId = 0;
        if (!int.TryParse(inMap, out mapId))
            return string.Empty;

        var map = dMap.Find(x => x.Id == mapId);
        return map == null ? string.Empty : map.MapMusic;
    }

    public string GetMapNameFromMapData(string mapid)
    {
        int mapId = 0;
        if (!int.TryParse(mapid, out mapId))
            return string.Empty;

        var map = dMap.Find(x => x.Id == mapId);
        return map == null ? string.Empty : map.LocalizeName.GetMessage();
    }
    public string GetLocationNameFromMapData(string mapid)
    {
        int mapId = 0;
        if (!int.TryParse(mapid, out mapId))
            return string.Empty;

        var map = dMap.Find(x => x.Id == mapId);
        return map == null ? string.Empty : map.LocalizeLocation.GetMessage();
    }

    /// <summary>
    /// Unlike the string-returning lookups above, this returns null both for unparsable text and
    /// for an unknown ID.
    /// </summary>
    public baseMap GetMap(string inMapId)
    {
        int mapId = 0;
        if (!int.TryParse(inMapId, out mapId))
            return null;

        return dMap.Find(x => x.Id == mapId);
    }

    [Obsolete("停用此函式，改使用LocalizeManager.Instance.GetMessage(string inKey)")]
    public string GetMessage(string inKey)
    {
        baseLocalMessage messageData;
        // A missing key logs a warning and returns an empty string.
        if (!dMessageList.TryGetValue(inKey, out messageData))
        {
            UnityEngine.Debug.LogWarning("Get local message failed by given key: " + inKey);
            return string.Empty;
        }

        return messageData.GetMessage();
    }

    public bool CheckMessageKey(string inKey)
    {
        return dMessageList.ContainsKey(inKey);
    }

    /// <summary>
    /// Missing keys fall back to defaultValue and log a warning; use IsParameterValueExist to test
    /// for a key without the warning.
    /// </summary>
    public float GetParameterValue(string inKey, float defaultValue = 0.0f)
    {
        float value;
        if (!gParameter.TryGetValue(inKey, out value))
        {
            UnityEngine.Debug.LogWarning("Get parameter failed by given key: " + inKey);
            value = defaultValue;
        }

        return value;
    }

    public baseEventReward GetEventReward(int inId)
    {
        return dEventRewardList.Find(x => x.ID == inId);
    }

    /// <summary>
    /// Static, so it can be called without GameData; it filters the static activity list by the
    /// TimerReward type.
    /// </summary>
    static public List<unitActivity> GetAllTimerReward()
    {
        Predicate<unitActivity> Pre_TimerReward = x => x.ActivityType == ActivityType.TimerReward;
        return dActivityList.FindAll(Pre_TimerReward);
    }

    public bool IsParameterValueExist(string inKey)
    {
        return gParameter.ContainsKey(inKey);
    }

    public bool IsLoopSkillSettingExist(E_SkillKind_Target eType)
    {
        // The skill setting list is indexed by the enum's integer value, so row order must follow
        // E_SkillKind_Target; an index past the end returns false here and a fallback value in the
        // methods below.
        int iDataIndex = (int)eType;
        if (iDataIndex > (dSkillKindList.Count - 1))
            return false;

        return (string.IsNullOrEmpty(dSkillKindList[iDataIndex].PrefabLoop) == false);
    }

    public string GetSkillLoopPrefab(E_SkillKind_Target eType)
    {
        int iDataIndex = (int)eType;
        if (iDataIndex > (dSkillKindList.Count - 1))
            return string.Empty;

        return dSkillKindList[iDataIndex].PrefabLoop;
    }

    public string GetSkillPromotePrefab(E_SkillKind_Target eType)
    {
        int iDataIndex = (int)eType;
        if (iDataIndex > (dSkillKindList.Count - 1))
            return string.Empty;

        return dSkillKindList[iDataIndex].PrefabPromote;
    }
    public string GetSkillReducePrefab(E_SkillKind_Target eType)
    {
        int iDataIndex = (int)eType;
        if (iDataIndex > (dSkillKindList.Count - 1))
            return string.Empty;

        return dSkillKindList[iDataIndex].PrefabReduce;
    }

    public string GetSkillKindDataHint(E_SkillKind_Target eType)
    {
        int iDataIndex = (int)eType;
        if (iDataIndex > (dSkillKindList.Count - 1))
            return string.Empty;

        return dSkillKindList[iDataIndex].HintName;
    }

    public ZalviMex.eEffectSpawnPos GetSkillKindDataSpawn(E_SkillKind_Target eType)
    {
        int iDataIndex = (int)eType;
        if (iDataIndex > (dSkillKindList.Count - 1))
            return ZalviMex.eEffectSpawnPos.None;

        return dSkillKindList[iDataIndex].eSpawnPos;
    }

    /// <summary>
    /// Returns null for an enum value beyond the list, so callers must check before using the
    /// result.
    /// </summary>
    public SkillSettingData GetSkillSettingData(E_SkillKind_Target eType)
    {
        int iDataIndex = (int)eType;
        if (iDataIndex > (dSkillKindList.Count - 1))
            return default(SkillSettingData);

        return dSkillKindList[iDataIndex];
    }

    public baseLottery GetGacha(int _dataID)
    {
        return dGachaData.Find(x => x.ID == _dataID);
    }

    public List<baseLottery> GetRealGacha()
    {
        return dGachaData.FindAll(x => x.Type == E_LotteryType.MainLottery);
    }

    /// <summary>
    /// Leader skill rows are indexed by eLeaderSkill's integer value, the same way skill settings
    /// are, with an empty string when the row is missing.
    /// </summary>
    public string GetLeaderSkillEffectPrefab(eLeaderSkill eType)
    {
        int iDataIndex = (int)eType;
        if (iDataIndex > (dLeaderSkillList.Count - 1))
            return string.Empty;

        return dLeaderSkillList[iDataIndex].PrefabName;
    }

    public ZalviMex.eEffectSpawnPos GetLeaderSkillEffectPos(eLeaderSkill eType)
    {
        int iDataIndex = (int)eType;
        if (iDataIndex > (dLeaderSkillList.Count - 1))
            return ZalviMex.eEffectSpawnPos.None;

        return dLeaderSkillList[iDataIndex].eSpawnPos;
    }

    public string GetLeaderSkillDescription(eLeaderSkill eType)
    {
        int iDataIndex = (int)eType;
        if (iDataIndex > (dLeaderSkillList.Count - 1))
            return string.Empty;

        // An empty description falls back to the localised "BattleLeader_None" message, while a
        // missing row still returns an empty string.
        if (string.IsNullOrEmpty(dLeaderSkillList[iDataIndex].Description))
            return LocalizeManager.Instance.GetMessage("BattleLeader_None");

        return dLeaderSkillList[iDataIndex].Description;
    }

    public bool IsLeaderShowHint(eLeaderSkill eType)
    {
        int iDataIndex = (int)eType;
        if (iDataIndex > (dLeaderSkillList.Count - 1))
            return false;

        return dLeaderSkillList[iDataIndex].StartShowHint;
    }

    public string GetLeaderSkillHintText(eLeaderSkill eType)
    {
        int iDataIndex = (int)eType;
        if (iDataIndex > (dLeaderSkillList.Count - 1))
            return string.Empty;

        return dLeaderSkillList[iDataIndex].HintText;
    }

    public List<baseChocoRemind> GetChocoReminds(E_ChocoRemindKind _event)
    {
        return dChocoRemindList.FindAll(x => x.Event == _event);
    }

    public List<baseAlbumTeam> GetAlbumList()
    {
        // Disabled teams and the team with ID 0 are excluded; each call builds a new list.
        var targets = dAlbumTeam.Where(x => x.Enable && x.ID != 0).ToList();
        return targets;
    }

    public baseAlbumTeam GetAlbumTeamByID(int inID)
    {
        return dAlbumTeam.Find(x => x.ID == inID);
    }

    public List<baseAlbumTeam> GetAlbumListByCharacterID(int inCharacter) 
    {
        // Same filter as GetAlbumList, further kept to teams whose TeamList contains the
        // character.
        var targets = dAlbumTeam.Where(x => x.Enable && x.ID != 0 && x.TeamList.Contains(inCharacter)).ToList();
        return targets;
    
    }

    public List<baseDecoration> GetDecorations()
    {
        return dDecorationList;
    }
    public List<baseDecoration> GetDecorations(EDecoration inType)
    {
        return dDecorationList.FindAll(x => x.Type == inType);
    }

    public baseDecoration GetDecoration(int inId)
    {
        return dDecorationList.Find(x => x.Id == inId);
    }

    public List<unitActivity> GetActivityData()
    {
        return dActivityList.FindAll(x => x.ActivityType == ActivityType.Battle);
    }
    public List<unitActivity> GetActivityExangeType()
    {
        return dActivityList.FindAll(x => x.ActivityType == ActivityType.ExchangeOne);
    }

    public unitActivity GetActivity(int inId)
    {
        return dActivityList.Find(x => x.Id == inId);
    }

    public unitActivity GetActivity(ETTCrystalType inCrystalType)
    {
        var nowTime = DateTimeHelper.DateTimeNow;
        // The window test is strict on both sides, so an activity is matched only strictly between
        // its start and end times; the first such activity with the crystal type is returned, or
        // null.
        return dActivityList.Find(x => x.CrystalType == inCrystalType && x.GetStartTime() < nowTime && x.GetEndDateTime() > nowTime);
    }

    public List<unitGuildItem> GetGuildItemData()
    {
        //因為等級表大於0才是可閱讀的道具
        return dGuildItemList.FindAll(x => x.LevelInfo.Count > 0);
    }

    public int GetGuildItemIdByProduct(int inProductId)
    {
        // Returns 0 when no guild item has the product ID.
        var guildItem = dGuildItemList.Find(x => x.Id == inProductId);
        return guildItem != null ? guildItem.ItemId : 0;
    }

    public unitGuildItem GetGuildItemData(int inProductId)
    {
        return dGuildItemList.Find(x => x.Id == inProductId);
    }

    public List<unitBattle> GetNewBattleData()
    {
        return dBattleList;
    }

    public unitBattle GetNewBattleData(int inId)
    {
        return dBattleList.Find(x => x.Id == inId);
    }

    public unitBattleInfo GetNewBattleInfo(int inId, eBattleDifficulty inType = eBattleDifficulty.Easy)
    {
        //找不到時回傳新的數值
        var battle = dBattleList.Find(x => x.Id == inId);
        // LevelInfo is indexed by the difficulty's integer value, so a found battle needs an entry
        // for that difficulty; an unknown ID gives a fresh unitBattleInfo.
        return battle != null ? battle.LevelInfo[(int)inType] : new unitBattleInfo();
    }

    public List<unitNewStarReward> GetNewStarData()
    {
        return dNewStarList;
    }

    public List<unitNewStarReward> GetNewStarData(int inCharter, int inStarCount)
    {
        // Returns every reward of the chapter whose required star count is reached, e.g. with 5
        // stars, rewards needing 1 to 5 stars.
        return dNewStarList.FindAll(x => x.ChapterIndex == inCharter && x.StarCount <= inStarCount);
    }

    public unitNewStarReward GetNewStarData(int inId)
    {
        return dNewStarList.Find(x => x.ID == inId);
    }

    public List<unitCosplay> GetCosplayData()
    {
        return dCosplayList;
    }

    public unitCosplay GetCosplayById(int inId)
    {
        return dCosplayList.Find(x => x.ID == inId);
    }

    public unitCosplay GetCosplayByShopId(int inShopId)
    {
        return dCosplayList.Find(x => x.ShopId == inShopId);
    }

    public List<unitCosplay> GetCosplayListByCharacterId(int inId)
    {
        return dCosplayList.FindAll(x => x.CharacterId == inId);
    }

    public MapEventGroupData GetMapEventGroupData(string inId)
    {
        return dMapEventGroupDataList.Find(x => x.EventId == inId);
    }

    public List<unitPlayerPicture> GetPlayerPictureData()
    {
        return dPlayerPicList;
    }

    public List<unitPlayerPicture> GetPlayerPictureNoEvent()
    {
        return GetPlayerPictureData().FindAll(x => x.EventId == 0);
    }

    public List<unitPlayerPicture> GetPlayerPictureCheck()
    {
        // A picture is listed when it has no event (EventId 0) or when
        // ManagerSave.Flags.ChcekEvent reports its event.
        return GetPlayerPictureData().FindAll(x => (x.EventId == 0) || ManagerSave.Flags.ChcekEvent(x.EventId));
    }

    public unitPlayerPicture GetPlayerPictureById(int inID)
    {
        return GetPlayerPictureData().Find(x => x.ID == inID);
    }

    public unitPlayerPicture GetPlayerPictureRandom()
    {
        var prePictures = GetPlayerPictureNoEvent();
        // Picks uniformly among pictures with EventId 0; at least one such picture is needed,
        // since an empty list makes the index access fail.
        var index = UnityEngine.Random.Range(0, prePictures.Count);
        return prePictures[index];
    }
    #endregion
}
