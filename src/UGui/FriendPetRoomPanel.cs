/*
 * Shows a friend's pet room from the JSON returned for a visit. Toys go into placeholder slots,
 * decorations are switched on, and team pets are spawned, with one picked to talk. Two header
 * buttons point to the previous and next friend in the player's friend list, wrapping around.
 * Moving to another friend goes through SendFriendListRequestToServer, which reuses a per-panel
 * JSON cache keyed by friend id or asks the server, then calls ShowPanel again. ShowPanel hands
 * SetEventButton to the loading panel only when the friend's shiny flag is 0, and tapping an event
 * button sends a shiny request and shows any reward it returns.
 */
using System.Collections.Generic;
using ZalviMex.NetworkData;
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    public class FriendPetRoomPanel : BaseUiPanel
    {
        public const string Name = "UGuiPrefabs/FriendPetRoomPanel";
        /// <summary>
        /// Id of the friend whose room is shown; set in ShowPanel and read by SetNextFriend,
        /// ShowChat, OnButtonPetClicked and OnButtonEventClicked.
        /// </summary>
        public string VisitFriendId { get; private set; }

        #region Cache
        /// <summary>
        /// Pairs a friend id with the room JSON that FriendVisit returned, so a later visit to the
        /// same friend can skip the request.
        /// </summary>
        public class FriendPetCache
        {
            public FriendPetCache(JSONObject inJson, string inId)
            {
                JsonData = inJson;
                FriendId = inId;
            }

            public JSONObject JsonData { get; set; }

            public string FriendId { get; set; }
        }
        #endregion

        #region Data
        /// <summary>
        /// Filled only by SendFriendListRequestToServer, one entry per first successful visit.
        /// Nothing here removes or refreshes entries, so a revisit shows the room as first fetched.
        /// Lookups are a linear search by FriendId.
        /// </summary>
        private new List<FriendPetCache> FriendPetCashList = new List<FriendPetCache>();
        #endregion

        #region Component
        public CountNumberUI CountAwardUi;
        public CountNumberUI CountFeedUi;
        public TimerUI FeedTimerUi;
        public Text FriendName;
        public TeamMembers TeamMembers;
        public DecorationManager DecorationManager;
        public Image PrefabPlaceHolder;
        public GridLayoutGroup ToyPlaceRoot;
        public GameObject ButtonEventListRoot;
        public Button PrefabButtonEvent;
        public List<Button> ButtonEventList;
        /// <summary>
        /// Exclusive upper bounds for event-button placement in SetEventButton: x is drawn from [0,
        /// RandomPosX) and y from [346, RandomPosY) with the integer Random.Range.
        /// </summary>
        public int RandomPosX = 0;
        public int RandomPosY = 0;

        #region Button-
        public Image ImageNextHeader;
        public Image ImagePreHeader;
        public Image ImageNextHeaderBg;
        public Image ImagePreHeaderBg;
        public Text TextNextName;
        public Text TextPreName;


        /// <summary>
        /// Pet whose chat bubble ShowChat fills; picked at random by RefreshTeamMembers or set by a
        /// tap in OnButtonPetClicked.
        /// </summary>
        public PetInBase CurChatPet;
        /// <summary>
        /// Neighbours of the visited friend in the friend list, computed by SetNextFriend and used
        /// by OnButtonNextFriendClicked.
        /// </summary>
        private FriendInfoData NextFriend;
        private FriendInfoData PreFriend;
        #endregion

        #region FriendMessageBoard
        public Transform FriendMessageBoardParent;
        public FriendMessageBoardIconPanel FriendMessageBoardIconPref;
        private FriendMessageBoardIconPanel FriendMessageBoardIcon;

        #endregion FriendMessageBoard

        #endregion Component

        private LoadingPanel LoadingPanel;
        /// <summary>
        /// Enter-scene loading with every visual part hidden; ShowPanel changes its
        /// OnTransitionEnterDone on each visit before passing it to the loading panel.
        /// </summary>
        private LoadingParam PetLoadingParam = new LoadingParam
        {
            Transition = ETransition.EnterScene,
            ShowLoading = false,
            ShowLoadingAni = false,
            ShowTips = false,
            ShowLoadingBar = false,
            ShowBackground = false,
        };

        private List<Image> _toyPlaceHolders;
        /// <summary>
        /// Built once on first access, then reused for every room. Each placeholder is renamed to
        /// the prefab's name plus "_" and its index, e.g. "Toy_0", "Toy_1" for a prefab named
        /// "Toy". RefreshToyPlace later overwrites a slot's name with the picture id it loaded and
        /// compares against it to avoid reloading.
        /// </summary>
        public List<Image> ToyPlaceHolders
        {
            get
            {
                if (_toyPlaceHolders != null) return _toyPlaceHolders;

                _toyPlaceHolders = ToyPlaceRoot.gameObject.GetComponentsInChildren(PrefabPlaceHolder, 4);

                var name = PrefabPlaceHolder.name;
                for (var i = 0; i < _toyPlaceHolders.Count; i++)
                    _toyPlaceHolders[i].name = name + "_" + i;
                return _toyPlaceHolders;
            }
        }

        public bool Active
        {
            get { return gameObject.activeSelf; }
            set { gameObject.SetActive(value); }
        }

        /// <summary>
        /// Does nothing while the friend-message system switch is locked. Otherwise it reuses a
        /// board already under the panel or instantiates the prefab, then refreshes it with the
        /// visited friend's name and character taken from the player's friend list.
        /// </summary>
        private void CreateFriendMsgBoard(string inFriendId)
        {
            if (SystemSwitchHelper.IsLock(eSystemSwitchType.EventLockFriendMsg))
                return;

            FriendMessageBoardIcon = GetComponentInChildren<FriendMessageBoardIconPanel>();
            if (FriendMessageBoardIcon == null)
            {
                if (FriendMessageBoardIconPref != null)
                {
                    FriendMessageBoardIcon = Instantiate(FriendMessageBoardIconPref);
                    FriendMessageBoardIcon.WanderRangeX_Max = 516f;
                    FriendMessageBoardIcon.WanderRangeX_Min = 140f;
                    FriendMessageBoardIcon.WanderRangeY_Max = 264f;
                    FriendMessageBoardIcon.WanderRangeY_Min = 0f;

                    var canvass = FriendMessageBoardIcon.GetComponentsInChildren<Canvas>();
                    foreach (var canvas in canvass)
                        canvas.sortingOrder = PanelCanvas.sortingOrder + 1;

                    // Passing false keeps the prefab's local layout under the new parent instead
                    // of preserving its world position.
                    FriendMessageBoardIcon.transform.SetParent(FriendMessageBoardParent, false);
                    UIHelper.SetActive(FriendMessageBoardIcon, true);
                }

                // Reached when no board was found and no prefab is assigned.
                if (FriendMessageBoardIcon == null)
                {
                    Debug.LogError("FriendMessageBoardIcon not found. Please set FriendMessageBoardIconPref");
                    return;
                }
            }

            if (FriendMessageBoardIcon != null)
            {
                {
                    var info = ManagerSave.Player.GetPlayerFriends().Find(x =>
                    {
                        return (x.PlayerID == inFriendId);
                    });

                    FriendMessageBoardIcon.Refresh(inFriendId, info.PlayerName, info.Charactor);
                }
            }
        }

        /// <summary>
        /// Puts this panel one above the previous order, starts the team members one above that,
        /// and puts the board's canvases at the panel order plus one. It returns a block of five
        /// for the next panel. Example: 10 in gives panel 11, team start 12, board 12, and returns
        /// 15.
        /// </summary>
        public override int AddSortOrder(int inLastOrder)
        {
            inLastOrder++;
            PanelCanvas.sortingOrder = inLastOrder;
            TeamMembers.SortOrderStart = inLastOrder + 1;

            if (FriendMessageBoardIcon != null)
            {
                var canvass = FriendMessageBoardIcon.GetComponentsInChildren<Canvas>();
                foreach (var canvas in canvass)
                    canvas.sortingOrder = PanelCanvas.sortingOrder + 1;
            }

            return inLastOrder + 5;
        }

        /// <summary>
        /// The order of steps matters. The loading panel is fetched first, and VisitFriendId is set
        /// before SetNextFriend looks it up. The room is then rebuilt from the "toy",
        /// "applydecorations" and "character" keys, and the enter transition is configured before
        /// the board is created.
        /// </summary>
        public void ShowPanel(JSONObject inJson, string inFriendId, string inName, int inShiny)
        {
            //就是Panel...在Object之前才有特效 所以算loading在前
            if (LoadingPanel == null)
                LoadingPanel = CanvasControl.Instance.ShowPanel<LoadingPanel>(LoadingPanel.Name);

            // Clears the previous room's pet so only a pet chosen by RefreshTeamMembers below can
            // become the talker.
            CurChatPet = null;

            VisitFriendId = inFriendId;
            SetNextFriend();

            ButtonEventList = ButtonEventListRoot.GetComponentsInChildren(PrefabButtonEvent, 0);
            // false sets the counters directly with SetNumber, since a new room is being entered.
            RefreshInteractiveCount(false);
            RefreshToyPlace(inJson["toy"]);
            RefreshRoomPart(inJson["applydecorations"]);
            RefreshTeamMembers(inJson["character"]);

            // Re-sorts panels after the room content has been rebuilt.
            CanvasControl.Instance.ResortingPanel();

            UIHelper.SetText(FriendName, string.Format(LocalizeManager.Instance.GetMessage("FriendVisit_FriendName"), inName));

            // Assignment makes SetEventButton the only enter-done handler when the friend has not
            // been shined (0). Otherwise it is unsubscribed, and the event buttons are not
            // repositioned after the transition.
            if (inShiny == 0)
                PetLoadingParam.OnTransitionEnterDone = SetEventButton;
            else
                PetLoadingParam.OnTransitionEnterDone -= SetEventButton;

            LoadingPanel.Refresh(PetLoadingParam);

            // Here CurChatPet is the pet RefreshTeamMembers just chose, whose ShowChat call is
            // still pending on Invoke.
            if (CurChatPet != null)
                CurChatPet.ReceiveExitChat();

            // Created last, after sorting, because the board takes its canvas order from
            // PanelCanvas.sortingOrder.
            CreateFriendMsgBoard(inFriendId);
            UIAudioHelper.Play(eAudioType.ChangeScene);
        }

        protected override void ParticleRendererResort() { }

        /// <summary>
        /// Runs as the loading panel's enter-done callback. Each event button's particle renderer
        /// is moved to the canvas layer and a sorting order just above the message board, or the
        /// panel plus one when there is no board. The button is then dropped at a random local
        /// position.
        /// </summary>
        public void SetEventButton()
        {
            ButtonEventList = ButtonEventListRoot.GetComponentsInChildren(PrefabButtonEvent);

            foreach (var buttonEvent in ButtonEventList)
            {
                var particle = buttonEvent.GetComponentInChildren<ParticleSystem>();
                var renderer = particle.GetComponent<Renderer>();
                CanvasControl.ParticleRendererResort(renderer.gameObject, CanvasControl.Instance.gameObject.layer,
                    CanvasControl.Instance.Canvas.sortingLayerName, FriendMessageBoardIcon != null ? FriendMessageBoardIcon.gameObject.GetComponent<Canvas>().sortingOrder : PanelCanvas.sortingOrder + 1);
                buttonEvent.transform.localPosition = new Vector2(UnityEngine.Random.Range(0, RandomPosX), UnityEngine.Random.Range(346, RandomPosY));
            }
        }

        #region Button Method

        /// <summary>
        /// Finds the visited friend's index and takes its circular neighbours. With 4 friends,
        /// index 3 gives next 0 and previous 2, and index 0 gives previous 3. With two friends both
        /// neighbours are the same other friend, so only the previous header stays visible; with
        /// one friend both point back to the visited friend and both are hidden.
        /// </summary>
        private void SetNextFriend()
        {
            var msg = LocalizeManager.Instance.GetMessage("FriendVisit_FriendName");

            List<FriendInfoData> FriendList = ManagerSave.Player.GetPlayerFriends();

            var index = FriendList.FindIndex(x => x.PlayerID == VisitFriendId);
            NextFriend = FriendList[index + 1 >= FriendList.Count ? 0 : index + 1];
            PreFriend = FriendList[index - 1 < 0 ? (FriendList.Count - 1) : index - 1];

            ManagerBundle.GameBundle.GetSpriteAsync(NextFriend.Charactor.Info.IconID, E_BundleKind.Icon_Characters, ImageNextHeader, true);
            ManagerBundle.GameBundle.GetSpriteAsync(PreFriend.Charactor.Info.IconID, E_BundleKind.Icon_Characters, ImagePreHeader, true);

            // string.Format fills every {0} in the joined mission line and friend-name line with
            // the same neighbour's name.
            var text = LocalizeManager.Instance.GetMessage("GameQuestHintPanel_GoToMission") + "\n" + msg;

            UIHelper.SetText(TextNextName, string.Format(text, NextFriend.PlayerName));
            UIHelper.SetText(TextPreName, string.Format(text, PreFriend.PlayerName));

            // Friend更改
            if (FriendList.Count == 1)
            {
                UIHelper.SetActive(ImageNextHeaderBg, false);
                UIHelper.SetActive(ImagePreHeaderBg, false);
            }
            else if (FriendList.Count == 2)
            {
                UIHelper.SetActive(ImageNextHeaderBg, false);
                UIHelper.SetActive(ImagePreHeaderBg, true);
            }
            else
            {
                UIHelper.SetActive(ImageNextHeaderBg, true);
                UIHelper.SetActive(ImagePreHeaderBg, true);
            }
        }

        /// <summary>
        /// true goes to NextFriend and false to PreFriend; the current pet's chat is ended before
        /// leaving.
        /// </summary>
        public void OnButtonNextFriendClicked(bool isNext)
        {
            if (CurChatPet != null)
                CurChatPet.ReceiveExitChat();
            SendFriendListRequestToServer(isNext? NextFriend: PreFriend);
        }

        /// <summary>
        /// Shows the leave-scene loading, then either replays the cached room JSON or requests it
        /// with FriendVisit. A failed ServerCallbackCheck returns without caching the result or
        /// calling ShowPanel.
        /// </summary>
        public void SendFriendListRequestToServer(FriendInfoData inData)
        {
            var loadingPanel = CanvasControl.Instance.ShowPanel<LoadingPanel>(LoadingPanel.Name);

            loadingPanel.Refresh(LoadingParam.LeaveSceneParam);

            var cache = FriendPetCashList.Find(x => x.FriendId == inData.PlayerID);
            if (cache == null || cache.FriendId == string.Empty)
            {
                ManagerConnect.Friend.FriendVisit(inData.PlayerID, _value =>
                {
                    var msgError = LocalizeManager.Instance.GetMessage("EventObj_Error");
                    if (!ManagerInfo.ServerCallbackCheck(msgError, _value)) return;
                    FriendPetCashList.Add(new FriendPetCache(_value, inData.PlayerID));
                    ShowPanel(_value, inData.PlayerID, inData.PlayerName, inData.IsShiny);
                });
            }
            else
            {
                ShowPanel(cache.JsonData, inData.PlayerID, inData.PlayerName, inData.IsShiny);
            }
        }

        /// <summary>
        /// Hides the tapped button at once so it cannot be tapped again while the request is
        /// pending. On the callback, the friend is marked shined in saved player data. When the
        /// response holds a parsable "reward", the reward panel is shown and the raw reward JSON is
        /// applied to the player under the "FriendShiny" log action.
        /// </summary>
        public void OnButtonEventClicked(Button inButton)
        {
            UIHelper.SetActive(inButton, false);
            ManagerConnect.Friend.FriendShiny(VisitFriendId, (callback) =>
             {
                 var friend = ManagerSave.Player.GetFriend(VisitFriendId);
                 if(friend!= null)
                 {
                     friend.IsShiny = 1;
                 }
                 if (callback.HasField("reward"))
                 {
                     var reward = Util.JsonHelper.JSONObjectToObject<RewardData>(callback["reward"]);
                     if (reward != null)
                     {
                         var rewardPanel = CanvasControl.Instance.ShowPanel<RewardPanel>(RewardPanel.Name);
                         if (rewardPanel != null)
                             rewardPanel.Refresh(reward);

                         var logParam = new LogParam
                         {
                             Event = string.Empty,
                             Action = "FriendShiny",
                             Label = string.Empty,
                             Value = 0,
                         };
                         ManagerSave.Player.UpdateReward(callback["reward"], logParam);
                     }
                 }
             });
        }

        #endregion

        /// <summary>
        /// 初始化物品位置
        /// </summary>
        public void RefreshToyPlace(JSONObject inToyJson)
        {
            // The placeholder list is shared across visits, so every slot is hidden first. Slots
            // the new friend's JSON does not mention then stay empty.
            foreach (var placeHolder in ToyPlaceHolders)
                UIHelper.SetActive(placeHolder, false);

            if (inToyJson == null)
                return;

            for (var i = 0; i < inToyJson.Count; i++)
            {
                var jsonPlacement = inToyJson[i];
                // "index" selects the slot in ToyPlaceHolders and must be below its count; "id" is
                // the toy whose place picture is shown.
                var placeId = jsonPlacement["index"].IntNum;
                var toyId = jsonPlacement["id"].IntNum;

                var imageToy = ToyPlaceHolders[placeId];

                unitShopItem itemData = new unitShopItem();
                itemData.SetInfo(toyId);

                UIHelper.SetActive(imageToy, true);
                // The name is set to the picture id immediately, before the asynchronous load
                // finishes. A slot that already holds the same picture, e.g. from the previous
                // friend, keeps its sprite without a new request.
                if (imageToy.name != itemData.Info.PlacePictureId)
                {
                    ManagerBundle.GameBundle.GetSpriteAsync(itemData.Info.PlacePictureId, E_BundleKind.ShopItems,
                        inSprite =>
                        {
                            // The image may have been destroyed before the sprite arrives, so the
                            // Unity null check guards the assignment.
                            if (imageToy != null)
                            {
                                imageToy.sprite = inSprite;
                                imageToy.SetNativeSize();
                            }
                        });

                    imageToy.name = itemData.Info.PlacePictureId;
                }
            }
        }

        public void RefreshRoomPart(JSONObject inPartJson)
        {
            // Each element is a decoration id handed to DecorationManager.Show; nothing is hidden
            // first in this method.
            if (inPartJson == null) return;

            for (var i = 0; i < inPartJson.Count; i++)
            {
                DecorationManager.Show(inPartJson[i].IntNum);
            }
        }

        public void RefreshTeamMembers(JSONObject inTeamJson)
        {
            if (inTeamJson == null) return;

            // Each entry needs "id" and "cosplay"; the resulting list replaces the team shown by
            // TeamMembers.
            List<unitCharacter> drawcharacterData = new List<unitCharacter>();
            for (int i = 0; i < inTeamJson.Count; i++)
            {
                unitCharacter tempchara = new unitCharacter();
                tempchara.SetData(inTeamJson[i]["id"].IntNum);
                tempchara.CosplayId = inTeamJson[i]["cosplay"].IntNum;
                drawcharacterData.Add(tempchara);
            }

            TeamMembers.SetTeamMembers(drawcharacterData);
            List<PetInBase> CFPetlist = TeamMembers.TotalMembers;

            if (CFPetlist != null && CFPetlist.Count > 0)
            {
                // The integer Random.Range excludes its upper bound, so the index is always valid
                // for a non-empty list.
                var CFPet = CFPetlist[UnityEngine.Random.Range(0, CFPetlist.Count)];
                CurChatPet = CFPet;
                // Invoke calls by method name, so renaming ShowChat breaks this call silently; the
                // 1–2 s delay gives the spawned pets time to appear before the bubble.
                Invoke("ShowChat", UnityEngine.Random.Range(1f, 2f));

                foreach (var character in CFPetlist)
                    character.Wander.MoveToRandomPosition();
            }
        }

        /// <summary>
        /// A tap on a pet of the room: the pet says its line and its care panel (walk, feed)
        /// opens for the visited friend.
        /// </summary>
        public void OnButtonPetClicked(PetInBase inPet)
        {
            CurChatPet = inPet;
            // ShowChat may stay silent if both interactions with this friend are already recorded.
            ShowChat();
            CanvasControl.Instance.ShowPanel<PetInteractivePanel>(PetInteractivePanel.Name).Refresh(VisitFriendId);
        }

        /// <summary>
        /// Shows the leave-scene loading before closing; AfterClose then switches it to the
        /// enter-scene loading.
        /// </summary>
        public void OnButtonCloseClicked()
        {
            var loadingPanel = CanvasControl.Instance.ShowPanel<LoadingPanel>(LoadingPanel.Name);
            loadingPanel.Refresh(LoadingParam.LeaveSceneParam);
            UIAudioHelper.Play(eAudioType.ChangeScene);
            ClosePanel();
        }

        public void OnButtonFriendsClicked()
        {
            UIAudioHelper.Play(eAudioType.Enter);

            var pnlFriend = CanvasControl.Instance.ShowPanel<FriendInfoPanel>(FriendInfoPanel.Name);
            pnlFriend.SetDefaultPage((int)FriendInfoPanel.eFriendInfoPage.MyFriend);
            // Passes an order five above the team members' start so the friend list draws over the
            // room and its pets.
            pnlFriend.AddSortOrder(TeamMembers.SortOrderStart + 5);
        }

        public override void AfterClose()
        {
            var loadingPanel = CanvasControl.Instance.ShowPanel<LoadingPanel>(LoadingPanel.Name);
            loadingPanel.Refresh(LoadingParam.EnterSceneParam);
        }

        /// <summary>
        /// The feed timer is shown only while feeding is unavailable. true uses UpdateNumber for
        /// changes during a visit, while ShowPanel passes false to set the values directly.
        /// </summary>
        public void RefreshInteractiveCount(bool inUpdateCount = true)
        {
            var uiInteractive = ManagerSave.Player.InteractiveData;
            UIHelper.SetActive(FeedTimerUi, !uiInteractive.Feedable);

            if (inUpdateCount)
            {
                CountAwardUi.UpdateNumber(uiInteractive.AwardCount);
                CountFeedUi.UpdateNumber(uiInteractive.FeedCount);
            }
            else
            {
                CountAwardUi.SetNumber(uiInteractive.AwardCount);
                CountFeedUi.SetNumber(uiInteractive.FeedCount);
            }
        }

        #region private method

        /// <summary>
        /// Sums the friend's cached interaction codes, adding 1 for a 1 and 2 for a 2. A total of
        /// exactly 3, e.g. [1,2] or [1,1,1], keeps the pet silent; [1] gives 1 and the pet says a
        /// random hungry line.
        /// </summary>
        private void ShowChat()
        {
            if (CurChatPet == null)
                return;

            var check = 0;

            var data = PetInteractivePanel.GetFriendInteractiveCahceList();
            if (data != null && data[VisitFriendId] != null)
            {
                for (int i = 0; i < data[VisitFriendId].Count; i++)
                {
                    if (data[VisitFriendId][i].IntNum == 1)
                        check += 1;

                    if (data[VisitFriendId][i].IntNum == 2)
                        check += 2;
                }
            }

            if (check == 3) return;

            var text = CurChatPet.Character.GetRandomHungryChat();
            CurChatPet.PetChat.ShowChat(text);

        }
        #endregion

    }
}
