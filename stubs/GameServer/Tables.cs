// Stands in for the game server's copy of the game data: it reads the same tables as the game, from their plain JSON sources in data/.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json.Nodes;

namespace GameServer
{
    /// <summary>
    /// The game tables (data/&lt;name&gt;.json, {"Datas": [row...]}), read once each. The folder is
    /// GAME_TABLES, else the first 'data' folder holding Characters.json above the program or the
    /// current folder.
    /// </summary>
    public static class Tables
    {
        public const string FolderVariable = "GAME_TABLES";
        static readonly Dictionary<string, JsonObject> files = new Dictionary<string, JsonObject>(StringComparer.OrdinalIgnoreCase);
        static string folder;

        public static string Folder
        {
            get { return folder ?? (folder = Environment.GetEnvironmentVariable(FolderVariable) ?? Find()); }
            set { lock (files) { folder = value; files.Clear(); } }
        }

        static string Find()
        {
            foreach (string start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
            {
                for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                {
                    string candidate = Path.Combine(dir.FullName, "data");
                    if (System.IO.File.Exists(Path.Combine(candidate, "Characters.json")))
                        return candidate;
                }
            }
            return Path.Combine(Directory.GetCurrentDirectory(), "data");
        }

        /// <summary>The whole file of a table (an empty object when there is none).</summary>
        public static JsonObject File(string inName)
        {
            lock (files)
            {
                JsonObject file;
                if (!files.TryGetValue(inName, out file))
                {
                    string path = Path.Combine(Folder, inName + ".json");
                    file = System.IO.File.Exists(path) ? JsonNode.Parse(System.IO.File.ReadAllText(path)) as JsonObject : null;
                    files[inName] = file = file ?? new JsonObject();
                }
                return file;
            }
        }

        /// <summary>The rows of a table ("Datas").</summary>
        public static IEnumerable<JsonObject> Rows(string inName)
        {
            JsonArray rows = File(inName)["Datas"] as JsonArray;
            if (rows == null)
                yield break;
            foreach (JsonNode row in rows)
            {
                if (row is JsonObject json)
                    yield return json;
            }
        }

        /// <summary>The row whose ID (or Id) is inId; null when there is none.</summary>
        public static JsonObject Row(string inName, int inId)
        {
            foreach (JsonObject row in Rows(inName))
            {
                if (Int(row, "ID", Int(row, "Id", int.MinValue)) == inId)
                    return row;
            }
            return null;
        }

        /// <summary>A value of the Parameter table (ParaKey -> ParaValue); inDefault when it has none.</summary>
        public static int Parameter(string inKey, int inDefault = 0)
        {
            if (File("Parameter")["Parameter"] is JsonArray parameters)
            {
                foreach (JsonNode node in parameters)
                {
                    if (node is JsonObject row && (string)row["ParaKey"] == inKey)
                        return Int(row, "ParaValue", inDefault);
                }
            }
            return inDefault;
        }

        /// <summary>A number field of a row (inDefault when it has none).</summary>
        public static int Int(JsonObject inRow, string inKey, int inDefault = 0)
        {
            JsonValue value = inRow == null ? null : inRow[inKey] as JsonValue;
            if (value == null)
                return inDefault;
            if (value.TryGetValue(out int i))
                return i;
            if (value.TryGetValue(out double d))
                return (int)d;
            if (value.TryGetValue(out bool b))
                return b ? 1 : 0;
            if (value.TryGetValue(out string s) && int.TryParse(s, out i))
                return i;
            return inDefault;
        }

        /// <summary>A list-of-numbers field of a row (empty when it has none).</summary>
        public static List<int> Ints(JsonObject inRow, string inKey)
        {
            List<int> list = new List<int>();
            if (inRow != null && inRow[inKey] is JsonArray array)
            {
                foreach (JsonNode node in array)
                    list.Add(node is JsonValue value && value.TryGetValue(out double d) ? (int)d : 0);
            }
            return list;
        }
    }
}
