// Stand-in for UNet's synchronized lists (UnityEngine.Networking): SyncList<T>, a real list that reports each change to its Callback,
// and SyncListStruct<T>, whose items are written and read field by field (public fields in declaration order: whole numbers and enums
// packed, the rest in NetworkWriter's own forms, nested structs recursively), which is what the weaver generated for each struct.
// In one process every side shares the list, so nothing is sent.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Networking
{
    public abstract class SyncList<T> : IList<T>
    {
        public delegate void SyncListChanged(Operation op, int itemIndex);
        public enum Operation { OP_ADD, OP_CLEAR, OP_INSERT, OP_REMOVE, OP_REMOVEAT, OP_SET, OP_DIRTY }

        List<T> items = new List<T>();
        [NonSerialized] SyncListChanged callback;

        public SyncListChanged Callback { get { return callback; } set { callback = value; } }
        public int Count => items.Count;
        public bool IsReadOnly => false;

        public abstract void SerializeItem(NetworkWriter writer, T item);
        public abstract T DeserializeItem(NetworkReader reader);

        void Changed(Operation op, int index) => callback?.Invoke(op, index);

        /// <summary>
        /// Unlike UNet, where AddInternal only appends the item, this one goes through Add, so the
        /// Callback also hears OP_ADD.
        /// </summary>
        public void AddInternal(T item) => Add(item);
        public void Add(T item) { items.Add(item); Changed(Operation.OP_ADD, items.Count - 1); }
        public void Clear() { items.Clear(); Changed(Operation.OP_CLEAR, 0); }
        public bool Contains(T item) => items.Contains(item);
        public void CopyTo(T[] array, int index) => items.CopyTo(array, index);
        public int IndexOf(T item) => items.IndexOf(item);
        public void Insert(int index, T item) { items.Insert(index, item); Changed(Operation.OP_INSERT, index); }
        public bool Remove(T item)
        {
            int i = items.IndexOf(item);
            if (i < 0) return false;
            items.RemoveAt(i);
            Changed(Operation.OP_REMOVE, i);
            return true;
        }
        public void RemoveAt(int index) { items.RemoveAt(index); Changed(Operation.OP_REMOVEAT, index); }
        public void Dirty(int index) => Changed(Operation.OP_DIRTY, index);
        public T this[int i]
        {
            get { return items[i]; }
            // The Callback gets OP_SET even when the new value equals the old one; UNet's SyncList
            // reports a set only when the value changed.
            set { items[i] = value; Changed(Operation.OP_SET, i); }
        }
        public IEnumerator<T> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
    }

    public class SyncListStruct<T> : SyncList<T> where T : struct
    {
        public new ushort Count => (ushort)base.Count;
        public T GetItem(int i) => this[i];

        public override void SerializeItem(NetworkWriter writer, T item) => StructFields.Write(writer, typeof(T), item);
        public override T DeserializeItem(NetworkReader reader) => (T)StructFields.Read(reader, typeof(T));
    }

    internal static class StructFields
    {
        static IEnumerable<FieldInfo> Fields(Type t) => t.GetFields(BindingFlags.Instance | BindingFlags.Public).OrderBy(f => f.MetadataToken);

        /// <summary>
        /// A field type with no case here fails only at run time, when an item is first written or
        /// read; UNet's weaver rejects such a struct when the scripts are built.
        /// </summary>
        public static void Write(NetworkWriter w, Type t, object v)
        {
            if (t.IsEnum) { t = Enum.GetUnderlyingType(t); v = Convert.ChangeType(v, t); }
            if (t == typeof(int)) w.WritePackedUInt32((uint)(int)v);
            else if (t == typeof(uint)) w.WritePackedUInt32((uint)v);
            else if (t == typeof(short)) w.WritePackedUInt32((uint)(short)v);
            else if (t == typeof(ushort)) w.WritePackedUInt32((ushort)v);
            else if (t == typeof(byte)) w.WritePackedUInt32((byte)v);
            else if (t == typeof(sbyte)) w.WritePackedUInt32((uint)(sbyte)v);
            else if (t == typeof(long)) w.WritePackedUInt64((ulong)(long)v);
            else if (t == typeof(ulong)) w.WritePackedUInt64((ulong)v);
            else if (t == typeof(bool)) w.Write((bool)v);
            else if (t == typeof(char)) w.Write((char)v);
            else if (t == typeof(float)) w.Write((float)v);
            else if (t == typeof(double)) w.Write((double)v);
            else if (t == typeof(string)) w.Write((string)v);
            else if (t == typeof(Vector2)) w.Write((Vector2)v);
            else if (t == typeof(Vector3)) w.Write((Vector3)v);
            else if (t == typeof(Vector4)) w.Write((Vector4)v);
            else if (t == typeof(Quaternion)) w.Write((Quaternion)v);
            else if (t == typeof(Color)) w.Write((Color)v);
            else if (t == typeof(Color32)) w.Write((Color32)v);
            else if (t == typeof(Rect)) w.Write((Rect)v);
            else if (t == typeof(NetworkInstanceId)) w.Write((NetworkInstanceId)v);
            else if (t.IsValueType && !t.IsPrimitive) foreach (FieldInfo f in Fields(t)) Write(w, f.FieldType, f.GetValue(v));
            else throw new NotSupportedException("SyncListStruct cannot write a field of type " + t);
        }

        public static object Read(NetworkReader r, Type t)
        {
            if (t.IsEnum) return Enum.ToObject(t, Read(r, Enum.GetUnderlyingType(t)));
            if (t == typeof(int)) return (int)r.ReadPackedUInt32();
            if (t == typeof(uint)) return r.ReadPackedUInt32();
            if (t == typeof(short)) return (short)r.ReadPackedUInt32();
            if (t == typeof(ushort)) return (ushort)r.ReadPackedUInt32();
            if (t == typeof(byte)) return (byte)r.ReadPackedUInt32();
            if (t == typeof(sbyte)) return (sbyte)r.ReadPackedUInt32();
            if (t == typeof(long)) return (long)r.ReadPackedUInt64();
            if (t == typeof(ulong)) return r.ReadPackedUInt64();
            if (t == typeof(bool)) return r.ReadBoolean();
            if (t == typeof(char)) return r.ReadChar();
            if (t == typeof(float)) return r.ReadSingle();
            if (t == typeof(double)) return r.ReadDouble();
            if (t == typeof(string)) return r.ReadString();
            if (t == typeof(Vector2)) return r.ReadVector2();
            if (t == typeof(Vector3)) return r.ReadVector3();
            if (t == typeof(Vector4)) return r.ReadVector4();
            if (t == typeof(Quaternion)) return r.ReadQuaternion();
            if (t == typeof(Color)) return r.ReadColor();
            if (t == typeof(Color32)) return r.ReadColor32();
            if (t == typeof(Rect)) return r.ReadRect();
            if (t == typeof(NetworkInstanceId)) return r.ReadNetworkId();
            if (t.IsValueType && !t.IsPrimitive)
            {
                object boxed = Activator.CreateInstance(t);
                foreach (FieldInfo f in Fields(t)) f.SetValue(boxed, Read(r, f.FieldType));
                return boxed;
            }
            throw new NotSupportedException("SyncListStruct cannot read a field of type " + t);
        }
    }
}
