/*
 * Holds one character's end-of-battle values and decodes them from the "characters" array of a
 * battle-result JSON.
 */
using System.Collections.Generic;
using Util;

namespace ZalviMex
{
    [System.Serializable]
    public struct BattleEndCharacterData
    {
        public const string JsonKey = "characters";

        public int character_id;
        public int character_level;
        public int character_exp;
        public int character_allexp;
        public int character_equip;
        public int character_friendship;
        public int character_buff;

        /// <summary>
        /// Returns an empty list when the JSON is null or lacks the key. Otherwise it converts each
        /// array element in order, one struct per element.
        /// </summary>
        public static List<BattleEndCharacterData> DecodeBattleEndData(JSONObject inJson)
        {
            var returnValue = new List<BattleEndCharacterData>();

            if (inJson != null && inJson.HasField(JsonKey))
            {
                var items = inJson[JsonKey];
                for (int i = 0; i < items.Count; i++)
                {
                    var item = JsonHelper.JSONObjectToObject<BattleEndCharacterData>(items[i]);
                    returnValue.Add(item);
                }
            }

            return returnValue;
        }
    }
}
