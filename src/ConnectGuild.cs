/*
 * Wraps the guild server endpoints. Each public method builds a JSON request body and posts it
 * through the shared baseConnect component. It then parses the reply with JsonUtility into a typed
 * response and reports success or failure through the caller's callback. Several methods also
 * write the result into ManagerSave.Player.GuildInfo, the player's product list or the currency
 * balances, so local guild state follows the server after each successful call. Init must run
 * before any request, because it is where the connection component is assigned. On the failure
 * paths the methods return before touching any local state.
 */
using ZalviMex.NetworkData;
using System;
using System.Collections.Generic;
using UnityEngine;

public class ConnectGuild : MonoBehaviour {

    /// <summary>
    /// Static, so every ConnectGuild instance shares the component set by the most recent Init
    /// call; it stays null until Init has run at least once.
    /// </summary>
    private static baseConnect serverConnect;

    public void Init() {
        // Looks up baseConnect on this same GameObject, so that component has to be attached next
        // to this one for any request to reach the server.
        serverConnect = gameObject.GetComponent<baseConnect>();
    }

    /// <summary>  자신의 길드 정보 요청 </summary>
    public void RequestMyGuild(Action<bool, ResponseMyGuild> inCallback, bool bShowConning = true) {

        // Sends an empty body. bShowConning is forwarded as the last argument of JsonConnectNew,
        // and the reply fills GuildInfo with the player's guild, pending application, rank, timers
        // and honor member.
        serverConnect.JsonConnectNew("guild/getMyguild", E_ConnectType.Post, new SimpleJson.JsonObject(), (error, resultJson) => {

            // JsonUtility fills only fields whose names match ResponseMyGuild, so the server's
            // keys must keep those exact names for the values to arrive.
            ResponseMyGuild response = JsonUtility.FromJson<ResponseMyGuild>(resultJson.ToString());

            // The transport error is copied onto the parsed response so callers can read it even
            // on failure; every typed request below repeats this step.
            if (error != null && response != null) {
                response.error = error;
            }

            // Failure when nothing was parsed or the server flagged an error. The callback still
            // receives the response, which may be null, and GuildInfo keeps its previous values.
            if (response == null || error.IsError) {

                if (inCallback != null) inCallback.Invoke(false, response);

                return;
            }

            ManagerSave.Player.GuildInfo.MyGuild = response.guild;
            ManagerSave.Player.GuildInfo.RegisterGuild = response.register_guild;
            // member_lv arrives as an int and is cast straight to eGuildMemberClass, so the
            // server's level values must use the enum's numbering.
            ManagerSave.Player.GuildInfo.ClassType = (eGuildMemberClass)response.member_lv;
            // Runs after MyGuild has been replaced, so the count is renewed on the newly received
            // guild object; HonorMember below is set on that same new object.
            ManagerSave.Player.GuildInfo.MyGuild.RenewMemberCount();

            ManagerSave.Player.GuildInfo.re_product_time  = response.re_product_time;
            ManagerSave.Player.GuildInfo.re_reward_time   = response.re_reward_time;
            ManagerSave.Player.GuildInfo.register_tips    = response.register_tips;

            ManagerSave.Player.GuildInfo.MyGuild.HonorMember = response.best_memeber;

            // 신청한 길드 기록
            if (response.register_guild != null) {
                // Adds to the recorded applications without clearing them first, whereas
                // RequestRegister clears before adding.
                ManagerSave.Player.GuildInfo.AddApply(response.register_guild.cute_id);
            }

            if (inCallback != null) inCallback.Invoke(true, response);
        }, bShowConning);        
    }

    /// <summary>
    /// 길드 찾기
    /// </summary>
    public void RequestSearch(string inCuteName, Action<bool, ResponseSearchGuild> inCallback) {

        SimpleJson.JsonObject request = new SimpleJson.JsonObject();
        request.Add("cute_name", inCuteName);

        serverConnect.JsonConnectNew("guild/searchGuild", E_ConnectType.Post, request, (error, resultJson) => {

            ResponseSearchGuild response = JsonUtility.FromJson<ResponseSearchGuild>(resultJson.ToString());

            if (error != null && response != null) {
                response.error = error;
            }

            if (response == null || error.IsError) {

                // Unlike the other methods, a failed search hands null to the callback instead of
                // the parsed response, so response.error is not available to the caller here.
                if (inCallback != null) inCallback.Invoke(false, null);

                return;
            }

            if (inCallback != null) inCallback.Invoke(true, response);

        });
    }

    /// <summary>
    /// 길드 구성원 등록 신청 확인 페이지 가져오기
    /// </summary>
    public void RequestPetition(Action<bool, ResponseSearchGuild> inCallback) {

        // Parses into ResponseSearchGuild, the same type RequestSearch uses; nothing is stored
        // locally.
        serverConnect.JsonConnectNew("guild/getPetitionGuild", E_ConnectType.Post, new SimpleJson.JsonObject(), (error, resultJson) => {

            ResponseSearchGuild response = JsonUtility.FromJson<ResponseSearchGuild>(resultJson.ToString());

            if (error != null && response != null) {
                response.error = error;
            }


            if (response == null || error.IsError) {

                if (inCallback != null) inCallback.Invoke(false, response);

                return;
            }

            if (inCallback != null) inCallback.Invoke(true, response);
        });
    }

    /// <summary>
    /// 길드에 등록 신청
    /// </summary>
    public void RequestRegister(int cuteId, Action<bool, ResponseGuildCommon> inCallback) {

        SimpleJson.JsonObject request = new SimpleJson.JsonObject();
        request.Add("cute_id", cuteId);

        serverConnect.JsonConnectNew("guild/register", E_ConnectType.Post, request, (error, resultJson) => {

            ResponseGuildCommon response = JsonUtility.FromJson<ResponseGuildCommon>(resultJson.ToString());

            if (error != null && response != null) {
                response.error = error;
            }

            if (response == null || error.IsError) {

                if (inCallback != null) inCallback.Invoke(false, response);

                return;
            }

            // 신청한 길드 기록
            ManagerSave.Player.GuildInfo.ClearApply();
            // ClearApply runs just before this, so a successful application leaves cuteId as the
            // only recorded one; applying to 9 after 3 and 7 were recorded leaves only 9.
            ManagerSave.Player.GuildInfo.AddApply(cuteId);

            if (inCallback != null) inCallback.Invoke(true, response);
        });
    }

    /// <summary>  신규 길드 생성 </summary>
    public void RequestCreateGuild(string inCuteName, int inFlagType, int inFlagColor, Action<bool, ResponseMyGuild> inCallback) {

        SimpleJson.JsonObject request = new SimpleJson.JsonObject();
        request.Add("cute_name", inCuteName);
        request.Add("flag_type", inFlagType);
        request.Add("flag_color", inFlagColor);
        
        serverConnect.JsonConnectNew("guild/founded", E_ConnectType.Post, request, (error, resultJson) => {

            ResponseMyGuild response = JsonUtility.FromJson<ResponseMyGuild>(resultJson.ToString());

            if(error != null && response != null) {
                response.error = error;
            }

            if (response == null || error.IsError) {

                if (inCallback != null) inCallback.Invoke(false, response);

                return;
            }

            // Guild, pending application and rank are taken from the reply as in RequestMyGuild,
            // but the timers, honor member and member count renewal are not set here.
            ManagerSave.Player.GuildInfo.MyGuild        = response.guild;
            ManagerSave.Player.GuildInfo.RegisterGuild  = response.register_guild;
            ManagerSave.Player.GuildInfo.ClassType      = (eGuildMemberClass)response.member_lv;
            // The creation fee is deducted locally using the game-data parameter CreateGuildCost,
            // with 1000 passed as the second argument. For example, with a cost of 1000 a balance
            // of 5000 crystals becomes 4000. No crystal value from the reply is read.
            ManagerSave.Player.PlayerCrystal            -= ManagerData.GameData.GetParameterInt("CreateGuildCost", 1000);

            if (inCallback != null) inCallback.Invoke(true, response);
        });
    }

    /// <summary>
    /// 길드원 리스트 정보 요청
    /// </summary>
    public void RequestMyMember(Action<bool, ResponseGetGuildMember> inCallback) {

        serverConnect.JsonConnectNew("guild/getGuildMember", E_ConnectType.Post, new SimpleJson.JsonObject(), (error, resultJson) => {


            ResponseGetGuildMember response = JsonUtility.FromJson<ResponseGetGuildMember>(resultJson.ToString());

            if (error != null && response != null) {
                response.error = error;
            }

            if (response == null || error.IsError) {

                if (inCallback != null) inCallback.Invoke(false, response);

                return;
            }

            // MemberCount is overwritten with the number of entries in response.guild. A list of
            // 12 members sets it to 12, replacing any local increments and decrements made by
            // RequestAgreeRegister and RequestKick.
            ManagerSave.Player.GuildInfo.MyGuild.MemberCount = response.guild.Count;

            if (inCallback != null) inCallback.Invoke(true, response);
        });
    }

    /// <summary>
    /// 길드원 신청 리스트 정보 확인
    /// </summary>
    public void RequestRegisterMember(Action<bool, ResponseGetGuildMember> inCallback) {

        serverConnect.JsonConnectNew("guild/getRegisterMember", E_ConnectType.Post, new SimpleJson.JsonObject(), (error, resultJson) => {

            ResponseGetGuildMember response = JsonUtility.FromJson<ResponseGetGuildMember>(resultJson.ToString());

            if (error != null && response != null) {
                response.error = error;
            }

            if (response == null || error.IsError) {

                if (inCallback != null) inCallback.Invoke(false, response);

                return;
            }

            if (inCallback != null) inCallback.Invoke(true, response);
        });
    }

    /// <summary>
    /// 길드 공지사항 업데이트
    /// </summary>
    public void RequestUpdateAnnounce(string inAnnounce, Action<bool> inCallback) {

        SimpleJson.JsonObject request = new SimpleJson.JsonObject();
        request.Add("msg", inAnnounce);

        // The reply body is not parsed at all. Success requires a non-null error object whose
        // IsError is false; a null error object is reported as failure.
        serverConnect.JsonConnectNew("guild/updAnnounceMsg", E_ConnectType.Post, request, (error, resultJson) => {

            if (error == null || error.IsError) {
                if (inCallback != null) inCallback.Invoke(false);
                return;
            }

            if (inCallback != null) inCallback.Invoke(true);
        });
    }

    /// <summary>
    /// 길드원 신청 승인하기
    /// </summary>
    public void RequestAgreeRegister(string playerId, Action<bool, ResponseGuildCommon> inCallback) {

        SimpleJson.JsonObject request = new SimpleJson.JsonObject();
        request.Add("register_player_id", playerId);

        serverConnect.JsonConnectNew("guild/agreeRegister", E_ConnectType.Post, request, (error, resultJson) => {

            ResponseGuildCommon response = JsonUtility.FromJson<ResponseGuildCommon>(resultJson.ToString());

            if (error != null && response != null) {
                response.error = error;
            }

            // On success, MemberCount is raised by one locally instead of refetching the member
            // list; 9 members become 10.
            if (response == null || error.IsError) {

                if (inCallback != null) inCallback.Invoke(false, response);

                return;
            }

            // 유저수 갱신
            ManagerSave.Player.GuildInfo.MyGuild.MemberCount++;

            if (inCallback != null) inCallback.Invoke(true, response);
        });
    }


    /// <summary>
    /// 길드원 신청 거절하기
    /// </summary>
    public void RequestRefuseRegister(string playerId, Action<bool, ResponseGuildCommon> inCallback) {

        SimpleJson.JsonObject request = new SimpleJson.JsonObject();
        request.Add("register_player_id", playerId);

        // Refusal leaves MemberCount unchanged, unlike approval, and no local state is written.
        serverConnect.JsonConnectNew("guild/refuseRegister", E_ConnectType.Post, request, (error, resultJson) => {

            ResponseGuildCommon response = JsonUtility.FromJson<ResponseGuildCommon>(resultJson.ToString());

            if (error != null && response != null) {
                response.error = error;
            }

            if (response == null || error.IsError) {

                if (inCallback != null) inCallback.Invoke(false, response);

                return;
            }

            if (inCallback != null) inCallback.Invoke(true, response);
        });
    }


    /// <summary>
    /// 길드 탈퇴
    /// </summary>
    public void RequestLeave(Action<bool> inCallback) {

        serverConnect.JsonConnectNew("guild/leave", E_ConnectType.Post, new SimpleJson.JsonObject(), (error, resultJson) => {

            // Same success rule as RequestUpdateAnnounce: the body is ignored and a null error
            // object counts as failure. GuildInfo is not changed here even when leaving succeeds.
            if (error == null || error.IsError) {

                if (inCallback != null) inCallback.Invoke(false);

                return;
            }

            if (inCallback != null) inCallback.Invoke(true);
        });
    }

    /// <summary>
    /// 길드원 강제 탈퇴
    /// </summary>
    public void RequestKick(string playerId, Action<bool, ResponseGuildCommon> inCallback) {

        SimpleJson.JsonObject request = new SimpleJson.JsonObject();
        request.Add("kick_player_id", playerId);

        serverConnect.JsonConnectNew("guild/kick", E_ConnectType.Post, request, (error, resultJson) => {

            ResponseGuildCommon response = JsonUtility.FromJson<ResponseGuildCommon>(resultJson.ToString());

            if (error != null && response != null) {
                response.error = error;
            }

            if (response == null || error.IsError) {

                if (inCallback != null) inCallback.Invoke(false, response);

                return;
            }

            // 유저수 갱신
            ManagerSave.Player.GuildInfo.MyGuild.MemberCount--;

            // MemberCount was lowered by one just above, so 10 becomes 9, mirroring the increment
            // made on approval.
            if (inCallback != null) inCallback.Invoke(true, response);
        });
    }

    /// <summary>
    /// 길드원 등급 편집
    /// </summary>
    public void RequestEditorClass(string playerId, eGuildMemberClass inClass, Action<bool, ResponseGuildCommon> inCallback) {

        SimpleJson.JsonObject request = new SimpleJson.JsonObject();
        request.Add("edit_player_id", playerId);
        // The rank is sent as the enum's integer value, the same numbering that RequestMyGuild
        // casts member_lv from.
        request.Add("new_lv", (int)inClass);

        // Only the server is updated; the edited member's new rank is not stored anywhere locally.
        serverConnect.JsonConnectNew("guild/editMemberLv", E_ConnectType.Post, request, (error, resultJson) => {

            ResponseGuildCommon response = JsonUtility.FromJson<ResponseGuildCommon>(resultJson.ToString());

            if (error != null && response != null) {
                response.error = error;
            }

            if (response == null || error.IsError) {

                if (inCallback != null) inCallback.Invoke(false, response);

                return;
            }

            if (inCallback != null) inCallback.Invoke(true, response);
        });
    }


    /// <summary>
    /// 길드 소식(일지) 확인
    /// </summary>
    public void RequestNews(Action<bool, ResponseGuildNews> inCallback) {

        serverConnect.JsonConnectNew("guild/getNews", E_ConnectType.Post, new SimpleJson.JsonObject(), (error, resultJson) => {

            ResponseGuildNews response = JsonUtility.FromJson<ResponseGuildNews>(resultJson.ToString());

            if (error != null && response != null) {
                response.error = error;
            }

            if (response == null || error.IsError) {

                if (inCallback != null) inCallback.Invoke(false, response);

                return;
            }

            if (inCallback != null) inCallback.Invoke(true, response);
        });
    }

    /// <summary>
    /// 공석이 되었을때 다른 길드원에게 등급 넘기기
    /// </summary>
    public void RequestAppoint(string playerId, Action<bool, ResponseGuildCommon> inCallback) {

        SimpleJson.JsonObject request = new SimpleJson.JsonObject();
        request.Add("new_player_id", playerId);

        // Posts to guild/resignation with the chosen member's id as new_player_id.
        serverConnect.JsonConnectNew("guild/resignation", E_ConnectType.Post, request, (error, resultJson) => {

            ResponseGuildCommon response = JsonUtility.FromJson<ResponseGuildCommon>(resultJson.ToString());

            if (error != null && response != null) {
                response.error = error;
            }

            if (response == null || error.IsError) {

                if (inCallback != null) inCallback.Invoke(false, response);

                return;
            }

            // After the rank is handed to playerId, the caller's own rank is set to Member
            // locally, whatever rank it held before.
            ManagerSave.Player.GuildInfo.ClassType = eGuildMemberClass.Member;

            if (inCallback != null) inCallback.Invoke(true, response);
        });
    }

    /// <summary>
    /// 길드 생산 리스트 요청
    /// </summary>
    public void RequestProductList(Action<bool, ResponseGetProduct> inCallback) {

        serverConnect.JsonConnectNew("guild/getProduct", E_ConnectType.Post, new SimpleJson.JsonObject(), (error, resultJson) => {

            ResponseGetProduct response = JsonUtility.FromJson<ResponseGetProduct>(resultJson.ToString());

            if (error != null && response != null) {
                response.error = error;
            }

            if (response == null || error.IsError) {

                if (inCallback != null) inCallback.Invoke(false, response);

                return;
            }

            if (response.product_list != null) {
                // The product list is replaced by a new List copied from the reply only when the
                // reply carries one. A reply without product_list keeps the previous list.
                ManagerSave.Player.mProductList = new List<GuildProductInfo>(response.product_list);
            }

            // Both timers are refreshed here, while RequestInvest refreshes only re_product_time.
            ManagerSave.Player.GuildInfo.re_reward_time = response.re_reward_time;
            ManagerSave.Player.GuildInfo.re_product_time = response.re_product_time;

            if (inCallback != null) inCallback.Invoke(true, response);
        });
    }

    /// <summary>
    /// 아이템에 투자하기
    /// </summary>
    public void RequestInvest(int productId, int investType, Action<bool, ResponseGetProduct> inCallback) {

        SimpleJson.JsonObject request = new SimpleJson.JsonObject();

        request.Add("id", productId);
        request.Add("type", investType);

        serverConnect.JsonConnectNew("guild/donations", E_ConnectType.Post, request, (error, resultJson) => {

            ResponseGetProduct response = JsonUtility.FromJson<ResponseGetProduct>(resultJson.ToString());

            if (error != null && response != null) {
                response.error = error;
            }

            // 실패 처리 후 종료
            if (response == null || error.IsError) {

                // Failure returns before the product list, timer or currencies are touched, so
                // none of them change on a rejected investment.
                if (inCallback != null) inCallback.Invoke(false, response);

                return;
            }

            // 투자 리스트 갱신
            if (response.product_list != null) {
                // Same replace-only-when-present rule as RequestProductList.
                ManagerSave.Player.mProductList = new List<GuildProductInfo>(response.product_list);
            }

            ManagerSave.Player.GuildInfo.re_product_time = response.re_product_time;

            // 코인 처리
            if (resultJson.ContainsKey("crystal")) {
                // Checked on the raw JSON because JsonUtility leaves absent fields at their
                // default value. Reading response.crystal alone could not tell a missing key from
                // 0 and would set the balance to zero.
                ManagerSave.Player.PlayerCrystal = response.crystal;
            }
            if (resultJson.ContainsKey("coin")) {
                // Same key check as crystal, so a reply without coin keeps the current coin
                // balance.
                ManagerSave.Player.PlayerCoin = response.coin;
            }

            if (inCallback != null) inCallback.Invoke(true, response);
        });
    }


    /// <summary>
    /// 오늘 보상 받기
    /// </summary>
    public void RequestTodayReward(Action<JSONObject> inCallback) {

        // Uses the JsonConnect API with enum-selected endpoint and JSONObject, so there is no
        // typed response and no success flag. The callback receives the raw reply whatever it
        // contains.
        serverConnect.JsonConnect(E_ConnectKind.Guild, E_ConnectChoose.Guild_Reward, E_ConnectType.Post, new JSONObject(), delegate (JSONObject _value) {

            ManagerInfo.ValvatecLog("RequestTodayReward", _value, ManagerInfo.LogType.Normal);
            
            // The timer is updated only when the reply carries the field; otherwise the previous
            // value is kept.
            if (_value.HasField("re_reward_time")) {
                ManagerSave.Player.GuildInfo.re_reward_time = _value.GetStrValue("re_reward_time");
            }

            if (inCallback != null) inCallback.Invoke(_value);
        });
    }


    #region Chat
    // 길드 대화 확인하기
    public void RequestChat(int inSID, string inTime, Action<bool, ResponseGuildNews> inCallback, bool bConnecting) {

        SimpleJson.JsonObject request = new SimpleJson.JsonObject();
        request.Add("sid", inSID);
        request.Add("time", inTime);

        // Posts to the same guild/getNews endpoint as RequestNews, but with sid and time in the
        // body. bConnecting is forwarded the way bShowConning is in RequestMyGuild.
        serverConnect.JsonConnectNew("guild/getNews", E_ConnectType.Post, request, (error, resultJson) => {

            ResponseGuildNews response = JsonUtility.FromJson<ResponseGuildNews>(resultJson.ToString());

            if (error != null && response != null) {
                response.error = error;
            }

            if (response == null || error.IsError) {

                if (inCallback != null) inCallback.Invoke(false, response);

                return;
            }

            if (inCallback != null) inCallback.Invoke(true, response);
        }, bConnecting);

    }

    /// <summary>
    /// 길드원에게 대화 보내기
    /// </summary>
    public void SendMyChatMsg(string inMsg, System.Action<bool, ResponseGuildChat> inCallback) {

        SimpleJson.JsonObject request = new SimpleJson.JsonObject();
        request.Add("msg", inMsg);
        
        // No local state is written; the parsed ResponseGuildChat goes straight to the callback.
        serverConnect.JsonConnectNew("guild/Chat", E_ConnectType.Post, request, (error, resultJson) => {

            ResponseGuildChat response = JsonUtility.FromJson<ResponseGuildChat>(resultJson.ToString());

            if (error != null && response != null) {
                response.error = error;
            }

            if (response == null || error.IsError) {

                if (inCallback != null) inCallback.Invoke(false, response);

                return;
            }

            if (inCallback != null) inCallback.Invoke(true, response);
        });
    }
    #endregion
}
