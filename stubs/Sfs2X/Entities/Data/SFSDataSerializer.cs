// Stand-in for the SmartFox client library (Sfs2X): the binary form of SFSObject and SFSArray that the
// client stand-in and the server stand-in exchange. Each value is written as its SFSDataType byte and
// its payload (little-endian numbers, UTF-8 strings with an int length), so every type round-trips.
using System;
using System.IO;
using System.Text;
using Sfs2X.Util;

namespace Sfs2X.Entities.Data
{
    internal static class SFSDataSerializer
    {
        /// <summary>
        /// Unlike the SmartFox library, which writes numbers big-endian and gives strings and
        /// collection sizes a 16-bit length, this stub writes little-endian with 32-bit lengths.
        /// Its bytes therefore round-trip only through this stub and cannot be read by a real
        /// SmartFox client or server.
        /// </summary>
        public static byte[] Write(SFSDataWrapper w)
        {
            using (MemoryStream ms = new MemoryStream())
            using (BinaryWriter bw = new BinaryWriter(ms, Encoding.UTF8))
            {
                WriteValue(bw, w);
                bw.Flush();
                return ms.ToArray();
            }
        }

        public static ISFSObject ReadObject(byte[] bytes)
        {
            return Read<ISFSObject>(bytes, SFSDataType.SFS_OBJECT);
        }

        public static ISFSArray ReadArray(byte[] bytes)
        {
            return Read<ISFSArray>(bytes, SFSDataType.SFS_ARRAY);
        }

        private static T Read<T>(byte[] bytes, SFSDataType type) where T : class
        {
            using (BinaryReader br = new BinaryReader(new MemoryStream(bytes), Encoding.UTF8))
            {
                SFSDataWrapper w = ReadValue(br);
                if (w.Type != type) throw new InvalidDataException("expected a " + type + ", read a " + w.Type);
                return (T)w.Data;
            }
        }

        private static void WriteString(BinaryWriter bw, string s)
        {
            byte[] b = Encoding.UTF8.GetBytes(s);
            bw.Write(b.Length);
            bw.Write(b);
        }

        private static string ReadString(BinaryReader br)
        {
            return Encoding.UTF8.GetString(br.ReadBytes(Count(br)));
        }

        private static int Count(BinaryReader br)
        {
            int n = br.ReadInt32();
            if (n < 0 || n > br.BaseStream.Length - br.BaseStream.Position) throw new InvalidDataException("bad length " + n);
            return n;
        }

        private static void WriteValue(BinaryWriter bw, SFSDataWrapper w)
        {
            bw.Write((byte)w.Type);
            switch (w.Type)
            {
                case SFSDataType.NULL: break;
                case SFSDataType.BOOL: bw.Write((bool)w.Data); break;
                case SFSDataType.BYTE: bw.Write((byte)w.Data); break;
                case SFSDataType.SHORT: bw.Write((short)w.Data); break;
                case SFSDataType.INT: bw.Write((int)w.Data); break;
                case SFSDataType.LONG: bw.Write((long)w.Data); break;
                case SFSDataType.FLOAT: bw.Write((float)w.Data); break;
                case SFSDataType.DOUBLE: bw.Write((double)w.Data); break;
                case SFSDataType.UTF_STRING: WriteString(bw, (string)w.Data); break;
                case SFSDataType.BYTE_ARRAY:
                    byte[] bytes = ((ByteArray)w.Data).Bytes;
                    bw.Write(bytes.Length);
                    bw.Write(bytes);
                    break;
                case SFSDataType.BOOL_ARRAY:
                case SFSDataType.SHORT_ARRAY:
                case SFSDataType.INT_ARRAY:
                case SFSDataType.LONG_ARRAY:
                case SFSDataType.FLOAT_ARRAY:
                case SFSDataType.DOUBLE_ARRAY:
                case SFSDataType.UTF_STRING_ARRAY:
                    Array a = (Array)w.Data;
                    bw.Write(a.Length);
                    foreach (object o in a)
                    {
                        if (o is bool) bw.Write((bool)o);
                        else if (o is short) bw.Write((short)o);
                        else if (o is int) bw.Write((int)o);
                        else if (o is long) bw.Write((long)o);
                        else if (o is float) bw.Write((float)o);
                        else if (o is double) bw.Write((double)o);
                        else WriteString(bw, (string)o ?? string.Empty);
                    }
                    break;
                case SFSDataType.SFS_ARRAY:
                    ISFSArray arr = (ISFSArray)w.Data;
                    bw.Write(arr.Size());
                    for (int i = 0; i < arr.Size(); i++) WriteValue(bw, arr.GetWrappedElementAt(i));
                    break;
                case SFSDataType.SFS_OBJECT:
                    ISFSObject obj = (ISFSObject)w.Data;
                    string[] keys = obj.GetKeys();
                    bw.Write(keys.Length);
                    foreach (string key in keys)
                    {
                        WriteString(bw, key);
                        WriteValue(bw, obj.GetData(key));
                    }
                    break;
                default:
                    throw new InvalidDataException("unknown type " + w.Type);
            }
        }

        private static SFSDataWrapper ReadValue(BinaryReader br)
        {
            SFSDataType type = (SFSDataType)br.ReadByte();
            object v;
            int n;
            switch (type)
            {
                case SFSDataType.NULL: v = null; break;
                case SFSDataType.BOOL: v = br.ReadBoolean(); break;
                case SFSDataType.BYTE: v = br.ReadByte(); break;
                case SFSDataType.SHORT: v = br.ReadInt16(); break;
                case SFSDataType.INT: v = br.ReadInt32(); break;
                case SFSDataType.LONG: v = br.ReadInt64(); break;
                case SFSDataType.FLOAT: v = br.ReadSingle(); break;
                case SFSDataType.DOUBLE: v = br.ReadDouble(); break;
                case SFSDataType.UTF_STRING: v = ReadString(br); break;
                case SFSDataType.BYTE_ARRAY: v = new ByteArray(br.ReadBytes(Count(br))); break;
                case SFSDataType.BOOL_ARRAY: { n = Count(br); bool[] a = new bool[n]; for (int i = 0; i < n; i++) a[i] = br.ReadBoolean(); v = a; } break;
                case SFSDataType.SHORT_ARRAY: { n = Count(br); short[] a = new short[n]; for (int i = 0; i < n; i++) a[i] = br.ReadInt16(); v = a; } break;
                case SFSDataType.INT_ARRAY: { n = Count(br); int[] a = new int[n]; for (int i = 0; i < n; i++) a[i] = br.ReadInt32(); v = a; } break;
                case SFSDataType.LONG_ARRAY: { n = Count(br); long[] a = new long[n]; for (int i = 0; i < n; i++) a[i] = br.ReadInt64(); v = a; } break;
                case SFSDataType.FLOAT_ARRAY: { n = Count(br); float[] a = new float[n]; for (int i = 0; i < n; i++) a[i] = br.ReadSingle(); v = a; } break;
                case SFSDataType.DOUBLE_ARRAY: { n = Count(br); double[] a = new double[n]; for (int i = 0; i < n; i++) a[i] = br.ReadDouble(); v = a; } break;
                case SFSDataType.UTF_STRING_ARRAY: { n = Count(br); string[] a = new string[n]; for (int i = 0; i < n; i++) a[i] = ReadString(br); v = a; } break;
                case SFSDataType.SFS_ARRAY:
                    {
                        n = Count(br);
                        SFSArray a = new SFSArray();
                        for (int i = 0; i < n; i++) a.Add(ReadValue(br));
                        v = a;
                    }
                    break;
                case SFSDataType.SFS_OBJECT:
                    {
                        n = Count(br);
                        SFSObject o = new SFSObject();
                        for (int i = 0; i < n; i++)
                        {
                            string key = ReadString(br);
                            o.Put(key, ReadValue(br));
                        }
                        v = o;
                    }
                    break;
                default:
                    throw new InvalidDataException("unknown type byte " + (int)type);
            }
            return new SFSDataWrapper(type, v);
        }
    }
}
