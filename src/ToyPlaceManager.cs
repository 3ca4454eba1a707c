/*
 * Drives the toy slots of the base. Clicks on an empty slot, on a placed toy, on its status bar or
 * on the option panel's close button are routed into one of several flows: place, remove,
 * recharge, collect or finish now. Each flow checks the slot's toy buff, which is looked up by the
 * holder's Index, and any coin or crystal cost before it sends a server request. The request's
 * callback refreshes the holder. Refresh and RefrershAll redraw slots by list position from the
 * player's interactive slot data, so the list order must match the slot numbering.
 */
using UnityEngine;
using System.Collections.Generic;
using ZalviMex;
using ZalviMex.NetworkData;
using Util;
using UGui;

public class ToyPlaceManager : MonoBehaviour
{
    public const int MaxToyPlaceCount = 4;

    #region Serialize

    public ToyPlaceHolder PrefabPlaceHolder;
    public UnityEngine.UI.GridLayoutGroup ToyPlaceRoot;

    #endregion

    #region Property

    /// <summary>
    /// Position in this list is the slot id that Refresh(int) passes to GetSlotShopItem, so holder
    /// N must sit at index N.
    /// </summary>
    public System.Collections.Generic.List<ToyPlaceHolder> ToyPlaceHolders;

    /// <summary>
    /// 立即完成計價的時間單位
    /// </summary>
    public static int BuildingTime { get { return ManagerData.GameData.GetParameterInt("BuildingTime", 0); } }

    /// <summary>
    /// 每個時間單位的水晶花費
    /// </summary>
    public static int BuildingCost { get { return ManagerData.GameData.GetParameterInt("BuildingCost", 0); } }

    /// <summary>
    /// Rounds the buff's remaining seconds up to whole time units and prices each unit at
    /// BuildingCost. Example: 130 seconds left, BuildingTime 60 and BuildingCost 5 give ceil(2.17)
    /// = 3 units, so 15 crystals. A slot without a toy buff costs 0.
    /// </summary>
    public static int CrystalCost(int inBuffIndex)
    {
        BuffData data = ManagerSave.Player.Buffs.GetToyBuff(inBuffIndex);
        if (data == null)
        {
            return 0;
        }

        // The float cast keeps the fraction so that a partial unit is charged as a full one
        // instead of being dropped by integer division.
        return Mathf.CeilToInt(data.buff_effect.LeftSeconds / (float)BuildingTime) * BuildingCost;
    }

    /// <summary>
    /// The holder whose collect animation plays when a buff reward response arrives.
    /// OnReceiveBuffReward clears it after starting the animation.
    /// </summary>
    public ToyPlaceHolder CollectToy { get; protected set; }

    #endregion

    #region Function

    /// <summary>
    /// Gives every holder's toy view and status view the panel canvas. Each holder must have both
    /// views assigned.
    /// </summary>
    public void Resort(Canvas inPanelCanvas)
    {
        foreach (var holder in ToyPlaceHolders)
        {
            holder.Toy.PanelCanvas = inPanelCanvas;
            holder.ToyStatus.PanelCanvas = inPanelCanvas;
        }
    }

    /// <summary>
    /// 玩具操作面板返回
    /// </summary>
    /// <param name="inPlaceHolder"></param>
    /// <param name="inCloseType"></param>
    public void OnToyOptionPanelClose(ToyPlaceHolder inPlaceHolder, UGui.ToyOptionPanel.ECloseType inCloseType)
    {
        // Any close type not listed here, such as a plain close, does nothing.
        switch (inCloseType)
        {
            case UGui.ToyOptionPanel.ECloseType.Recharge:
                DoRechargeToy(inPlaceHolder);
                break;
            case UGui.ToyOptionPanel.ECloseType.Remove:
                // Removing is done as placing a null item into the slot.
                DoPlaceToy(inPlaceHolder, null);
                break;
            case UGui.ToyOptionPanel.ECloseType.Replace:
                DoReplaceToy(inPlaceHolder);
                break;

            case UGui.ToyOptionPanel.ECloseType.FinishNow:
                // Finish now is offered only for collectable items. DoFinishNow still rechecks the
                // buff and the crystal balance.
                if (inPlaceHolder.ShopItem.Info.IsCollectable)
                    DoFinishNow(inPlaceHolder);
                break;
        }
    }

    /// <summary>
    /// 點擊玩具狀態欄
    /// </summary>
    /// <param name="inPlaceHolder"></param>
    public void OnToyStatusClicked(ToyPlaceHolder inPlaceHolder)
    {
        // An empty slot ignores status clicks; empty slots are handled by OnPlaceHolderClicked
        // instead.
        if (inPlaceHolder == null || inPlaceHolder.ShopItem == null)
        {
            return;
        }

        BuffData buffData = ManagerSave.Player.Buffs.GetToyBuff(inPlaceHolder.Index);
        // With no buff yet, or a buff still in Init, the option panel opens for every item,
        // collectable or not.
        if (buffData == null || buffData.ToyStatus == E_ToyStatus.Init)
        {
            ShowOptionPanel(inPlaceHolder);
        }
        else if (buffData.ToyStatus == E_ToyStatus.Collect)
        {
            // A toy that is ready to collect is collected straight away, without opening the
            // panel.
            if (inPlaceHolder.ShopItem.Info.IsCollectable)
                DoCollectToy(inPlaceHolder);
        }
        else if(inPlaceHolder.ShopItem.Info.IsCollectable)
        {
            ShowOptionPanel(inPlaceHolder);
        }
    }

    private void ShowOptionPanel(ToyPlaceHolder inPlaceHolder)
    {
        UGui.ToyOptionPanel optionPanel = UGui.CanvasControl.Instance.ShowPanel<UGui.ToyOptionPanel>("UGuiPrefabs/ToyOptionPanel");
        if (optionPanel != null)
        {
            optionPanel.Refresh(inPlaceHolder);
        }
    }

    /// <summary>
    /// 點擊基地玩具外觀
    /// </summary>
    /// <param name="inPlaceHolder"></param>
    public void OnToyInBaseClicked(ToyPlaceHolder inPlaceHolder)
    {
        // Plays the click sound, then follows the same status flow as the status bar.
        UGui.UIAudioHelper.Play(eAudioType.Enter);

        OnToyStatusClicked(inPlaceHolder);
    }

    /// <summary>
    /// 玩具欄位點擊觸發
    /// </summary>
    /// <param name="inPlaceHolder"></param>
    public void OnPlaceHolderClicked(ToyPlaceHolder inPlaceHolder)
    {
        // Only an empty slot reacts here. An occupied slot is reached through its toy or its
        // status bar.
        if (inPlaceHolder == null || inPlaceHolder.ShopItem != null)
        {
            return;
        }

        UGui.UIAudioHelper.Play(eAudioType.Enter);

        Debug.Log("ToyPlaceHolder " + inPlaceHolder.Index + " clicked");
        DoReplaceToy(inPlaceHolder);
    }

    /// <summary>
    /// 充能
    /// </summary>
    /// <param name="inPlaceHolder"></param>
    private void DoRechargeToy(ToyPlaceHolder inPlaceHolder)
    {
        // The order of steps is: status check, then the free case, then the coin check, then
        // confirmation, then the server request.
        if (inPlaceHolder == null || inPlaceHolder.ShopItem == null)
        {
            return;
        }

        UGui.UIAudioHelper.Play(eAudioType.Enter);

        // 檢查玩具狀態
        BuffData buffData = ManagerSave.Player.Buffs.GetToyBuff(inPlaceHolder.Index);
        // A toy is only recharged when no buff exists or the buff is still Init; a running or
        // collectable toy is left alone.
        if (buffData != null && buffData.ToyStatus != E_ToyStatus.Init)
        {
            return;
        }

        baseShopItem baseItemData = inPlaceHolder.ShopItem.Info;
        // A recharge cost of zero or less skips both the coin check and the confirmation box.
        if(baseItemData.RechargeCoin <= 0)
        {
            RequestToyActive(inPlaceHolder);
            return;
        }

        // 檢查玩家金幣是否足夠充能
        if (ManagerSave.Player.PlayerCoin < baseItemData.RechargeCoin)
        {
            SystemSwitchHelper.AskShowShopPanel("Message_Coin_Not_Enough_Recharge", ShopPanel.EShopPage.CrystalPackage);
            return;
        }

        // The localized question gets the coin cost as its format argument.
        string strQuestion = string.Format(LocalizeManager.Instance.GetMessage("Toy_Recharge_Question"), baseItemData.RechargeCoin);
        MessageBox.ShowConfirmMessage(MessageBox.E_MessageBoxTitle.Question, strQuestion, (bool inYes) =>
        {
            if (inYes == false)
            {
                return;
            }

            RequestToyActive(inPlaceHolder);
        }, new PlayerHaveUI.OwnerKindParam()
        {
            Kind = E_OwnerKind.Coin
        });
    }

    private void RequestToyActive(ToyPlaceHolder inPlaceHolder)
    {
        // The callback does not read inResult. In every case it plays the start sound, reloads the
        // holder and passes the item and slot index to NotificationHelper.SendShopItem.
        ManagerConnect.Info.RequestToyActive(inPlaceHolder, (bool inResult, ResponseToyActive inResponse) =>
        {
            UIAudioHelper.Play(eAudioType.ToyStart);
            inPlaceHolder.Refresh();
            NotificationHelper.SendShopItem(inPlaceHolder.ShopItem, inPlaceHolder.Index);
        });
    }

    /// <summary>
    /// 收取
    /// </summary>
    /// <param name="inPlaceHolder"></param>
    private void DoCollectToy(ToyPlaceHolder inPlaceHolder)
    {
        if (inPlaceHolder == null || inPlaceHolder.ShopItem == null)
        {
            return;
        }

        UGui.UIAudioHelper.Play(eAudioType.Enter);

        // 檢查玩具狀態
        BuffData buffData = ManagerSave.Player.Buffs.GetToyBuff(inPlaceHolder.Index);
        // Collecting needs a buff that has timed out, has an effect and is collectable; anything
        // else returns silently.
        if (buffData == null || !buffData.IsTimeOut || buffData.buff_effect == null || !buffData.IsCollectable)
        {
            return;
        }

        // false marks a normal collect; DoFinishNow sends true for the paid early collect.
        ManagerConnect.Info.RequestToyCollect(inPlaceHolder, false, (bool inResult, ResponseToyCollect inResponse) =>
        {
            if (inResult)
            {
                // Only a successful collect redraws the slot. The pet event flag is sent whether
                // or not it succeeded.
                inPlaceHolder.Refresh();
            }

            FrameworkManager.Instance.SendMessage("PetEventFlag", (int)PetEventFlag.ClickToyCollect);
        });
        
    }

    /// <summary>
    /// 立即完成
    /// </summary>
    /// <param name="inPlaceHolder"></param>
    public void DoFinishNow(ToyPlaceHolder inPlaceHolder)
    {
        if (inPlaceHolder == null || inPlaceHolder.ShopItem == null)
        {
            return;
        }

        BuffData buffData = ManagerSave.Player.Buffs.GetToyBuff(inPlaceHolder.Index);
        // This is the mirror of the collect check: the buff must still be running (not timed out),
        // because finishing early only applies before the timer ends.
        if (buffData == null || buffData.IsTimeOut || buffData.buff_effect == null || !buffData.IsCollectable)
        {
            return;
        }

        // The cost is based on the seconds left at this moment. A balance equal to the cost is
        // enough.
        int finishNowCrystalCost = CrystalCost(inPlaceHolder.Index);
        if (finishNowCrystalCost > ManagerSave.Player.PlayerCrystal)
        {
            SystemSwitchHelper.AskShowShopPanel("Message_Crystal_Not_Enough_Recharge", ShopPanel.EShopPage.Crystal);
            return;
        }

        // 顯示確定訊息框
        string strQuestion = string.Format(LocalizeManager.Instance.GetMessage("Question_FinishNow"), finishNowCrystalCost);

        MessageBox.ShowConfirmMessage(MessageBox.E_MessageBoxTitle.Question, strQuestion, (bool inAnswar) =>
        {
            if (inAnswar == false)
            {
                return;
            }

            // true asks the server to complete the toy early, paid for with crystals.
            ManagerConnect.Info.RequestToyCollect(inPlaceHolder, true, (bool inResult, ResponseToyCollect inResponse) =>
            {
                if (inResult)
                {
                    inPlaceHolder.Refresh();
                }
                // The scheduled notification for this slot is cancelled whether or not the request
                // succeeded.
                NotificationHelper.CancelShopItem(inPlaceHolder.Index);

                FrameworkManager.Instance.SendMessage("PetEventFlag", (int)PetEventFlag.ClickToyCollect);
            });

        }, new PlayerHaveUI.OwnerKindParam()
        {
            Kind = E_OwnerKind.Crystal
        });
    }

    /// <summary>
    /// 玩具欄位點擊後放置玩具
    /// </summary>
    /// <param name="inPlaceHolder">目標欄位</param>
    private void DoReplaceToy(ToyPlaceHolder inPlaceHolder)
    {
        // While the toy place system is locked, only the lock message is shown.
        if (SystemSwitchHelper.IsLock(eSystemSwitchType.ToyPlace))
        {
            SystemSwitchHelper.ShowLockMessage();
            return;
        }

        BackpackPanel backpackPanel = CanvasControl.Instance.ShowPanel<BackpackPanel>("UGuiPrefabs/BackpackPanel");
        // The backpack's chooser calls back with null when nothing was picked, and that ends the
        // flow.
        backpackPanel.ShowToyChoose((unitShopItem inChosen) =>
        {
            if (inChosen == null)
            {
                return;
            }

            string strMessage = string.Format(LocalizeManager.Instance.GetMessage("Toy_Place_Question"), inChosen.Name);

            // Once the interactive tutorial is finished, placing asks for confirmation first.
            // Before that, the toy is placed directly.
            if (FrameworkManager.GetFramework<TutorialManager>().IsTutorialFinished(E_TutorialFlag.Interactive))
            {
                MessageBox.ShowConfirmMessage(MessageBox.E_MessageBoxTitle.Question, strMessage, (bool inResult) =>
                {
                    if (inResult)
                    {
                        DoPlaceToy(inPlaceHolder, inChosen);
                    }

                }, null);
            }
            else
            {
                DoPlaceToy(inPlaceHolder, inChosen);
            }
        });
    }

    private void OnReceiveBuffReward(bool inResult, ResponseBuffReward inResponse)
    {
        if (!inResult || inResponse == null || inResponse.reward == null)
        {
            return;
        }

        // The reward strings are built before the animation, and the callback keeps using them
        // after CollectToy is cleared.
        List<string> rewards = inResponse.reward.ToRewardStrings();

        // 播放儀器揮出獎勵動畫
        if (CollectToy != null)
        {
            CollectToy.PlayCollect(() =>
            {
                // Joins the rewards with newlines. Example: ["A", "B"] becomes "A\nB". An empty
                // list shows an empty message.
                string reward = string.Empty;
                if (rewards.Count > 0)
                {
                    for (int index = 0; index < rewards.Count; ++index)
                    {
                        string rewardString = rewards[index];
                        if (index > 0)
                        {
                            reward += "\n";
                        }

                        reward += rewardString;
                    }
                }

                MessageBox.ShowMessage(MessageBox.E_MessageBoxTitle.Infomation, reward);
            });

            // Without a CollectToy set, the reward is not shown at all.
            CollectToy = null;
        }
    }

    #endregion

    public void RefrershAll()
    {
        // Nothing happens before the holder list is assigned.
        if (ToyPlaceHolders == null)
        {
            return;
        }

        for (int index = 0; index < ToyPlaceHolders.Count; ++index)
        {
            Refresh(index);
        }
    }

    /// <summary>
    /// 刷新玩具欄位內容
    /// </summary>
    /// <param name="inId">Slot編號</param>
    public void Refresh(int inId)
    {
        // Ids at or past the end of the list are ignored.
        if (inId >= ToyPlaceHolders.Count)
        {
            return;
        }

        unitPlayer player = ManagerSave.Player;

        unitShopItem shopItem = player.InteractiveData.GetSlotShopItem(inId);

        ToyPlaceHolder toyPlace = ToyPlaceHolders[inId];
        // The shop item stored for the slot id, which may be null for an empty slot, is handed to
        // the holder to draw.
        toyPlace.Refresh(shopItem);
    }

    #region Private

    /// <summary>
    /// A null inShopItem removes the toy from the slot; any other value places that item. The same
    /// server call serves both.
    /// </summary>
    private void DoPlaceToy(ToyPlaceHolder inPlaceHolder, unitShopItem inShopItem)
    {
        // The old name is read before the request, because on success the holder is refreshed to
        // the new item, and removal analytics still need the name of the removed toy.
        string shopItemName = inPlaceHolder.ShopItem != null ? inPlaceHolder.ShopItem.Name : string.Empty;
        ManagerConnect.Info.RequestToyPlace(inPlaceHolder.Index, inShopItem, (bool inResult, ResponseToyPlace inResponse) =>
        {
            if (inResult)
            {
                // On success the holder shows the requested item straight away, which is empty for
                // a removal.
                inPlaceHolder.Refresh(inShopItem);
                UIAudioHelper.Play((inShopItem == null) ? eAudioType.DI_ToyRemove : eAudioType.DI_ToyDedicate);

                if (inShopItem == null)
                {
                    Singleton<Obrivel.GoogleAnalyticsSingleton>.Instance.LogEvent(eTrackerEvent.Pet.ToString(), ePetAction.ToyRemove.ToString(), shopItemName, 1);
                }
                else
                {
                    Singleton<Obrivel.GoogleAnalyticsSingleton>.Instance.LogEvent(eTrackerEvent.Pet.ToString(), ePetAction.ToyPlace.ToString(), inShopItem.Name, 1);
                    // Only placing a toy raises the pet event flag; removing one does not.
                    FrameworkManager.Instance.SendMessage("PetEventFlag", (int)PetEventFlag.ClickToyPut);
                }
            }
            else
            {
                // On failure the holder is refreshed without an argument.
                inPlaceHolder.Refresh();
            }
        });
    }

    #endregion
}
