using System;

namespace Util
{
    /// <summary>
    /// Typed wrapper around Enum.GetValues; T must be an enum type or the call throws.
    /// </summary>
    public class EnumHelper
    {
        public static T[] GetValues<T>()
        {
            return (T[])Enum.GetValues(typeof(T));
        }
    }
}
