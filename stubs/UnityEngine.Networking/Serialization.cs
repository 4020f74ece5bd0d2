// Stand-in for UNet's message serialization (UnityEngine.Networking): NetworkWriter and NetworkReader (a real little-endian binary
// form: fixed-size primitives, packed unsigned integers in 7-bit groups, strings as a ushort byte count and UTF-8, vectors and
// quaternions as their floats, NetworkInstanceId as a packed uint), MessageBase, NetworkMessage, MsgType, NetworkInstanceId and
// NetworkCRC (the table of behaviours and their channels that the weaver code registers).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
    public class NetworkWriter
    {
        readonly MemoryStream stream = new MemoryStream();
        readonly BinaryWriter w;
        int messageStart = -1;

        public NetworkWriter() { w = new BinaryWriter(stream, new UTF8Encoding(false)); }
        public NetworkWriter(byte[] buffer) : this() { w.Write(buffer); }

        public short Position => (short)stream.Position;
        public byte[] ToArray() => stream.ToArray();
        public byte[] AsArray() => stream.ToArray();
        public void SeekZero() { stream.Position = 0; }

        public void Write(byte value) => w.Write(value);
        public void Write(sbyte value) => w.Write(value);
        public void Write(bool value) => w.Write(value);
        public void Write(char value) => w.Write((ushort)value);
        public void Write(short value) => w.Write(value);
        public void Write(ushort value) => w.Write(value);
        public void Write(int value) => w.Write(value);
        public void Write(uint value) => w.Write(value);
        public void Write(long value) => w.Write(value);
        public void Write(ulong value) => w.Write(value);
        public void Write(float value) => w.Write(value);
        public void Write(double value) => w.Write(value);
        public void Write(decimal value) => w.Write(value);

        public void Write(string value)
        {
            byte[] bytes = value == null ? new byte[0] : Encoding.UTF8.GetBytes(value);
            if (bytes.Length > ushort.MaxValue) throw new IndexOutOfRangeException("NetworkWriter: string too long (" + bytes.Length + " bytes)");
            w.Write((ushort)bytes.Length);
            w.Write(bytes);
        }

        public void Write(byte[] buffer, int count) => w.Write(buffer, 0, count);
        public void Write(byte[] buffer, int offset, int count) => w.Write(buffer, offset, count);
        public void WriteBytesAndSize(byte[] buffer, int count)
        {
            w.Write((ushort)count);
            if (count > 0) w.Write(buffer, 0, count);
        }
        public void WriteBytesFull(byte[] buffer) => WriteBytesAndSize(buffer, buffer == null ? 0 : buffer.Length);

        /// <summary>Seven bits per byte, low group first; the high bit says another byte follows.</summary>
        public void WritePackedUInt32(uint value) => WritePackedUInt64(value);
        /// <summary>
        /// Packed integers are written as 7-bit groups, lowest first, with the high bit set while
        /// more bytes follow, so 300 becomes 0xAC then 0x02. UNet's own packed form differs: a
        /// single byte holds values up to 240, and larger values begin with a marker byte. Bytes
        /// packed here therefore do not match what UNet sends, though this writer and
        /// ReadPackedUInt64 agree with each other.
        /// </summary>
        public void WritePackedUInt64(ulong value)
        {
            do
            {
                byte b = (byte)(value & 0x7F);
                value >>= 7;
                if (value != 0) b |= 0x80;
                w.Write(b);
            } while (value != 0);
        }

        public void Write(Vector2 v) { w.Write(v.x); w.Write(v.y); }
        public void Write(Vector3 v) { w.Write(v.x); w.Write(v.y); w.Write(v.z); }
        public void Write(Vector4 v) { w.Write(v.x); w.Write(v.y); w.Write(v.z); w.Write(v.w); }
        public void Write(Quaternion q) { w.Write(q.x); w.Write(q.y); w.Write(q.z); w.Write(q.w); }
        public void Write(Color c) { w.Write(c.r); w.Write(c.g); w.Write(c.b); w.Write(c.a); }
        public void Write(Color32 c) { w.Write(c.r); w.Write(c.g); w.Write(c.b); w.Write(c.a); }
        public void Write(Rect r) { w.Write(r.x); w.Write(r.y); w.Write(r.width); w.Write(r.height); }
        public void Write(NetworkInstanceId value) => WritePackedUInt32(value.Value);
        public void Write(MessageBase msg) => msg.Serialize(this);

        /// <summary>Begins a message: a ushort size (filled by FinishMessage) and the message type.</summary>
        public void StartMessage(short msgType)
        {
            messageStart = (int)stream.Position;
            w.Write((ushort)0);
            w.Write(msgType);
        }
        public void FinishMessage()
        {
            if (messageStart < 0) return;
            long end = stream.Position;
            stream.Position = messageStart;
            w.Write((ushort)(end - messageStart - 4));
            stream.Position = end;
            messageStart = -1;
        }
    }

    public class NetworkReader
    {
        readonly MemoryStream stream;
        readonly BinaryReader r;

        public NetworkReader() : this(new byte[0]) { }
        public NetworkReader(byte[] buffer)
        {
            stream = new MemoryStream(buffer ?? new byte[0], false);
            r = new BinaryReader(stream, new UTF8Encoding(false));
        }
        public NetworkReader(NetworkWriter writer) : this(writer.ToArray()) { }

        public uint Position => (uint)stream.Position;
        public int Length => (int)stream.Length;
        public void SeekZero() { stream.Position = 0; }

        void Need(int bytes)
        {
            if (stream.Position + bytes > stream.Length)
                throw new IndexOutOfRangeException("NetworkReader: read " + bytes + " bytes past the end (position " + stream.Position + " of " + stream.Length + ")");
        }

        public byte ReadByte() { Need(1); return r.ReadByte(); }
        public sbyte ReadSByte() { Need(1); return r.ReadSByte(); }
        public bool ReadBoolean() { Need(1); return r.ReadBoolean(); }
        public char ReadChar() { Need(2); return (char)r.ReadUInt16(); }
        public short ReadInt16() { Need(2); return r.ReadInt16(); }
        public ushort ReadUInt16() { Need(2); return r.ReadUInt16(); }
        public int ReadInt32() { Need(4); return r.ReadInt32(); }
        public uint ReadUInt32() { Need(4); return r.ReadUInt32(); }
        public long ReadInt64() { Need(8); return r.ReadInt64(); }
        public ulong ReadUInt64() { Need(8); return r.ReadUInt64(); }
        public float ReadSingle() { Need(4); return r.ReadSingle(); }
        public double ReadDouble() { Need(8); return r.ReadDouble(); }
        public decimal ReadDecimal() { Need(16); return r.ReadDecimal(); }

        public string ReadString()
        {
            int count = ReadUInt16();
            Need(count);
            return Encoding.UTF8.GetString(r.ReadBytes(count));
        }

        public byte[] ReadBytes(int count) { Need(count); return r.ReadBytes(count); }
        public byte[] ReadBytesAndSize()
        {
            int count = ReadUInt16();
            return count == 0 ? new byte[0] : ReadBytes(count);
        }

        public uint ReadPackedUInt32()
        {
            ulong v = ReadPackedUInt64();
            if (v > uint.MaxValue) throw new IndexOutOfRangeException("NetworkReader: packed value " + v + " does not fit a uint");
            return (uint)v;
        }
        public ulong ReadPackedUInt64()
        {
            ulong value = 0;
            for (int shift = 0; shift < 70; shift += 7)
            {
                byte b = ReadByte();
                value |= (ulong)(b & 0x7F) << shift;
                if ((b & 0x80) == 0) return value;
            }
            throw new IndexOutOfRangeException("NetworkReader: packed value too long");
        }

        public Vector2 ReadVector2() => new Vector2(ReadSingle(), ReadSingle());
        public Vector3 ReadVector3() => new Vector3(ReadSingle(), ReadSingle(), ReadSingle());
        public Vector4 ReadVector4() => new Vector4(ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle());
        public Quaternion ReadQuaternion() => new Quaternion(ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle());
        public Color ReadColor() => new Color(ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle());
        public Color32 ReadColor32() => new Color32(ReadByte(), ReadByte(), ReadByte(), ReadByte());
        public Rect ReadRect() => new Rect(ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle());
        public NetworkInstanceId ReadNetworkId() => new NetworkInstanceId(ReadPackedUInt32());

        public TMsg ReadMessage<TMsg>() where TMsg : MessageBase, new()
        {
            var msg = new TMsg();
            msg.Deserialize(this);
            return msg;
        }
    }

    public abstract class MessageBase
    {
        public virtual void Deserialize(NetworkReader reader) { }
        public virtual void Serialize(NetworkWriter writer) { }
    }

    /// <summary>A message as its handler gets it: the type, the connection it came in on and a reader over its body.</summary>
    public class NetworkMessage
    {
        public short msgType;
        public NetworkConnection conn;
        public NetworkReader reader;
        public int channelId;

        public TMsg ReadMessage<TMsg>() where TMsg : MessageBase, new() => reader.ReadMessage<TMsg>();
        public void ReadMessage<TMsg>(TMsg msg) where TMsg : MessageBase => msg.Deserialize(reader);
    }

    public delegate void NetworkMessageDelegate(NetworkMessage netMsg);

    /// <summary>The system message types; a game's own messages use numbers above Highest.</summary>
    public class MsgType
    {
        public const short ObjectDestroy = 1;
        public const short Rpc = 2;
        public const short ObjectSpawn = 3;
        public const short Owner = 4;
        public const short Command = 5;
        public const short SyncEvent = 7;
        public const short UpdateVars = 8;
        public const short SyncList = 9;
        public const short Connect = 32;
        public const short Disconnect = 33;
        public const short Error = 34;
        public const short Ready = 35;
        public const short NotReady = 36;
        public const short AddPlayer = 37;
        public const short RemovePlayer = 38;
        public const short Scene = 39;
        public const short Highest = 47;
    }

    [Serializable]
    public struct NetworkInstanceId : IEquatable<NetworkInstanceId>
    {
        readonly uint value;
        public NetworkInstanceId(uint value) { this.value = value; }
        public uint Value => value;
        public bool IsEmpty() => value == 0;
        public static NetworkInstanceId Invalid => new NetworkInstanceId(uint.MaxValue);
        public static NetworkInstanceId Zero => new NetworkInstanceId(0);
        public bool Equals(NetworkInstanceId other) => value == other.value;
        public override bool Equals(object obj) => obj is NetworkInstanceId other && Equals(other);
        public override int GetHashCode() => (int)value;
        public static bool operator ==(NetworkInstanceId a, NetworkInstanceId b) => a.value == b.value;
        public static bool operator !=(NetworkInstanceId a, NetworkInstanceId b) => a.value != b.value;
        public override string ToString() => value.ToString();
    }

    /// <summary>The behaviours (by name) and the channel each uses, as the weaver code registers them. Client and server compare
    /// this table when scriptCRCCheck is on; in one process they share it, so they always agree.</summary>
    public class NetworkCRC
    {
        static readonly Dictionary<string, int> scripts = new Dictionary<string, int>();
        public static bool scriptCRCCheck { get; set; } = true;
        public static void RegisterBehaviour(string name, int channel) { scripts[name] = channel; }
    }
}
