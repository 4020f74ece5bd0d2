// Stand-in for the SmartFox client library (Sfs2X): reading a stored value as the type a getter asks for.
// A numeric getter also reads a value stored as another numeric type (replies written in JSON); nothing
// else converts. A missing value is null for objects, strings and arrays; a missing number or bool throws.
using System;
using System.Collections.Generic;
using Sfs2X.Util;

namespace Sfs2X.Entities.Data
{
    internal static class SFSValue
    {
        private static bool IsNumber(SFSDataType t)
        {
            return t >= SFSDataType.BYTE && t <= SFSDataType.DOUBLE;
        }

        private static object Need(SFSDataWrapper w, string where, string what)
        {
            if (w == null || w.Type == SFSDataType.NULL)
                throw new KeyNotFoundException(where + " holds no " + what);
            return w.Data;
        }

        private static object Number(SFSDataWrapper w, string where, string what)
        {
            object d = Need(w, where, what);
            if (!IsNumber(w.Type))
                throw new InvalidCastException(where + " holds a " + w.Type + ", not a " + what);
            return d;
        }

        public static bool Bool(SFSDataWrapper w, string where)
        {
            object d = Need(w, where, "bool");
            if (w.Type != SFSDataType.BOOL)
                throw new InvalidCastException(where + " holds a " + w.Type + ", not a bool");
            return (bool)d;
        }

        public static byte Byte(SFSDataWrapper w, string where) { return Convert.ToByte(Number(w, where, "byte")); }
        public static short Short(SFSDataWrapper w, string where) { return Convert.ToInt16(Number(w, where, "short")); }
        public static int Int(SFSDataWrapper w, string where) { return Convert.ToInt32(Number(w, where, "int")); }
        public static long Long(SFSDataWrapper w, string where) { return Convert.ToInt64(Number(w, where, "long")); }
        public static float Float(SFSDataWrapper w, string where) { return Convert.ToSingle(Number(w, where, "float")); }
        public static double Double(SFSDataWrapper w, string where) { return Convert.ToDouble(Number(w, where, "double")); }

        /// <summary>Strings, byte arrays, arrays and objects: null when missing, an error when of another type.</summary>
        public static T Ref<T>(SFSDataWrapper w, SFSDataType type, string where) where T : class
        {
            if (w == null || w.Type == SFSDataType.NULL) return null;
            if (w.Type != type)
                throw new InvalidCastException(where + " holds a " + w.Type + ", not a " + type);
            return (T)w.Data;
        }

        /// <summary>A numeric array, converted element by element from another numeric array type.</summary>
        public static T[] NumberArray<T>(SFSDataWrapper w, SFSDataType type, string where)
        {
            if (w == null || w.Type == SFSDataType.NULL) return null;
            if (w.Type == type) return (T[])w.Data;
            if (w.Type < SFSDataType.SHORT_ARRAY || w.Type > SFSDataType.DOUBLE_ARRAY || w.Type == SFSDataType.BYTE_ARRAY)
                throw new InvalidCastException(where + " holds a " + w.Type + ", not a " + type);
            Array src = (Array)w.Data;
            T[] result = new T[src.Length];
            for (int i = 0; i < src.Length; i++)
                result[i] = (T)Convert.ChangeType(src.GetValue(i), typeof(T));
            return result;
        }

        public static string Dump(SFSDataWrapper w)
        {
            switch (w.Type)
            {
                case SFSDataType.NULL: return "null";
                case SFSDataType.UTF_STRING: return "\"" + w.Data + "\"";
                case SFSDataType.BYTE_ARRAY: return "bytes\"" + System.Text.Encoding.UTF8.GetString(((ByteArray)w.Data).Bytes) + "\"";
                case SFSDataType.SFS_OBJECT: return ((ISFSObject)w.Data).GetDump();
                case SFSDataType.SFS_ARRAY: return ((ISFSArray)w.Data).GetDump();
                case SFSDataType.BOOL_ARRAY:
                case SFSDataType.SHORT_ARRAY:
                case SFSDataType.INT_ARRAY:
                case SFSDataType.LONG_ARRAY:
                case SFSDataType.FLOAT_ARRAY:
                case SFSDataType.DOUBLE_ARRAY:
                case SFSDataType.UTF_STRING_ARRAY:
                    List<string> items = new List<string>();
                    foreach (object o in (Array)w.Data) items.Add(o is string ? "\"" + o + "\"" : Convert.ToString(o, System.Globalization.CultureInfo.InvariantCulture));
                    return w.Type.ToString().ToLowerInvariant() + "[" + string.Join(",", items) + "]";
                default:
                    return "(" + w.Type.ToString().ToLowerInvariant() + ")" + Convert.ToString(w.Data, System.Globalization.CultureInfo.InvariantCulture);
            }
        }
    }
}
