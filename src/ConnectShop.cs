/*
 * Sends shop, ticket and decoration requests to the server through the baseConnect component that
 * Init stores, and on success writes the reply into ManagerSave.Player before calling back. Init
 * must run first; serverConnect is static, so every instance shares it and the last Init call
 * decides which connection all of them use. Each path-based request serializes its data, posts it,
 * and deserializes the reply into a NetworkData response. A null reply or an error flag sends
 * false plus the possibly null response to the callback and skips every player update. Otherwise
 * the parts present in the reply are applied in a fixed order and the callback gets true.
 */
using ZalviMex;
using NetworkData = ZalviMex.NetworkData;
using System;
using System.Collections.Generic;
using UnityEngine;

public class ConnectShop : MonoBehaviour
{
    private static baseConnect serverConnect;

    public void Init()
    {
        // GetComponent returns null when this GameObject has no baseConnect, so that component
        // must sit on the same GameObject as ConnectShop.
        serverConnect = this.gameObject.GetComponent<baseConnect>();
    }

    /// <summary>
    /// Uses the enum-routed JsonConnect instead of a path. The raw reply goes straight to the
    /// callback with no error check and no player update, so the caller handles both.
    /// </summary>
    public void DoBuyBiscuit(JSONObject _json, Action<JSONObject> _callback)
    {
        serverConnect.JsonConnect(E_ConnectKind.Shop, E_ConnectChoose.Shop_Biscuit, E_ConnectType.Post, _json, (value) =>
        {
            _callback(value);
        }, true);
    }

    public void RequestShopBuy(ShopProduct inProduct, Action<bool, NetworkData.ResponseShopBuy> inCallback)
    {
        // Only the product id is sent; the product's name and price are used only for the
        // analytics event.
        NetworkData.ReqeustShopBuy requestData = new NetworkData.ReqeustShopBuy
        {
            id = inProduct.Id,
        };

        Util.JsonSerializer jsonSerializer = Util.JsonSerializer.s_JsonSerializer;
        SimpleJson.JsonObject sendJson = jsonSerializer.SerializeToJson(requestData);

        serverConnect.JsonConnectNew("/revision/shopping", E_ConnectType.Post, sendJson, (inError, inResultJson) =>
           {
               // Logged as soon as any reply arrives, before the error check, so a failed purchase
               // is recorded too, with the price cast to long as the value.
               Singleton<Obrivel.GoogleAnalyticsSingleton>.Instance.LogEvent(eTrackerEvent.Shop.ToString(), eShopAction.ShopBuy.ToString(), inProduct.LocalizeName.Msg0, (long)inProduct.Price);

               NetworkData.ResponseShopBuy responseData = jsonSerializer.Deserialize<NetworkData.ResponseShopBuy>(inResultJson);
               if (responseData == null || inError.IsError)
               {
                   if (inCallback != null)
                   {
                       inCallback(false, responseData);
                   }
                   return;
               }

               // Every reply part is optional and is applied only when present, in this order:
               // ticket, then shop record, then reward.
               if (responseData.ticket != null)
               {
                   ManagerSave.Player.UpdateTicket(responseData.ticket);
               }

               if (responseData.record != null)
               {
                   ManagerSave.Player.UpdateShopRecord(responseData.record);
               }

               if (responseData.reward != null)
               {
                   // The reward log carries only the ShopBuy action; event and label stay empty
                   // and the value is zero.
                   ManagerSave.Player.UpdateReward(responseData.reward, new LogParam
                   {
                       Event = string.Empty,
                       Action = eShopAction.ShopBuy.ToString(),
                       Label = string.Empty,
                       Value = 0
                   });
               }

               if (inCallback != null)
               {
                   inCallback(true, responseData);
               }
           }, true);
    }

    public void RequestBuyTicket(int inTicketId, int inPrice, Action<bool, NetworkData.ResponseBuyTicket> inCallback)
    {
        // Built by hand with a single id field, instead of serializing a request class as the
        // other calls do.
        SimpleJson.JsonObject sendJson = new SimpleJson.JsonObject();
        sendJson.Add("id", inTicketId);

        serverConnect.JsonConnectNew("/ticket/buy", E_ConnectType.Post, sendJson, (inError, inResultJson) =>
           {
               NetworkData.ResponseBuyTicket responseData = Util.JsonSerializer.s_JsonSerializer.Deserialize<NetworkData.ResponseBuyTicket>(inResultJson);
               // cost is required here, unlike in the other handlers, because it is what gets
               // applied to the player and it decides the logged value.
               if (responseData == null || inError.IsError || responseData.cost == null)
               {
                   if (inCallback != null)
                   {
                       inCallback(false, responseData);
                   }
                   return;
               }

               List<NetworkData.PlayerValue> playerList = responseData.cost.GetPlayerValues();
               // The first entry's Kind stands for the currency paid, and a null or empty list
               // gives None. Example: with Crystal first and inPrice 300, Value is 300; with any
               // other kind, Value is 0.
               E_OwnerKind kind = (playerList != null && playerList.Count > 0) ? playerList[0].Kind : E_OwnerKind.None;

               // The cost goes through UpdateReward, not UpdateCost, with the ticket id as the
               // label; inPrice is never sent to the server.
               ManagerSave.Player.UpdateReward(responseData.cost, new LogParam
               {
                   Event = eTrackerEvent.Shop.ToString(),
                   Action = eShopAction.ShopBuy.ToString(),
                   Label = inTicketId.ToString(),
                   Value = (kind == E_OwnerKind.Crystal) ? inPrice : 0
               });
               ManagerSave.Player.UpdateTicket(responseData.ticket);

               if (inCallback != null)
               {
                   inCallback(true, responseData);
               }
           }, true);
    }

    /// <summary>
    /// Serializes a RequestUseTicket that carries only the ticket id; the reply may carry an
    /// updated ticket and a lottery reward.
    /// </summary>
    public void RequestUseTicket(int inTicketId, Action<bool, NetworkData.ResponseUseTicket> inCallback)
    {
        NetworkData.RequestUseTicket requestData = new NetworkData.RequestUseTicket
        {
            id = inTicketId,
        };

        Util.JsonSerializer jsonSerializer = Util.JsonSerializer.s_JsonSerializer;
        SimpleJson.JsonObject sendJson = jsonSerializer.SerializeToJson(requestData);

        serverConnect.JsonConnectNew("/ticket/use", E_ConnectType.Post, sendJson, (inError, inResultJson) =>
           {
               NetworkData.ResponseUseTicket responseData = jsonSerializer.Deserialize<NetworkData.ResponseUseTicket>(inResultJson);
               if (responseData == null || inError.IsError)
               {
                   // Here and in both decoration requests, a failure first shows the server error
                   // message; the shop and ticket purchases leave that to the caller.
                   ManagerInfo.ShowServerErrorMessage(inError);
                   if (inCallback != null)
                   {
                       inCallback(false, responseData);
                   }
                   return;
               }

               if (responseData.ticket != null)
               {
                   ManagerSave.Player.UpdateTicket(responseData.ticket);
               }

               if (responseData.reward != null)
               {
                   // Value 1 counts one lottery use per successful call, labelled with the ticket
                   // id.
                   ManagerSave.Player.UpdateReward(responseData.reward, new LogParam
                   {
                       Event = eTrackerEvent.UseTicket.ToString(),
                       Action = eUseTicketAction.Lottery.ToString(),
                       Label = inTicketId.ToString(),
                       Value = 1,
                   });
               }

               if (inCallback != null)
               {
                   inCallback(true, responseData);
               }
           }, true);
    }

    public void RequestDecorationBuy(baseDecoration inDecoration, Action<bool, NetworkData.ResponseDecorationBuy> inCallback)
    {
        NetworkData.RequestDecorationBuy requestData = new NetworkData.RequestDecorationBuy
        {
            id = inDecoration.Id
        };

        Util.JsonSerializer jsonSerializer = Util.JsonSerializer.s_JsonSerializer;
        SimpleJson.JsonObject sendJson = jsonSerializer.SerializeToJson(requestData);

        serverConnect.JsonConnectNew("/decoration/buy", E_ConnectType.Post, sendJson, (inError, inResultJson) =>
            {
                // Logged before the reply is checked, so failed purchases are counted too,
                // labelled with the decoration id.
                Singleton<Obrivel.GoogleAnalyticsSingleton>.Instance.LogEvent(eTrackerEvent.Decoration.ToString(), eDecorationAction.Buy.ToString(), inDecoration.Id.ToString(), 1);

                NetworkData.ResponseDecorationBuy responseData = jsonSerializer.Deserialize<NetworkData.ResponseDecorationBuy>(inResultJson);
                if (responseData == null || inError.IsError)
                {
                    ManagerInfo.ShowServerErrorMessage(inError);
                    if (inCallback != null)
                    {
                        inCallback(false, responseData);
                    }
                    return;
                }

                // Cost and reward are applied separately, cost first, and either one may be
                // absent.
                if (responseData.cost != null)
                {
                    ManagerSave.Player.UpdateCost(responseData.cost);
                }

                if (responseData.reward != null)
                {
                    ManagerSave.Player.UpdateReward(responseData.reward, new LogParam
                    {
                        Event = string.Empty,
                        Action = eDecorationAction.Buy.ToString(),
                        Label = string.Empty,
                        Value = 0
                    });
                }

                if (inCallback != null)
                {
                    inCallback(true, responseData);
                }
            }, true);
    }

    public void RequestDecorationApply(baseDecoration inDecoration, Action<bool, NetworkData.ResponseDecorationApply> inCallback)
    {
        NetworkData.RequestDecorationApply requestData = new NetworkData.RequestDecorationApply
        {
            id = inDecoration.Id
        };

        Util.JsonSerializer jsonSerializer = Util.JsonSerializer.s_JsonSerializer;
        SimpleJson.JsonObject sendJson = jsonSerializer.SerializeToJson(requestData);

        serverConnect.JsonConnectNew("/decoration/setup", E_ConnectType.Post, sendJson, (inError, inResultJson) =>
           {
               // As with buying, the apply event is logged whatever the outcome.
               Singleton<Obrivel.GoogleAnalyticsSingleton>.Instance.LogEvent(eTrackerEvent.Decoration.ToString(), eDecorationAction.Apply.ToString(), inDecoration.Id.ToString(), 1);

               NetworkData.ResponseDecorationApply responseData = jsonSerializer.Deserialize<NetworkData.ResponseDecorationApply>(inResultJson);

               if (responseData == null || inError.IsError)
               {
                   ManagerInfo.ShowServerErrorMessage(inError);
                   if (inCallback != null)
                   {
                       inCallback(false, responseData);
                   }
                   return;
               }

               if (responseData.applydecorations != null)
               {
                   // Replaces the player's whole applied-decoration list with the server's list;
                   // if the list is missing, the old one stays untouched.
                   ManagerSave.Player.ApplyDecorations = responseData.applydecorations;
               }

               if (inCallback != null)
               {
                   inCallback(true, responseData);
               }
           }, true);
    }
}
