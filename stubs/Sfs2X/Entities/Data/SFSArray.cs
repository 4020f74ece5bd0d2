// Stand-in for the SmartFox client library (Sfs2X): SFSArray, a list of typed values.
// A Get past the end answers like a missing key of SFSObject: null for objects, strings and arrays,
// an error for numbers and bools.
using System.Collections.Generic;
using System.Text;
using Sfs2X.Util;

namespace Sfs2X.Entities.Data
{
    public class SFSArray : ISFSArray
    {
        private readonly List<SFSDataWrapper> data = new List<SFSDataWrapper>();

        public static SFSArray NewInstance()
        {
            return new SFSArray();
        }

        public static SFSArray NewFromBinaryData(ByteArray ba)
        {
            return (SFSArray)SFSDataSerializer.ReadArray(ba.Bytes);
        }

        public int Size() { return data.Count; }

        /// <summary>
        /// An index past the end counts as null here, where the Sfs2X SFSArray throws an
        /// ArgumentOutOfRangeException.
        /// </summary>
        public bool IsNull(int index)
        {
            SFSDataWrapper w = GetWrappedElementAt(index);
            return w == null || w.Type == SFSDataType.NULL;
        }

        /// <summary>
        /// An index outside 0..Size()-1 gives null in this stub, unlike Sfs2X, whose list lookup
        /// throws an ArgumentOutOfRangeException. Every typed getter goes through this lookup, so a
        /// getter past the end gives null for strings, arrays and objects instead of throwing.
        /// </summary>
        public SFSDataWrapper GetWrappedElementAt(int index)
        {
            return index >= 0 && index < data.Count ? data[index] : null;
        }

        public void Add(SFSDataWrapper wrapped) { data.Add(wrapped); }

        private void Add(SFSDataType type, object val) { data.Add(new SFSDataWrapper(type, val)); }
        private SFSDataWrapper At(int index) { return GetWrappedElementAt(index); }
        private string Where(int index) { return "SFSArray index " + index + " (size " + data.Count + ")"; }

        public bool GetBool(int index) { return SFSValue.Bool(At(index), Where(index)); }
        public byte GetByte(int index) { return SFSValue.Byte(At(index), Where(index)); }
        public short GetShort(int index) { return SFSValue.Short(At(index), Where(index)); }
        public int GetInt(int index) { return SFSValue.Int(At(index), Where(index)); }
        public long GetLong(int index) { return SFSValue.Long(At(index), Where(index)); }
        public float GetFloat(int index) { return SFSValue.Float(At(index), Where(index)); }
        public double GetDouble(int index) { return SFSValue.Double(At(index), Where(index)); }
        public string GetUtfString(int index) { return SFSValue.Ref<string>(At(index), SFSDataType.UTF_STRING, Where(index)); }
        public bool[] GetBoolArray(int index) { return SFSValue.Ref<bool[]>(At(index), SFSDataType.BOOL_ARRAY, Where(index)); }
        public ByteArray GetByteArray(int index) { return SFSValue.Ref<ByteArray>(At(index), SFSDataType.BYTE_ARRAY, Where(index)); }
        public short[] GetShortArray(int index) { return SFSValue.NumberArray<short>(At(index), SFSDataType.SHORT_ARRAY, Where(index)); }
        public int[] GetIntArray(int index) { return SFSValue.NumberArray<int>(At(index), SFSDataType.INT_ARRAY, Where(index)); }
        public long[] GetLongArray(int index) { return SFSValue.NumberArray<long>(At(index), SFSDataType.LONG_ARRAY, Where(index)); }
        public float[] GetFloatArray(int index) { return SFSValue.NumberArray<float>(At(index), SFSDataType.FLOAT_ARRAY, Where(index)); }
        public double[] GetDoubleArray(int index) { return SFSValue.NumberArray<double>(At(index), SFSDataType.DOUBLE_ARRAY, Where(index)); }
        public string[] GetUtfStringArray(int index) { return SFSValue.Ref<string[]>(At(index), SFSDataType.UTF_STRING_ARRAY, Where(index)); }
        public ISFSArray GetSFSArray(int index) { return SFSValue.Ref<ISFSArray>(At(index), SFSDataType.SFS_ARRAY, Where(index)); }
        public ISFSObject GetSFSObject(int index) { return SFSValue.Ref<ISFSObject>(At(index), SFSDataType.SFS_OBJECT, Where(index)); }

        public void AddNull() { Add(SFSDataType.NULL, null); }
        public void AddBool(bool val) { Add(SFSDataType.BOOL, val); }
        public void AddByte(byte val) { Add(SFSDataType.BYTE, val); }
        public void AddShort(short val) { Add(SFSDataType.SHORT, val); }
        public void AddInt(int val) { Add(SFSDataType.INT, val); }
        public void AddLong(long val) { Add(SFSDataType.LONG, val); }
        public void AddFloat(float val) { Add(SFSDataType.FLOAT, val); }
        public void AddDouble(double val) { Add(SFSDataType.DOUBLE, val); }
        public void AddUtfString(string val) { Add(SFSDataType.UTF_STRING, val); }
        public void AddBoolArray(bool[] val) { Add(SFSDataType.BOOL_ARRAY, val); }
        public void AddByteArray(ByteArray val) { Add(SFSDataType.BYTE_ARRAY, val); }
        public void AddShortArray(short[] val) { Add(SFSDataType.SHORT_ARRAY, val); }
        public void AddIntArray(int[] val) { Add(SFSDataType.INT_ARRAY, val); }
        public void AddLongArray(long[] val) { Add(SFSDataType.LONG_ARRAY, val); }
        public void AddFloatArray(float[] val) { Add(SFSDataType.FLOAT_ARRAY, val); }
        public void AddDoubleArray(double[] val) { Add(SFSDataType.DOUBLE_ARRAY, val); }
        public void AddUtfStringArray(string[] val) { Add(SFSDataType.UTF_STRING_ARRAY, val); }
        public void AddSFSArray(ISFSArray val) { Add(SFSDataType.SFS_ARRAY, val); }
        public void AddSFSObject(ISFSObject val) { Add(SFSDataType.SFS_OBJECT, val); }

        public ByteArray ToBinary()
        {
            return new ByteArray(SFSDataSerializer.Write(new SFSDataWrapper(SFSDataType.SFS_ARRAY, this)));
        }

        public string GetDump()
        {
            StringBuilder sb = new StringBuilder("[");
            for (int i = 0; i < data.Count; i++)
            {
                if (i > 0) sb.Append(", ");
                sb.Append(SFSValue.Dump(data[i]));
            }
            return sb.Append("]").ToString();
        }

        public override string ToString()
        {
            return GetDump();
        }
    }
}
