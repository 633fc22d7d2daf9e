/*
 * Wraps NetDataReader reads so a failed read returns a fallback value instead of throwing, and
 * builds lists from length-prefixed data. The serializable types read through these helpers, so
 * truncated input yields default values rather than exceptions.
 */
using System.Collections.Generic;
using LiteNetLib.Utils;

namespace SymeRix
{
    public class Utils
    {
        /// <summary>
        /// The single-argument overloads use these fallbacks: false, 0, 0L, an empty string and
        /// byte 0.
        /// </summary>
        public static bool GetBool(NetDataReader reader)
        {
            return GetBool(reader, false);
        }

        public static bool GetBool(NetDataReader reader, bool defaultValue)
        {
            if (reader.TryGetBool(out bool a))
                return a;
            return defaultValue;
        }

        public static int GetInt(NetDataReader reader)
        {
            return GetInt(reader, 0);
        }

        public static int GetInt(NetDataReader reader, int defaultvalue)
        {
            if (reader.TryGetInt(out int a))
                return a;
            return defaultvalue;
        }

        public static long GetLong(NetDataReader reader)
        {
            return GetLong(reader, 0);
        }

        public static long GetLong(NetDataReader reader, long defaultvalue)
        {
            if (reader.TryGetLong(out long a))
                return a;
            return defaultvalue;
        }

        public static string GetString(NetDataReader reader)
        {
            return GetString(reader, "");
        }

        public static string GetString(NetDataReader reader, string defaultvalue)
        {
            if (reader.TryGetString(out string a))
                return a;
            return defaultvalue;
        }

        public static byte GetByte(NetDataReader reader)
        {
            return GetByte(reader, 0);
        }

        public static byte GetByte(NetDataReader reader, byte defaultValue)
        {
            if (reader.TryGetByte(out byte b))
                return b;
            return defaultValue;
        }

        /// <summary>
        /// Clamps a byte to the range 0 to limit, mapping out-of-range enum bytes to NONE. For
        /// example, with limit 4, 3 stays 3 and 7 becomes 0.
        /// </summary>
        public static byte GetByteLimit(NetDataReader reader, byte limit)
        {
            byte b = GetByte(reader);
            return b > limit ? (byte)0 : b;
        }

        /// <summary>
        /// Reads an int length, then that many items. A missing or negative length gives an empty
        /// list. The loop also stops once the reader reaches the end, so an oversized length cannot
        /// run past the data. Each item is created with its parameterless constructor before it is
        /// read.
        /// </summary>
        public static List<T> GetList<T>(NetDataReader reader) where T : INetSerializable, new()
        {
            List<T> list = new List<T>();
            int len = GetInt(reader, 0);
            for (int i = 0; i < len && !reader.EndOfData; i++)
            {
                T temp = new T();
                temp.Deserialize(reader);
                list.Add(temp);
            }
            return list;
        }

        /// <summary>
        /// Uses the same pattern for strings, with each missing string read as empty.
        /// </summary>
        public static List<string> GetStringList(NetDataReader reader)
        {
            List<string> list = new List<string>();
            int len = GetInt(reader);
            for (int i = 0; i < len && !reader.EndOfData; i++)
                list.Add(GetString(reader));
            return list;
        }
    }
}
