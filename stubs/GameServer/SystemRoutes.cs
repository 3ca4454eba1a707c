// Stands in for the game server's answers to the system menu, the profile and the debug menu: the recovery password, the avatar, the support character, and the debug menu's added events.
using System;
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class Server
    {
        /// <summary>The recovery password's length and letters (SetPasswordPanel checks the same before it sends).</summary>
        public const int FastPasswordMin = 6;
        public const int FastPasswordMax = 10;

        partial void AddSystemRoutes()
        {
            Route("Revision/Revision_SetFastPwd", SetFastPassword);
            Route("info/changeAvatar", ChangeAvatar);
            Route("character/changeLeader", ChangeLeader);
            Route("Tool/Tool_AddEvent", AddEvent);
        }

        /// <summary>
        /// SetPasswordPanel -> ConnectRevision.SetFastPwd {pwd}: the player's recovery password
        /// becomes pwd; answers the pair {acc, pwd} (user/checkFast and user/signin take it on
        /// another machine). A password of other length or letters is refused (1001).
        /// </summary>
        JsonObject SetFastPassword(Request inRequest)
        {
            Me(inRequest);
            Account account = State.FindSession(inRequest.Token);
            account = account.Main ?? account;
            string password = Str(inRequest.Body, "pwd");
            if (password.Length < FastPasswordMin || password.Length > FastPasswordMax || !IsLettersAndDigits(password))
                throw new ServerError(ErrorCode.BadRequest, "the password is 6 to 10 letters or digits");
            account.FastPassword = password;
            return new JsonObject { ["acc"] = account.FastAccount, ["pwd"] = account.FastPassword };
        }

        static bool IsLettersAndDigits(string inText)
        {
            foreach (char c in inText)
                if (c > 127 || !char.IsLetterOrDigit(c))
                    return false;
            return true;
        }

        /// <summary>
        /// PickPlayerPicturePanel -> ConnectInfo.RequestSetPictureCode {avatar}: a PlayerPicture row
        /// whose event (EventId, 0 none) the player has done becomes the avatar; answers {avatar}.
        /// Another picture is refused (1001).
        /// </summary>
        JsonObject ChangeAvatar(Request inRequest)
        {
            Player player = Me(inRequest);
            int avatar = Int(inRequest.Body, "avatar", -1);
            JsonObject row = Tables.Row("PlayerPicture", avatar);
            int eventId = Tables.Int(row, "EventId");
            if (row == null || (eventId > 0 && !player.EventsDone.Contains(eventId)))
                throw new ServerError(ErrorCode.BadRequest, "no such picture: " + avatar);
            player.Avatar = avatar;
            return new JsonObject { ["avatar"] = player.Avatar };
        }

        /// <summary>
        /// PersonalPanel's partner (SelectCharacter2Panel) -> ConnectInfo.RequestChangeLeader
        /// {character_id}: the character the player owns becomes the one friends see (leader);
        /// answers {character_id}. A character the player lacks is refused (1001).
        /// </summary>
        JsonObject ChangeLeader(Request inRequest)
        {
            Player player = Me(inRequest);
            int characterId = Int(inRequest.Body, "character_id");
            if (player.Character(characterId) == null)
                throw new ServerError(ErrorCode.BadRequest, "no such character: " + characterId);
            player.Leader = characterId;
            return new JsonObject { ["character_id"] = player.Leader };
        }

        /// <summary>
        /// The debug menu's DebugTutorialMenu.PassEvent -> ConnectTool.AddEvent {cindex, sindex}:
        /// the event of that chapter and stage (Events CharterIndex, StageIndex) counts as done;
        /// answers its id. An unknown one is refused (1001).
        /// </summary>
        JsonObject AddEvent(Request inRequest)
        {
            Player player = Me(inRequest);
            string chapter = Int(inRequest.Body, "cindex").ToString();
            string stage = Int(inRequest.Body, "sindex").ToString();
            foreach (JsonObject row in Tables.Rows("Events"))
            {
                if (Str(row, "CharterIndex") != chapter || Str(row, "StageIndex") != stage)
                    continue;
                int id = Tables.Int(row, "ID");
                if (!player.EventsDone.Contains(id))
                    player.EventsDone.Add(id);
                return new JsonObject { ["id"] = id };
            }
            throw new ServerError(ErrorCode.BadRequest, "no event of chapter " + chapter + " stage " + stage);
        }
    }
}
