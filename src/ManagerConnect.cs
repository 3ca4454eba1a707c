/*
 * Builds the client's server-connection layer when this MonoBehaviour wakes up. It adds a
 * baseConnect and one Connect* component per area to its own GameObject, and publishes each
 * Connect* component through a static field so other code can reach it without a reference to this
 * object. It then calls Init on each Connect* component in the order the fields are declared. The
 * static serverConnect field keeps this setup from running twice. A static helper reports whether
 * a server error code calls for resynchronisation.
 */
using UnityEngine;

public class ManagerConnect : MonoBehaviour
{
    public static ConnectLogin Login;
    public static ConnectInfo Info;
    public static ConnectRevision Revision;
    public static ConnectItem Item;
    public static ConnectBattle Battle;
    public static ConnectEvent Event;
    public static ConnectMail Mail;
    public static ConnectShop Shop;
    public static ConnectFriendly Friendly;
    public static ConnectTool Tool;
    public static ConnectShopItem ShopItem;
    public static ConnectCharacter Character;
    public static ConnectActivityRankInfo ActivityRankingInfo;
    public static ConnectSyncEnterMap SyncEnterMap;
    public static ConnectGacha Gacha;
    public static ConnectFriend Friend;
    public static ConnectAlbum AlbumConnect;
    public static ConnectPvp PvpConnect;
    public static ConnectDespatch DespatchConnect;
    public static ConnectIap Iap;
    public static ConnectGuild Guild;
    public static ConnectRegister Register;
    public static ConnectCosplay Cosplay;
    public static ConnectHomepage ConnectHomepage;
    public static ConnectChat ConnectChat;

    /// <summary>
    /// Static, so it is shared by every ManagerConnect instance. Being non-null means setup has
    /// already run. Since it holds a Unity component, a destroyed one also compares equal to null
    /// here, so a later ManagerConnect would then rebuild every component and repoint the static
    /// fields.
    /// </summary>
    static baseConnect serverConnect = null;

    void Awake()
    {
        // Init에서 할 내용 넣기 편하게 여기서 처리
        if (serverConnect != null)
            return;

        // serverConnect is set first, before the other components are added. Every component is
        // added before any Init runs, so an Init call finds every static field already assigned.
        serverConnect = gameObject.AddComponent<baseConnect>();
        Login = gameObject.AddComponent<ConnectLogin>();
        Info = gameObject.AddComponent<ConnectInfo>();
        Revision = gameObject.AddComponent<ConnectRevision>();
        Item = gameObject.AddComponent<ConnectItem>();
        Battle = gameObject.AddComponent<ConnectBattle>();
        Event = gameObject.AddComponent<ConnectEvent>();
        Mail = gameObject.AddComponent<ConnectMail>();
        Shop = gameObject.AddComponent<ConnectShop>();
        Friendly = gameObject.AddComponent<ConnectFriendly>();
        Tool = gameObject.AddComponent<ConnectTool>();
        ShopItem = gameObject.AddComponent<ConnectShopItem>();
        Character = gameObject.AddComponent<ConnectCharacter>();
        ActivityRankingInfo = gameObject.AddComponent<ConnectActivityRankInfo>();
        SyncEnterMap = gameObject.AddComponent<ConnectSyncEnterMap>();
        Gacha = gameObject.AddComponent<ConnectGacha>();
        Friend = gameObject.AddComponent<ConnectFriend>();
        AlbumConnect = gameObject.AddComponent<ConnectAlbum>();
        PvpConnect = gameObject.AddComponent<ConnectPvp>();
        DespatchConnect = gameObject.AddComponent<ConnectDespatch>();
        Iap = gameObject.AddComponent<ConnectIap>();
        Guild = gameObject.AddComponent<ConnectGuild>();
        Register = gameObject.AddComponent<ConnectRegister>();
        Cosplay = gameObject.AddComponent<ConnectCosplay>();
        ConnectHomepage = gameObject.AddComponent<ConnectHomepage>();
        ConnectChat = gameObject.AddComponent<ConnectChat>();

        // The baseConnect stored in serverConnect gets no Init call, only the Connect* components.
        Login.Init();
        Info.Init();
        Revision.Init();
        Item.Init();
        Battle.Init();
        Event.Init();
        Mail.Init();
        Shop.Init();
        Friendly.Init();
        Tool.Init();
        ShopItem.Init();
        Character.Init();
        ActivityRankingInfo.Init();
        SyncEnterMap.Init();
        Gacha.Init();
        Friend.Init();
        AlbumConnect.Init();
        PvpConnect.Init();
        DespatchConnect.Init();
        Iap.Init();
        Guild.Init();
        Register.Init();
        Cosplay.Init();
        ConnectHomepage.Init();
        ConnectChat.Init();
    }

    // 재동기화 필요한 에러코드
    public static bool IsSynchronizeFailed(int inCode)
    {
        // Only code 2031 returns true. Every other value, including zero and negatives, returns
        // false.
        if (inCode == 2031)
            return true;

        return false;
    }
}
