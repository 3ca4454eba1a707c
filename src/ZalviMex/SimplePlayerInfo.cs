/*
 * Serializable summary of a player's name, UTC login time, name order, gender, avatar and platform
 * id, plus string key constants, three of which match field names.
 */
using System;
using UnityEngine;

namespace ZalviMex
{
    namespace NetworkData
    {
        [Serializable]
        public class SimplePlayerInfo
        {
            public string player_name;
            public string player_logintime;	// UTC Time
            public int name_order;
            public int gender;  //1 = male 2 = female 
            public const string PlayerInfoKey = "playerinfo";
            public const string PlatformKey = "platform_id";
            public const string GenderKey = "gender";
            public const string AvatarKey = "avatar";
            public int avatar;

			public string platform_id;
        }
    }
}
