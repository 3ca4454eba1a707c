/*
 * Converts between JSONObject and SimpleJson's JsonObject by writing one to text and parsing it as
 * the other, and converts typed objects through JsonSerializer.s_JsonSerializer. Each method
 * returns null or default(T) for null input.
 */
using SimpleJson;
using UnityEngine;

namespace Util
{
    public class JsonHelper
    {
        public JsonHelper()
        {
        }

        /// <summary>
        /// JSONObject 轉換為 JsonObject (以便能與新的Util.JsonSerializer連動)
        /// </summary>
        public static JsonObject JSONObjectToJsonObject(JSONObject inJson)
        {
            if (inJson == null)
            {
                return null;
            }
            // The as cast gives null when the text parses to something other than an object, such
            // as an array.
            JsonObject itsObj = SimpleJson.SimpleJson.DeserializeObject(inJson.ToString()) as JsonObject;
            return itsObj;
        }

        public static JSONObject JsonObjectToJSONObject(JsonObject inJson)
        {
            if (inJson == null)
            {
                return null;
            }

            JSONObject itsJsonObject = new JSONObject(inJson.ToString());
            return itsJsonObject;
        }

        public static JSONObject ObjectToJSONObject<T>(T inObject)
        {
            if (inObject == null)
            {
                return null;
            }

            // The object is serialized to a JSON tree, turned into text, and parsed again as a
            // JSONObject.
            var tempJs = JsonSerializer.s_JsonSerializer.SerializeToJson(inObject);

            JSONObject itsJsonObject = new JSONObject(tempJs.ToString());
            return itsJsonObject;
        }

        public static T JSONObjectToObject<T>(JSONObject inJson)
        {
            if (inJson == null)
            {
                return default(T);
            }

            // Typed deserialization goes through the SimpleJson form first, because the serializer
            // takes a JsonObject.
            JsonObject json = JSONObjectToJsonObject(inJson);

            var inObject = JsonSerializer.s_JsonSerializer.Deserialize<T>(json);
            return inObject;
        }
    }
}
