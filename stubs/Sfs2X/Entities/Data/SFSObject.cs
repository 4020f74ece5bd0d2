// Stand-in for the SmartFox client library (Sfs2X): SFSObject, a map of typed values keyed by string.
// Every Put keeps the value with its type; a Get answers only what was put (see SFSValue).
using System.Collections.Generic;
using System.Text;
using Sfs2X.Util;

namespace Sfs2X.Entities.Data
{
    public class SFSObject : ISFSObject
    {
        private readonly Dictionary<string, SFSDataWrapper> data = new Dictionary<string, SFSDataWrapper>();
        private readonly List<string> order = new List<string>();

        public static SFSObject NewInstance()
        {
            return new SFSObject();
        }

        public static SFSObject NewFromBinaryData(ByteArray ba)
        {
            return (SFSObject)SFSDataSerializer.ReadObject(ba.Bytes);
        }

        public bool ContainsKey(string key) { return data.ContainsKey(key); }

        public bool IsNull(string key)
        {
            SFSDataWrapper w;
            return !data.TryGetValue(key, out w) || w.Type == SFSDataType.NULL;
        }

        public string[] GetKeys() { return order.ToArray(); }
        public int Size() { return order.Count; }

        public SFSDataWrapper GetData(string key)
        {
            SFSDataWrapper w;
            return data.TryGetValue(key, out w) ? w : null;
        }

        public void RemoveElement(string key)
        {
            if (data.Remove(key)) order.Remove(key);
        }

        public void Put(string key, SFSDataWrapper w)
        {
            if (!data.ContainsKey(key)) order.Add(key);
            data[key] = w;
        }

        private void Put(string key, SFSDataType type, object val) { Put(key, new SFSDataWrapper(type, val)); }
        private string Where(string key) { return "SFSObject key '" + key + "'"; }

        public bool GetBool(string key) { return SFSValue.Bool(GetData(key), Where(key)); }
        public byte GetByte(string key) { return SFSValue.Byte(GetData(key), Where(key)); }
        public short GetShort(string key) { return SFSValue.Short(GetData(key), Where(key)); }
        public int GetInt(string key) { return SFSValue.Int(GetData(key), Where(key)); }
        public long GetLong(string key) { return SFSValue.Long(GetData(key), Where(key)); }
        public float GetFloat(string key) { return SFSValue.Float(GetData(key), Where(key)); }
        public double GetDouble(string key) { return SFSValue.Double(GetData(key), Where(key)); }
        public string GetUtfString(string key) { return SFSValue.Ref<string>(GetData(key), SFSDataType.UTF_STRING, Where(key)); }
        public bool[] GetBoolArray(string key) { return SFSValue.Ref<bool[]>(GetData(key), SFSDataType.BOOL_ARRAY, Where(key)); }
        public ByteArray GetByteArray(string key) { return SFSValue.Ref<ByteArray>(GetData(key), SFSDataType.BYTE_ARRAY, Where(key)); }
        public short[] GetShortArray(string key) { return SFSValue.NumberArray<short>(GetData(key), SFSDataType.SHORT_ARRAY, Where(key)); }
        public int[] GetIntArray(string key) { return SFSValue.NumberArray<int>(GetData(key), SFSDataType.INT_ARRAY, Where(key)); }
        public long[] GetLongArray(string key) { return SFSValue.NumberArray<long>(GetData(key), SFSDataType.LONG_ARRAY, Where(key)); }
        public float[] GetFloatArray(string key) { return SFSValue.NumberArray<float>(GetData(key), SFSDataType.FLOAT_ARRAY, Where(key)); }
        public double[] GetDoubleArray(string key) { return SFSValue.NumberArray<double>(GetData(key), SFSDataType.DOUBLE_ARRAY, Where(key)); }
        public string[] GetUtfStringArray(string key) { return SFSValue.Ref<string[]>(GetData(key), SFSDataType.UTF_STRING_ARRAY, Where(key)); }
        public ISFSArray GetSFSArray(string key) { return SFSValue.Ref<ISFSArray>(GetData(key), SFSDataType.SFS_ARRAY, Where(key)); }
        public ISFSObject GetSFSObject(string key) { return SFSValue.Ref<ISFSObject>(GetData(key), SFSDataType.SFS_OBJECT, Where(key)); }

        public void PutNull(string key) { Put(key, SFSDataType.NULL, null); }
        public void PutBool(string key, bool val) { Put(key, SFSDataType.BOOL, val); }
        public void PutByte(string key, byte val) { Put(key, SFSDataType.BYTE, val); }
        public void PutShort(string key, short val) { Put(key, SFSDataType.SHORT, val); }
        public void PutInt(string key, int val) { Put(key, SFSDataType.INT, val); }
        public void PutLong(string key, long val) { Put(key, SFSDataType.LONG, val); }
        public void PutFloat(string key, float val) { Put(key, SFSDataType.FLOAT, val); }
        public void PutDouble(string key, double val) { Put(key, SFSDataType.DOUBLE, val); }
        public void PutUtfString(string key, string val) { Put(key, SFSDataType.UTF_STRING, val); }
        public void PutBoolArray(string key, bool[] val) { Put(key, SFSDataType.BOOL_ARRAY, val); }
        public void PutByteArray(string key, ByteArray val) { Put(key, SFSDataType.BYTE_ARRAY, val); }
        public void PutShortArray(string key, short[] val) { Put(key, SFSDataType.SHORT_ARRAY, val); }
        public void PutIntArray(string key, int[] val) { Put(key, SFSDataType.INT_ARRAY, val); }
        public void PutLongArray(string key, long[] val) { Put(key, SFSDataType.LONG_ARRAY, val); }
        public void PutFloatArray(string key, float[] val) { Put(key, SFSDataType.FLOAT_ARRAY, val); }
        public void PutDoubleArray(string key, double[] val) { Put(key, SFSDataType.DOUBLE_ARRAY, val); }
        public void PutUtfStringArray(string key, string[] val) { Put(key, SFSDataType.UTF_STRING_ARRAY, val); }
        public void PutSFSArray(string key, ISFSArray val) { Put(key, SFSDataType.SFS_ARRAY, val); }
        public void PutSFSObject(string key, ISFSObject val) { Put(key, SFSDataType.SFS_OBJECT, val); }

        public ByteArray ToBinary()
        {
            return new ByteArray(SFSDataSerializer.Write(new SFSDataWrapper(SFSDataType.SFS_OBJECT, this)));
        }

        public string GetDump()
        {
            StringBuilder sb = new StringBuilder("{");
            for (int i = 0; i < order.Count; i++)
            {
                if (i > 0) sb.Append(", ");
                sb.Append(order[i]).Append(": ").Append(SFSValue.Dump(data[order[i]]));
            }
            return sb.Append("}").ToString();
        }

        public override string ToString()
        {
            return GetDump();
        }
    }
}
