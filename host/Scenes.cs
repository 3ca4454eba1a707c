// The scenes' part of the start: scenes are not written, so each builder says which entry objects
// a scene holds, made the way a blank prefab is made (serialized fields filled with placeholders),
// plus the fields a scene would set.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Scenes
{
    /// <summary>
    /// Registers the builders of the game's scenes. inServer is the address of the game's server
    /// (the login config, the account server and the game server are all there).
    /// </summary>
    /// <summary>The version the build carries (ManagerMain.GameVersion), compared with the login config's.</summary>
    public const string GameVersion = "1.0.1";

    public static void Register(string inServer)
    {
        string server = inServer.TrimEnd('/') + "/";
        EngineHost.RegisterScene("tsSignIn", () =>
        {
            // The managers live across scenes on ManagerMain's object (the one kept by
            // DontDestroyOnLoad); a reload to sign-in destroys it and this makes it again.
            if (ManagerMain.GameMain == null)
            {
                Create<ManagerMain>(main =>
                {
                    int servers = Enum.GetValues(typeof(E_ServerIdx)).Length;
                    main.AccountServerIpList = Fill(servers, server);
                    main.SwapUrlEntryHttpPosition = Fill(servers, server);
                    main.GameServerIp = server;
                    main.GameVersion = GameVersion;
                    main.gameObject.AddComponent<ManagerConnect>();
                    main.gameObject.AddComponent<ManagerData>();
                    main.gameObject.AddComponent<ManagerSystem>();
                    main.gameObject.AddComponent<ManagerTempInfo>();
                    // The analytics plugin's tracker, which the first scene holds.
                    main.gameObject.AddComponent<GoogleAnalyticsV4>();
                    ManagerBundle bundle = main.gameObject.AddComponent<ManagerBundle>();
                    bundle.GameDataNoBundle = true; // the game data comes from Resources/
                    bundle.TableBundleList = new List<string>();
                });
            }
            Create<SignInEntry>(entry => entry.AudioObject.AddComponent<AudioSource>().clip = Resources.Load<AudioClip>("SignInSound"));
            Create<ManagerSignIn>();
        });
        EngineHost.RegisterScene("tsMainGame", () =>
        {
            Create<UGui.MainGameBasePanel>(home =>
            {
                home.DecorationManager.DefaultPartIds = new List<int>(new int[DecorationManager.TypeCount]);
                // The rooms' scroll tells the home screen where it goes and when it is there.
                home.Scorll.OnRelease.AddListener(home.OnRelease);
                home.Scorll.OnLerpComplete.AddListener(home.OnLearpComplete);
                // The locked buttons: mixing and equipment reform, each under its event lock.
                home.MixItemLocker.UniqueKey = "HomeMixItem";
                UnityEditor.Events.UnityEventTools.AddPersistentListener(home.MixItemLocker.ButtonTarget.onClick, home.OnButtonMixClicked);
                home.EquipReformLocker.UniqueKey = "HomeEquipReform";
                UnityEditor.Events.UnityEventTools.AddPersistentListener(home.EquipReformLocker.ButtonTarget.onClick, home.OnButtonEquipReformClicked);
                // The room's decoration images, and its toy slots (made from the slot prefab).
                home.DecorationManager.ImageDecorations = Children<UnityEngine.UI.Image>(home.DecorationManager.gameObject, DecorationManager.TypeCount);
                ToyPlaceManager toys = home.ToyPlaceManager;
                toys.ToyPlaceHolders = new List<ToyPlaceHolder>();
                for (int i = 0; i < ToyPlaceManager.MaxToyPlaceCount; i++)
                {
                    ToyPlaceHolder slot = UnityEngine.Object.Instantiate(Resources.Load<ToyPlaceHolder>("ToyPlaceHolder"), toys.ToyPlaceRoot.transform);
                    slot.Index = i;
                    toys.ToyPlaceHolders.Add(slot);
                }
            });
            // The header (name, coin, crystal) and the dock stand open on the home screen.
            UGui.CanvasControl.Instance.ShowPanel<UGui.InspectPanel>(UGui.InspectPanel.Name);
            Create<UGui.DockPanel>(dock =>
            {
                // The badge images and counts of the dock's buttons.
                dock.NotifyImages = Children<UnityEngine.UI.Image>(dock.gameObject, 4);
                dock.NotifyTextCounts = Children<UnityEngine.UI.Text>(dock.gameObject, 4);
            }).transform.SetParent(UGui.CanvasControl.Instance.transform, false);
            UGui.CanvasControl.Instance.ShowPanel<UGui.DockPanel>(UGui.DockPanel.Name);
            Create<ZalviMex.MainGameEntry>();
            // The event object that stage select launches its stages' events with (no map parts).
            new GameObject("EventManager").AddComponent<EventObj>().EventSceneSystem = false;
        });
        EngineHost.RegisterScene("tsMainEvent", () =>
        {
            // The story map: its camera scrolls, the player's characters walk it, following the
            // camera: Velnefen (with his skeleton, which the FatVelnefen egg swaps) and Choko beside him.
            Transform camera = Create<Camera>("Main Camera").transform;
            camera.gameObject.AddComponent<EventScrollController>();
            camera.position = ZalviMex.TeleportSingleton.Instance.CameraDefaultPos;
            // The panels' canvas is drawn through the map's camera.
            UGui.CanvasControl.Instance.Canvas.worldCamera = camera.GetComponent<Camera>();
            // The map's title board holds its texts and starts hidden; BoardOpen shows it on entering the map.
            Create<ManagerUI>(ui =>
            {
                ChapterTitlePanel title = ui.ChapterTitlePanel;
                title.TextLocation.transform.SetParent(title.Board.transform, false);
                title.TextMap.transform.SetParent(title.Board.transform, false);
                title.Board.SetActive(false);
            });
            Create<EventCharacter>("EventCharacter", velnefen =>
            {
                Follow(velnefen, camera, 0f);
                velnefen.gameObject.AddComponent<SkeletonAnimation>().skeletonDataAsset = Resources.Load<SkeletonDataAsset>(ManagerInfo.SDataPath + ZalviMex.FatVelnefenProgram.ThinVelnefenPath);
                velnefen.gameObject.AddComponent<ZalviMex.FatVelnefenLoader>();
            });
            Create<EventCharacter>("EventCharacterChoko", choko => Follow(choko, camera, -2f));
            // The scene sets no lottery object: the event manager picks one among the explore points.
            Create<EventManager>(manager =>
            {
                UnityEngine.Object.DestroyImmediate(manager._LotteryObj.gameObject);
                manager._LotteryObj = null;
            });
            Create<EventEntry>();
        });
        EngineHost.RegisterScene("tsMainBattle", () =>
        {
            Create<BattleEntry>();
            Create<Camera>("Main Camera").gameObject.AddComponent<ZalviMex.BattleCamera>();
            // The battle mode comes with its CTB and view systems (RequireComponent); the scene
            // also gives it the score keeper, the spawn points and the wave info.
            Create<ZalviMex.GameBattleMode>(mode =>
            {
                mode.gameObject.AddComponent<ZalviMex.ScoreKeeper>();
                mode.SpawnPositionInfo = new FighterPositionData();
                mode.BattleInfo = new BattleInfo();
                // The view's templates: the item slot it copies, and the floating text (a skill's
                // name) with its text.
                ZalviMex.BattleViewSystem view = mode.GetComponent<ZalviMex.BattleViewSystem>();
                view.ItemUnitPrefab.gameObject.SetActive(false);
                new GameObject("Text", typeof(RectTransform), typeof(UnityEngine.UI.Text)).transform.SetParent(view.TextHudPrefab.transform, false);
                view.TextHudPrefab.AddComponent<ZalviMex.VFXTextHUD>();
                view.TextHudPrefab.SetActive(false);
            });
        });
        EngineHost.RegisterScene("EmptyScene", () => { });
    }

    /// <summary>Loads the first scene, as the player does at launch.</summary>
    public static void Start()
    {
        SceneManager.LoadScene("tsSignIn");
    }

    static T Create<T>(Action<T> inSetup = null) where T : Component
    {
        return Create(typeof(T).Name, inSetup);
    }

    static T Create<T>(string inName, Action<T> inSetup = null) where T : Component
    {
        GameObject go = EngineHost.CreatePlaceholder(inName, typeof(T),
            root => { if (inSetup != null) inSetup(root.GetComponent<T>()); });
        return go.GetComponent<T>();
    }

    /// <summary>A story-map character that walks after inTarget (the camera), inOffsetX beside it.</summary>
    static void Follow(EventCharacter inCharacter, Transform inTarget, float inOffsetX)
    {
        UnityEngine.Object.DestroyImmediate(inCharacter._Target.gameObject);
        inCharacter._Target = inTarget;
        inCharacter.FollowOffsetX = inOffsetX;
        inCharacter.transform.position = new Vector3(inTarget.position.x + inOffsetX, ZalviMex.TeleportSingleton.Instance.VelnefenDefaultPos.y, ZalviMex.TeleportSingleton.Instance.VelnefenDefaultPos.z);
    }

    static List<T> Children<T>(GameObject inParent, int inCount) where T : Component
    {
        List<T> children = new List<T>();
        for (int i = 0; i < inCount; i++)
        {
            GameObject child = new GameObject(typeof(T).Name + i);
            child.transform.SetParent(inParent.transform, false);
            children.Add(child.AddComponent<T>());
        }
        return children;
    }

    static string[] Fill(int inCount, string inValue)
    {
        string[] values = new string[inCount];
        for (int i = 0; i < inCount; i++)
            values[i] = inValue;
        return values;
    }
}
