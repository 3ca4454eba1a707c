using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

/// <summary>
/// Deep copy by a BinaryFormatter round trip; every object reachable from source must be
/// serializable too.
/// </summary>
public static class CloneHelper
{
    //深度复制
    public static T Clone<T>(T source)
    {
        // The check runs before the null test, so a null of a non-serializable type still throws.
        if (!typeof (T).IsSerializable)
        {
            throw new ArgumentException("The type must be serializable.", "source");
        }

        // Don't serialize a null object, simply return the default for that object
        if (object.ReferenceEquals(source, null))
        {
            return default(T);
        }
        IFormatter formatter = new BinaryFormatter();
        Stream stream = new MemoryStream();
        using (stream)
        {
            formatter.Serialize(stream, source);
            stream.Seek(0, SeekOrigin.Begin);
            return (T) formatter.Deserialize(stream);
        }
    }
}
