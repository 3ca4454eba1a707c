// Stands in for the account server and the game server's sign-in: the login config file, user/signin (server list), Login/Login_Create and Login/Login_Signin.
using System;
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class Server
    {
        /// <summary>The config file is &lt;entry address&gt;&lt;platform&gt;_LoginConfig.txt (ManagerMain.GetCheckNewServerHttp).</summary>
        public const string LoginConfigSuffix = "_LoginConfig.txt";
        /// <summary>The version of the config: the client (1.0.1) is not newer, so it uses server_game (SignInEntry.CompareVersion).</summary>
        public const string ConfigVersion = "1.0.1";
        /// <summary>The longest team name (CreateNickNamePanel.LegalTeamLength).</summary>
        public const int NameMaxLength = 12;

        /// <summary>The languages the config offers (ELanguage values: 0 Zhtw, 1 Ja; the message table's Msg0, Msg1).</summary>
        public int[] Languages = { 0, 1 };

        void AddSignInRoutes()
        {
            Route("user/signin", ServerList);
            Route("user/checkFast", CheckFast);
            Route("Login/Login_Create", CreatePlayer);
            Route("Login/Login_Signin", SignIn);
        }

        /// <summary>
        /// LoginConfigData: the account server and the bundle address are this stand-in as the
        /// client reached it; no store links.
        /// </summary>
        string LoginConfig(string inPlatform, string inHost)
        {
            JsonObject servers = new JsonObject { ["account_ip"] = inHost, ["asset_bundle_ip"] = string.Empty };
            JsonArray languages = new JsonArray();
            foreach (int language in Languages)
                languages.Add(language);
            return new JsonObject
            {
                ["language"] = languages,
                ["version"] = ConfigVersion,
                ["server_game"] = servers,
                ["server_verify"] = servers.DeepClone(),
                ["update_app_link_ios"] = string.Empty,
                ["update_app_link_android"] = string.Empty,
                ["update_app_link_other"] = string.Empty,
            }.ToJsonString();
        }

        /// <summary>
        /// ConnectLogin.RequestServerList -> ResponseServerList. The account is the one of the
        /// recovery pair sent (account/password), else the one keyed on the SDK's user token
        /// ("token"), made on its first sign-in. Answers a new session token, the servers
        /// (State.ServerNames) with this stand-in as host and the team name held on each, is_new
        /// while the account has no team on any, and the recovery pair in "secret".
        /// </summary>
        JsonObject ServerList(Request inRequest)
        {
            // A right recovery pair wins (an account found again on another machine); else the SDK's token.
            Account account = State.FindFastAccount(Str(inRequest.Body, "account"), Str(inRequest.Body, "password"));
            string sdkToken = Str(inRequest.Body, "token");
            if (account == null && !string.IsNullOrEmpty(sdkToken))
                account = State.GetAccount(sdkToken);
            if (account == null)
                throw new ServerError(ErrorCode.TokenExpired, "no account: sign in with the SDK first");

            // Each game server of the list is this stand-in: the first at its own address, the
            // others with their number leading the path; pop 1 is the first's (the recommended).
            JsonArray servers = new JsonArray();
            JsonArray players = new JsonArray();
            bool hasTeam = false;
            for (int number = 1; number <= State.ServerNames.Length; number++)
            {
                Player player = State.OnServer(account, number).Player;
                string teamName = player == null ? string.Empty : player.Name;
                if (player != null)
                {
                    hasTeam = true;
                    players.Add(new JsonObject { ["num"] = number, ["player_name"] = teamName });
                }
                servers.Add(new JsonObject
                {
                    ["num"] = number,
                    ["id"] = State.ServerNames[number - 1],
                    ["host"] = number == 1 ? inRequest.Host : inRequest.Host + "/" + number,
                    ["pop"] = number,
                    ["push"] = 0,
                    ["team_name"] = teamName,
                });
            }

            return new JsonObject
            {
                ["game_list"] = servers,
                ["player_list"] = players,
                ["token"] = State.OpenSession(account),
                ["is_new"] = hasTeam ? 0 : 1,
                ["secret"] = new JsonArray(account.FastAccount, account.FastPassword),
            };
        }

        /// <summary>FindAccountFastPanel (ConnectRevision.RequestFindAccountFast): is the recovery pair right.</summary>
        JsonObject CheckFast(Request inRequest)
        {
            Account account = State.FindFastAccount(Str(inRequest.Body, "acc"), Str(inRequest.Body, "pwd"));
            return new JsonObject { ["success"] = account != null ? 1 : 0 };
        }

        /// <summary>
        /// CreateNickNamePanel -> ManagerSignIn.SendCreateTeamToServer: {token, playerinfo:
        /// {new_name, gender, avatar}}. Makes the player and answers like sign-in. Refused: an
        /// unknown token (2047), an empty, too long or taken name, or an account that has a team
        /// already (1006).
        /// </summary>
        JsonObject CreatePlayer(Request inRequest)
        {
            Account account = SessionAccount(inRequest);
            JsonObject info = inRequest.Body["playerinfo"] as JsonObject ?? new JsonObject();
            string name = Str(info, "new_name").Trim();
            if (account.Player != null)
                throw new ServerError(ErrorCode.NameRefused, "this account has a team already");
            if (name.Length == 0)
                throw new ServerError(ErrorCode.NameRefused, "the team name is empty");
            if (name.Length > NameMaxLength)
                throw new ServerError(ErrorCode.NameRefused, "the team name is longer than " + NameMaxLength);
            if (State.NameTaken(name))
                throw new ServerError(ErrorCode.NameRefused, "the team name is taken");

            State.CreatePlayer(account, name, Int(info, "gender"), Int(info, "avatar"), DateTime.UtcNow);
            return SignInReply(account, inRequest);
        }

        /// <summary>ManagerSignIn.ProcessSignin: {token} -> the whole save. 2047 for an unknown token, 2017 when the account has no team.</summary>
        JsonObject SignIn(Request inRequest)
        {
            Account account = SessionAccount(inRequest);
            if (account.Player == null)
                throw new ServerError(ErrorCode.NoPlayer, "no team on this server: create one first");
            return SignInReply(account, inRequest);
        }

        /// <summary>The account of the body's "token" (or the header's) on the request's server.</summary>
        Account SessionAccount(Request inRequest)
        {
            string token = Str(inRequest.Body, "token");
            Account account = State.OnServer(State.FindSession(string.IsNullOrEmpty(token) ? inRequest.Token : token), inRequest.Server);
            if (account == null)
                throw new ServerError(ErrorCode.TokenExpired, "unknown token");
            return account;
        }

        /// <summary>The save, with the session token the client sends from now on, the player id and the server time.</summary>
        JsonObject SignInReply(Account inAccount, Request inRequest)
        {
            DateTime now = DateTime.UtcNow;
            Player player = inAccount.Player;
            player.RefillBiscuits(now);
            player.ResetLotteries(now);
            player.LoginDay = now.Date;
            player.LastLogin = now;
            JsonObject reply = player.SaveJson(now);
            string token = Str(inRequest.Body, "token");
            reply["token"] = string.IsNullOrEmpty(token) ? inRequest.Token : token;
            reply["playerId"] = player.PlayerId;
            reply["server_time"] = Time(now);
            return reply;
        }
    }
}
