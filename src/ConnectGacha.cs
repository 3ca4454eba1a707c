/*
 * Sends gacha and recruit requests through the shared baseConnect, each by JsonConnectNew with a
 * serialized request object and a callback that deserializes a typed response. On failure, meaning
 * a null response or a NetworkError, the caller gets false and whatever was parsed, and no player
 * data changes. On success the method first applies the response to ManagerSave.Player (tickets,
 * balances, rewards, recruit state) and only then passes true. Init must run before any request to
 * set the static connection.
 */
using UnityEngine;
using System;

public class ConnectGacha : MonoBehaviour
{
	/// <summary>
	/// Static and shared by all instances; it is null until Init runs.
	/// </summary>
	static baseConnect serverConnect;
	
	public void Init()
	{
		//------------------------------------------
		// 接続クラスの割り当て
		//------------------------------------------
		serverConnect = this.gameObject.GetComponent<baseConnect>();
	}
	
    /// <summary>
    /// ガチャを引く
    /// </summary>
    /// <param name="inLotteryId">ガチャID</param>
    /// <param name="inAction">アクション</param>
    /// <param name="inCallback">コールバック</param>
    public void RequestDoGacha(int inLotteryId, int inAction, Action<bool, ZalviMex.NetworkData.ResponseDoGacha> inCallback)
    {
        // リクエストを作る
        ZalviMex.NetworkData.RequestDoGacha requestGacha = new ZalviMex.NetworkData.RequestDoGacha
        {
            id      = inLotteryId,
            action  = inAction,
        };

        // リクエストをJsonにする。
        SimpleJson.JsonObject requestGachaJson = Util.JsonSerializer.s_JsonSerializer.SerializeToJson(requestGacha);

        // コールバックを受ける関数
        Action<ZalviMex.NetworkData.NetworkError, SimpleJson.JsonObject> callbackRecv =

        (ZalviMex.NetworkData.NetworkError inError, SimpleJson.JsonObject inResultJson) =>
        {
            // ガチャのレスポンスを受け取る。
            ZalviMex.NetworkData.ResponseDoGacha resultJsonObj = Util.JsonSerializer.s_JsonSerializer.Deserialize<ZalviMex.NetworkData.ResponseDoGacha>(inResultJson);

            // サーバーエラー判定
            if ((resultJsonObj == null) || (inError.IsError))
            {
                // エラー発生
                if (inCallback != null)
                {
                    // resultJsonObj may be null here, so a caller must check it before use.
                    inCallback(false, resultJsonObj);
                }
            }
            // ガチャでとりあえずチケット受けとったり、使ったコストを更新しておく。
            else
            {
                // チケットとコイン類の処置が変わる。
                if (resultJsonObj.ticket != null)
                {
                    // The client's count must be read before UpdateTicket overwrites it, or the
                    // used amount below would come out as zero.
                    int clientTicketCount = UGui.TicketUI.ClientTicketCount(resultJsonObj.ticket.ticket_id);
                    // UpdateTicket stores the server's ticket, and the returned unitTicket's Count
                    // is the new total.
                    unitTicket ticket = ManagerSave.Player.UpdateTicket(resultJsonObj.ticket);
                    // Tickets used by this draw. Example: 5 held locally and 3 after the update
                    // give gachaTicket 2.
                    int gachaTicket = clientTicketCount - ticket.Count;
                    // The label joins the ticket ID and the action with no separator, and the
                    // event value is the number of tickets used.
                    Singleton<Obrivel.GoogleAnalyticsSingleton>.Instance.LogEvent(eTrackerEvent.Gacha.ToString(), inLotteryId.ToString(),
                                          string.Format("{0}{1}", resultJsonObj.ticket.ticket_id, inAction.ToString()), gachaTicket);
                }
                else
                {
                    // コストタイプの対応する金額を引く。
                    switch (resultJsonObj.CostKind)
                    {
                        // コイン
                        case E_CostKind.Coin:
                            // Without a ticket, cost_coin is subtracted locally from the balance
                            // that matches CostKind; a kind not listed changes nothing.
                            ManagerSave.Player.PlayerCoin -= resultJsonObj.cost_coin;
                            break;
                        // クリスタル
                        case E_CostKind.Crystal:
                            // Example: PlayerCrystal 100 and cost_coin 30 leave 70.
                            ManagerSave.Player.PlayerCrystal -= resultJsonObj.cost_coin;
                            break;
                        // フレンドコイン
                        case E_CostKind.FriendCoin:
                            // Friend coins also use the cost_coin field as their amount.
                            ManagerSave.Player.FriendCoin -= resultJsonObj.cost_coin;
                            break;
                    }
                    // The label is the CostKind name followed by the action, and the event value
                    // is the amount spent.
                    Singleton<Obrivel.GoogleAnalyticsSingleton>.Instance.LogEvent(eTrackerEvent.Gacha.ToString(), inLotteryId.ToString(), 
                                          string.Format("{0}{1}", resultJsonObj.CostKind.ToString(), inAction.ToString()), resultJsonObj.cost_coin);
                }
                
                // 報酬情報に合わせて、コイン類の更新をかける。
                LogParam logParam = new LogParam();
                // Only Action carries data; the other fields stay empty or zero for UpdateReward's
                // logging.
                logParam.Event  = string.Empty;
                logParam.Action = "DoGacha";
                logParam.Label  = string.Empty;
                logParam.Value  = 0;
                // Rewards are applied after the cost, so the caller sees both changes.
                ManagerSave.Player.UpdateReward(resultJsonObj.reward, logParam);
                // A single shot done uses the free first shot: the server has marked the gacha tutorial done.
                if (inAction == 0)
                    ManagerSave.Player.TutorialData.SetFlag(E_TutorialFlag.Gacha, true);
                
                // 呼び出し元処理に制御を移す。
                if (inCallback != null)
                {
                    // true is passed only after the ticket or balance, the rewards and the
                    // tutorial flag are all updated.
                    inCallback(true, resultJsonObj);
                }
            }
        };

        // 処理を通信部に渡す
        serverConnect.JsonConnectNew("gacha", E_ConnectType.Post, requestGachaJson, callbackRecv);
    }

    /// <summary>
    /// スカウトの結果を取得する
    /// </summary>
    public void RequestRecruitInfo(Action<bool, ZalviMex.NetworkData.ResponseRecruitResult> inCallback)
    {
        // コールバックを受ける関数
        Action<ZalviMex.NetworkData.NetworkError, SimpleJson.JsonObject> callbackRecv =

        (ZalviMex.NetworkData.NetworkError inError, SimpleJson.JsonObject inResultJson) =>
        {
            // スカウト結果のレスポンスを受け取る
            ZalviMex.NetworkData.ResponseRecruitResult resultJsonObj = Util.JsonSerializer.s_JsonSerializer.Deserialize<ZalviMex.NetworkData.ResponseRecruitResult>(inResultJson);

            // サーバーエラー判定
            if ((resultJsonObj == null) || (inError.IsError))
            {
                // エラー発生
                if (inCallback != null)
                {
                    // No recruit state is changed on failure.
                    inCallback(false, resultJsonObj);
                }
            }
            // プレイヤー情報を更新しておく。
            else
            {
                // プレイヤー情報を更新する。
                ManagerSave.Player.SetRecruitInfo(resultJsonObj.MyRecruit);
                
                // 呼び出し元処理に制御を移す。
                if (inCallback != null)
                {
                    // The caller runs after MyRecruit is stored, so it can read the refreshed
                    // recruit state.
                    inCallback(true, resultJsonObj);
                }
            }
        };

        // 処理を通信部に渡す
        serverConnect.JsonConnectNew("recruit/review", E_ConnectType.Post, new SimpleJson.JsonObject(), callbackRecv);
    }

    /// <summary>
    /// 一人スカウトを開始する
    /// </summary>
    /// <param name="inCharacterId">スカウトしたい相手のモンスターマスターID</param>
    /// <param name="inCallback">コールバック</param>
    public void RequestSingleRecruit(int inCharacterId, Action<bool, ZalviMex.NetworkData.ResponseRecruitResult> inCallback)
    {
        // リクエストを作る
        ZalviMex.NetworkData.RequestRecruit requestGacha = new ZalviMex.NetworkData.RequestRecruit
        {
            mode        = 0,
            character_id= inCharacterId,
        };

        // リクエストをJsonにする。
        SimpleJson.JsonObject requestGachaJson = Util.JsonSerializer.s_JsonSerializer.SerializeToJson(requestGacha);

        // コールバックを受ける関数
        Action<ZalviMex.NetworkData.NetworkError, SimpleJson.JsonObject> callbackRecv =

        (ZalviMex.NetworkData.NetworkError inError, SimpleJson.JsonObject inResultJson) =>
        {
            // スカウト結果のレスポンスを受け取る
            ZalviMex.NetworkData.ResponseRecruitResult resultJsonObj = Util.JsonSerializer.s_JsonSerializer.Deserialize<ZalviMex.NetworkData.ResponseRecruitResult>(inResultJson);

            // サーバーエラー判定
            if ((resultJsonObj == null) || (inError.IsError))
            {
                // エラー発生
                if (inCallback != null)
                {
                    // Same path and response type as RequestPayRecruit; mode 0 starts the recruit
                    // without paying.
                    inCallback(false, resultJsonObj);
                }
            }
            // プレイヤー情報を更新しておく。
            else
            {
                // プレイヤー情報を更新する。
                ManagerSave.Player.SetRecruitInfo(resultJsonObj.MyRecruit);
                
                // 呼び出し元処理に制御を移す。
                if (inCallback != null)
                {
                    // Recruit state is already stored when the caller runs.
                    inCallback(true, resultJsonObj);
                }
            }
        };

        // 処理を通信部に渡す
        serverConnect.JsonConnectNew("recruit/find", E_ConnectType.Post, requestGachaJson, callbackRecv);
    }

    /// <summary>
    /// スカウトを時短で終了させる
    /// </summary>
    public void RequestPayRecruit(int inCharacterId, Action<bool, ZalviMex.NetworkData.ResponseRecruitResult> inCallback)
    {
        // リクエストを作る
        ZalviMex.NetworkData.RequestRecruit requestGacha = new ZalviMex.NetworkData.RequestRecruit
        {
            mode        = 1,
            character_id=inCharacterId,
        };

        // リクエストをJsonにする。
        SimpleJson.JsonObject requestGachaJson = Util.JsonSerializer.s_JsonSerializer.SerializeToJson(requestGacha);

        // コールバックを受ける関数
        Action<ZalviMex.NetworkData.NetworkError, SimpleJson.JsonObject> callbackRecv =

        (ZalviMex.NetworkData.NetworkError inError, SimpleJson.JsonObject inResultJson) =>
        {
            // スカウト結果のレスポンスを受け取る
            ZalviMex.NetworkData.ResponseRecruitResult resultJsonObj = Util.JsonSerializer.s_JsonSerializer.Deserialize<ZalviMex.NetworkData.ResponseRecruitResult>(inResultJson);

            // サーバーエラー判定
            if ((resultJsonObj == null) || (inError.IsError))
            {
                // エラー発生
                if (inCallback != null)
                {
                    // On failure PlayerCrystal keeps its old value.
                    inCallback(false, resultJsonObj);
                }
            }
            // プレイヤー情報を更新しておく。
            else
            {
                // クリスタルを使ってるので、金額を更新。
                ManagerSave.Player.PlayerCrystal = resultJsonObj.crystal;

                // プレイヤー情報を更新する。
                ManagerSave.Player.SetRecruitInfo(resultJsonObj.MyRecruit);
                
                // 呼び出し元処理に制御を移す。
                if (inCallback != null)
                {
                    // By now PlayerCrystal holds the server's total after the time purchase (mode
                    // 1), and the recruit state is refreshed.
                    inCallback(true, resultJsonObj);
                }
            }
        };

        // 処理を通信部に渡す
        serverConnect.JsonConnectNew("recruit/find", E_ConnectType.Post, requestGachaJson, callbackRecv);
    }

    /// <summary>
    /// 面接を行う。
    /// </summary>
    public void RequestInverview(int inIdx, bool bKick, Action<bool, ZalviMex.NetworkData.ResponseInterview> inCallback)
    {
        // リクエストを作る
        ZalviMex.NetworkData.RequestInverview requestGacha = new ZalviMex.NetworkData.RequestInverview
        {
            index   = inIdx,
            action  = bKick ? 1 : 0,
        };

        // リクエストをJsonにする。
        SimpleJson.JsonObject requestGachaJson = Util.JsonSerializer.s_JsonSerializer.SerializeToJson(requestGacha);

        // コールバックを受ける関数
        Action<ZalviMex.NetworkData.NetworkError, SimpleJson.JsonObject> callbackRecv =

        (ZalviMex.NetworkData.NetworkError inError, SimpleJson.JsonObject inResultJson) =>
        {
            // スカウト結果のレスポンスを受け取る
            ZalviMex.NetworkData.ResponseInterview resultJsonObj = Util.JsonSerializer.s_JsonSerializer.Deserialize<ZalviMex.NetworkData.ResponseInterview>(inResultJson);

            // サーバーエラー判定
            if ((resultJsonObj == null) || (inError.IsError))
            {
                // エラー発生
                if (inCallback != null)
                {
                    // On failure neither tickets nor crystal change.
                    inCallback(false, resultJsonObj);
                }
            }
            // プレイヤー情報を更新しておく。
            else
            {
                // チケットの更新
                if (resultJsonObj.ticket != null)
                {
                    // The ticket is optional; crystal, just below, is set from the response on
                    // every success, kick or not, because it is a server total.
                    ManagerSave.Player.UpdateTicket(resultJsonObj.ticket);
                }

                // クリスタルを消費する事がある。
                ManagerSave.Player.PlayerCrystal = resultJsonObj.crystal;
                
                // 呼び出し元処理に制御を移す。
                if (inCallback != null)
                {
                    inCallback(true, resultJsonObj);
                }
            }
        };

        // 処理を通信部に渡す
        serverConnect.JsonConnectNew("recruit/interview", E_ConnectType.Post, requestGachaJson, callbackRecv);
    }

    /// <summary>
    /// 雇用までの待ち時間を短縮する。
    /// </summary>
    public void RequestRecruitFinishNow(Action<bool, ZalviMex.NetworkData.ResponseRecruitFinishNow> inCallback)
    {
        // コールバックを受ける関数
        Action<ZalviMex.NetworkData.NetworkError, SimpleJson.JsonObject> callbackRecv =

        (ZalviMex.NetworkData.NetworkError inError, SimpleJson.JsonObject inResultJson) =>
        {
            // スカウト結果のレスポンスを受け取る
            ZalviMex.NetworkData.ResponseRecruitFinishNow resultJsonObj = Util.JsonSerializer.s_JsonSerializer.Deserialize<ZalviMex.NetworkData.ResponseRecruitFinishNow>(inResultJson);

            // サーバーエラー判定
            if ((resultJsonObj == null) || (inError.IsError))
            {
                // エラー発生
                if (inCallback != null)
                {
                    // Nothing is stored on failure.
                    inCallback(false, resultJsonObj);
                }
            }
            // プレイヤー情報を更新しておく。
            else
            {
                // チケットの更新
                if (resultJsonObj.ticket != null)
                {
                    // The ticket is applied only if present; crystal and MyRecruit follow on every
                    // success.
                    ManagerSave.Player.UpdateTicket(resultJsonObj.ticket);
                }

                // もろもろ更新してもらう
                ManagerSave.Player.PlayerCrystal = resultJsonObj.crystal;
                // Refreshes the recruit state so the shortened wait takes effect on the client.
                ManagerSave.Player.SetRecruitInfo(resultJsonObj.MyRecruit);
                
                // 呼び出し元処理に制御を移す。
                if (inCallback != null)
                {
                    // The caller runs after the ticket, crystal and recruit updates.
                    inCallback(true, resultJsonObj);
                }
            }
        };

        // 処理を通信部に渡す
        serverConnect.JsonConnectNew("recruit/fastreview", E_ConnectType.Post, new SimpleJson.JsonObject(), callbackRecv);
    }

    /// <summary>
    /// スカウトの結果待ちを終了させる。
    /// </summary>
    public void RequestRecruitCancel(Action<bool> inCallback)
    {
        // コールバックを受ける関数
        Action<ZalviMex.NetworkData.NetworkError, SimpleJson.JsonObject> callbackRecv =

        (ZalviMex.NetworkData.NetworkError inError, SimpleJson.JsonObject inResultJson) =>
        {
            // サーバーエラー判定
            if (inError.IsError)
            {
                // エラー発生
                if (inCallback != null)
                {
                    // Only the NetworkError is checked; the response body is not read.
                    inCallback(false);
                }
            }
            // プレイヤー情報を更新しておく。
            else
            {
                // もろもろ更新してもらう
                ManagerSave.Player.MyRecruit.Reset();
                
                // 呼び出し元処理に制御を移す。
                if (inCallback != null)
                {
                    // MyRecruit has already been reset locally, so the client shows no pending
                    // recruit when true arrives.
                    inCallback(true);
                }
            }
        };

        // 処理を通信部に渡す
        serverConnect.JsonConnectNew("recruit/cancelfind", E_ConnectType.Post, new SimpleJson.JsonObject(), callbackRecv);
    }
}
