using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

/// <summary>
/// The format of the data tables and of the values saved in PlayerPrefs: an object serialized with
/// BinaryFormatter and written as Base64 text (a plain round trip, no key). Also the cutting helper
/// the CSV readers use. valvatecCryptography reaches the same methods.
/// </summary>
public class buhoCryptography
{
    /// <summary>
    /// Serializes a [Serializable] object and returns it as Base64 text.
    /// </summary>
    public static string ObjectToBinary(object inObject)
    {
        using (MemoryStream stream = new MemoryStream())
        {
            new BinaryFormatter().Serialize(stream, inObject);
            return Convert.ToBase64String(stream.ToArray());
        }
    }

    /// <summary>
    /// Reads back an object written by ObjectToBinary. Empty text gives null.
    /// </summary>
    public static object BinaryToObject(string inBinary)
    {
        if (string.IsNullOrEmpty(inBinary))
            return null;

        using (MemoryStream stream = new MemoryStream(Convert.FromBase64String(inBinary.Trim())))
        {
            return new BinaryFormatter().Deserialize(stream);
        }
    }

    /// <summary>
    /// Returns the text before the first inKey and removes that text and the key from ioString.
    /// When the key is absent the whole text is returned and ioString becomes empty, so repeated
    /// calls walk a "a;b;c;" line field by field and give empty fields once it is used up.
    /// Example: "12;Name;" with ";" returns "12" and leaves "Name;".
    /// </summary>
    public static string CutStrBeforeKey(ref string ioString, string inKey)
    {
        if (string.IsNullOrEmpty(ioString))
        {
            ioString = string.Empty;
            return string.Empty;
        }

        int index = ioString.IndexOf(inKey, StringComparison.Ordinal);
        if (index < 0)
        {
            string rest = ioString;
            ioString = string.Empty;
            return rest;
        }

        string result = ioString.Substring(0, index);
        ioString = ioString.Substring(index + inKey.Length);
        return result;
    }
}
