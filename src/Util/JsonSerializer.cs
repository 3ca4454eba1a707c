using LitJson;
using SimpleJson;

namespace Util
{
    /// <summary>
    /// Turns request/response classes into JSON trees and back for the server calls. Public fields
    /// and properties are written, nested lists (List&lt;List&lt;int&gt;&gt;) and classes without
    /// [Serializable] included, which is why it goes through LitJson and not JsonUtility. Fields the
    /// JSON lacks keep their initial values; JSON fields the class lacks are skipped.
    /// </summary>
    public class JsonSerializer
    {
        public static readonly JsonSerializer s_JsonSerializer = new JsonSerializer();

        public JsonObject SerializeToJson(object inObject)
        {
            if (inObject == null)
                return null;

            string json = JsonMapper.ToJson(inObject);
            return SimpleJson.SimpleJson.DeserializeObject(json) as JsonObject;
        }

        /// <summary>
        /// Null input gives default(T).
        /// </summary>
        public T Deserialize<T>(JsonObject inJson)
        {
            if (inJson == null)
                return default(T);

            return JsonMapper.ToObject<T>(inJson.ToString());
        }
    }
}
