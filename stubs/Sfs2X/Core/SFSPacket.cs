// Stand-in for the SmartFox client library (Sfs2X): the framing on the socket between the client
// stand-in and the server stand-in (stubs/Servers/SmartFoxServer.cs): each message is one SFSObject,
// sent as a 4-byte little-endian length and the object's binary form (SFSObject.ToBinary).
// Messages carry "a" (action) and: login {n, u, w, z, p} / ext {n, c, p} from the client;
// login {u, z, p} / loginError {c, m} / ext {c, p} / ack {n} from the server. "ack" tells the client
// that the server has answered its message n.
using System;
using System.IO;
using Sfs2X.Entities.Data;
using Sfs2X.Util;

namespace Sfs2X.Core
{
    public static class SFSPacket
    {
        public const int MaxLength = 16 * 1024 * 1024;

        public static void Write(Stream stream, ISFSObject message)
        {
            byte[] body = message.ToBinary().Bytes;
            byte[] frame = new byte[4 + body.Length];
            BitConverter.GetBytes(body.Length).CopyTo(frame, 0);
            if (!BitConverter.IsLittleEndian) Array.Reverse(frame, 0, 4);
            body.CopyTo(frame, 4);
            stream.Write(frame, 0, frame.Length);
            stream.Flush();
        }

        /// <summary>Reads one message; null when the stream ends cleanly before a frame.</summary>
        public static ISFSObject Read(Stream stream)
        {
            byte[] head = new byte[4];
            if (!Fill(stream, head, true)) return null;
            if (!BitConverter.IsLittleEndian) Array.Reverse(head);
            int length = BitConverter.ToInt32(head, 0);
            if (length < 0 || length > MaxLength) throw new InvalidDataException("bad frame length " + length);
            byte[] body = new byte[length];
            Fill(stream, body, false);
            return SFSObject.NewFromBinaryData(new ByteArray(body));
        }

        private static bool Fill(Stream stream, byte[] buffer, bool endAllowed)
        {
            int got = 0;
            while (got < buffer.Length)
            {
                int n = stream.Read(buffer, got, buffer.Length - got);
                if (n <= 0)
                {
                    if (got == 0 && endAllowed) return false;
                    throw new EndOfStreamException("connection closed inside a frame");
                }
                got += n;
            }
            return true;
        }
    }
}
