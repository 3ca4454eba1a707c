/*
 * Holds the server list response and picks which server the client should use. ServerList and
 * PlayerTeam wrap the raw lists so they are never null. SetupPlayerTeam copies each team name onto
 * the server with the same number, so it must run before TeamName is read. MyServerInfo prefers
 * the server number remembered in PlayerPrefs and falls back to RecommandServerInfo. The secret
 * list carries account and password by position, and the other classes are element shapes with
 * readable aliases for raw fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ZalviMex
{
    namespace NetworkData
    {
        [Serializable]
        public class ResponseServerList
        {
            public const string ServerNumberLastTimeKey = "ServerNumberLastTime";

            public bool IsNewAccount { get { return is_new > 0; } }
            public NetworkError error;
            public List<ServerStatusInfo> game_list;
            public List<ServerStatusInfo> ServerList { get { return game_list ?? (game_list = new List<ServerStatusInfo>()); } }
            public List<ServerTeamInfo> player_list;
            public List<ServerTeamInfo> PlayerTeam { get { return player_list ?? (player_list = new List<ServerTeamInfo>()); } }

            public string token;
            public int is_new;
            /// <summary>
            /// Null and empty tokens both come back as String.Empty.
            /// </summary>
            public string MyToken { get { return String.IsNullOrEmpty(token) ? String.Empty : token; } }

            public List<string> secret;
            /// <summary>
            /// The account is the first secret entry and the password the second; missing entries
            /// yield String.Empty.
            /// </summary>
            public string MyAccount
            { 
                get 
                { 
                    if (secret == null)
                        return String.Empty;
                    if (secret.Count == 0)
                        return String.Empty;
                    return secret[0]; 
                } 
            }
            public string MyPassword 
            { 
                get
                {
                    if (secret == null)
                        return String.Empty;
                    if (secret.Count < 2)
                        return String.Empty;
                    return secret[1]; 
                } 
            }

            public NetworkError Error { get { return error ?? (error = new NetworkError()); } }

            /// <summary>
            /// Servers with no matching team keep their current team_name; if two teams share a
            /// number, the later one wins.
            /// </summary>
            public void SetupPlayerTeam()
            {
                List<ServerTeamInfo> datas = PlayerTeam;
                for (int i = 0; i < datas.Count; ++i)
                {
                    ServerTeamInfo itsTeam = datas[i];
                    ServerStatusInfo info = ServerList.Find(x=> x.Order == itsTeam.Order);
                    if (info != null)
                        info.team_name = itsTeam.PlayerTeamName;
                }
            }

            #region 仅限客户端使用
            public int ServerNumberLastTime
            {
                // Returns -1 when no value has been stored; if no server has that number,
                // MyServerInfo falls back to the recommendation.
                get { return PlayerPrefs.GetInt(ServerNumberLastTimeKey, -1); }
                set { PlayerPrefs.SetInt(ServerNumberLastTimeKey, value); }
            }
            public ServerStatusInfo MyServerInfo
            {
                get 
                {
                    ServerStatusInfo r = ServerList.Find(x=> x.Order == ServerNumberLastTime);
                    if (r != null)
                        return r;
                    return RecommandServerInfo;
                }
            }
            public ServerStatusInfo RecommandServerInfo
            {
                get 
                {
                    // Servers with a nonzero pop sort before pop 0, then by ascending pop, then
                    // new servers first. E.g. pops 0, 2 and 1 order as 1, 2, 0. An empty list
                    // returns null.
                    List<ServerStatusInfo> datas = ServerList.OrderBy(x => x.pop == 0).ThenBy(x => x.pop).ThenByDescending(x => x.IsNew).ToList();
                    return datas.Count > 0 ? datas[0] : null;
                }
            }
            #endregion
        }

        [Serializable]
        public class ServerStatusInfo
        {
            public int num;
            public int Order { get { return num; } }

            public string id;
            public string Name { get { return id; } }

            public string host;
            public string HttpPosition { get { return host; } }

            public int pop;
            /// <summary>
            /// pop is cast straight to eServerStatus, and the same value drives the recommendation
            /// order.
            /// </summary>
            public eServerStatus Status { get { return (eServerStatus)pop; } }

            public int push;
            public bool IsNew { get { return push > 0; } }

            public string team_name;
            public string TeamName { get { return team_name; } }
        }

        [Serializable]
        public class ServerTeamInfo
        {
            public int num;
            public int Order { get { return num; } }
            public string player_name;
            public string PlayerTeamName { get { return player_name; } }
        }

        [Serializable]
        public class ResponseFindMyAccount
        {
            public NetworkError error;
            public int success;
            public bool IsSuccess { get { return success > 0; } }
        }
    }

}
