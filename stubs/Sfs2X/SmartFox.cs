// Stand-in for the SmartFox client library (Sfs2X): SmartFox, the client connection.
// Connect opens a real TCP connection (System.Net.Sockets); Send writes the request as one frame
// (Sfs2X.Core.SFSPacket); a reader thread queues what the server sends, and ProcessEvents dispatches the
// queued events to the listeners on the caller's thread, in the order they arrived.
// The server acknowledges each request after its replies. While requests are unacknowledged,
// ProcessEvents first waits for them, up to ReplyWaitMilliseconds (0 = never wait), so that a reply to a
// request sent in one frame is dispatched by the next ProcessEvents, whatever the host's frame rate; so does it
// for what the server has already sent unasked (a push), until the reader has queued it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Logging;
using Sfs2X.Requests;

namespace Sfs2X
{
    public class SmartFox
    {
        public static int ReplyWaitMilliseconds = 2000;
        public static int ConnectTimeoutMilliseconds = 5000;

        private readonly Dictionary<string, List<EventListenerDelegate>> listeners = new Dictionary<string, List<EventListenerDelegate>>();
        private readonly Queue<BaseEvent> events = new Queue<BaseEvent>();
        private readonly object gate = new object();
        private Link link;
        private int sequence;
        private bool connecting;
        private SFSUser mySelf;

        private class Link
        {
            public TcpClient Client;
            public NetworkStream Stream;
            public readonly object SendLock = new object();
            public int Pending;
            public bool Reading;
            public bool Closed;
            public bool Manual;
        }

        public SmartFox() : this(false)
        {
        }

        public SmartFox(bool debug)
        {
            Debug = debug;
            LogLevel = LogLevel.DEBUG;
        }

        public bool Debug { get; set; }
        public LogLevel LogLevel { get; set; }

        public bool IsConnected
        {
            get
            {
                lock (gate) return link != null && !link.Closed;
            }
        }

        /// <summary>True while Connect is under way (Connect returns when the connection is made or has failed).</summary>
        public bool IsConnecting
        {
            get
            {
                lock (gate) return connecting;
            }
        }

        /// <summary>The user this client is logged in as: set when the server's LOGIN arrives, null until then and after a disconnect.</summary>
        public SFSUser MySelf
        {
            get
            {
                lock (gate) return mySelf;
            }
        }

        public void AddEventListener(string eventType, EventListenerDelegate listener)
        {
            lock (gate)
            {
                List<EventListenerDelegate> list;
                if (!listeners.TryGetValue(eventType, out list))
                    listeners[eventType] = list = new List<EventListenerDelegate>();
                list.Add(listener);
            }
        }

        public void RemoveEventListener(string eventType, EventListenerDelegate listener)
        {
            lock (gate)
            {
                List<EventListenerDelegate> list;
                if (listeners.TryGetValue(eventType, out list)) list.Remove(listener);
            }
        }

        public void Connect(string host, int port)
        {
            if (IsConnected)
            {
                Trace(LogLevel.WARN, "already connected");
                return;
            }
            Hashtable args = new Hashtable();
            TcpClient client = new TcpClient();
            lock (gate) connecting = true;
            try
            {
                // Unlike the real client, whose Connect returns at once and reports the outcome
                // later, this Connect blocks the caller until the TCP connection is made, fails or
                // passes ConnectTimeoutMilliseconds. The CONNECTION event is still only queued and
                // reaches listeners at the next ProcessEvents.
                if (!client.ConnectAsync(host, port).Wait(ConnectTimeoutMilliseconds))
                    throw new TimeoutException("connection timed out");
                client.NoDelay = true;
                Link l = new Link { Client = client, Stream = client.GetStream() };
                lock (gate) link = l;
                Thread reader = new Thread(() => Read(l)) { IsBackground = true, Name = "SmartFox reader " + host + ":" + port };
                reader.Start();
                args["success"] = true;
                Trace(LogLevel.DEBUG, "connected to " + host + ":" + port);
            }
            catch (Exception e)
            {
                client.Close();
                Exception inner = e is AggregateException && e.InnerException != null ? e.InnerException : e;
                args["success"] = false;
                args["errorMessage"] = inner.Message;
                Trace(LogLevel.INFO, "connection to " + host + ":" + port + " failed: " + inner.Message);
            }
            lock (gate) connecting = false;
            Enqueue(new SFSEvent(SFSEvent.CONNECTION, args));
        }

        public void Disconnect()
        {
            Link l;
            lock (gate)
            {
                l = link;
                if (l == null || l.Closed) return;
                l.Manual = true;
            }
            Close(l, "manual");
        }

        public void Send(IRequest request)
        {
            Link l;
            ISFSObject message = request.Message;
            lock (gate)
            {
                l = link;
                if (l == null || l.Closed)
                {
                    Trace(LogLevel.WARN, "not connected: " + message.GetUtfString("a") + " request dropped");
                    return;
                }
                message.PutInt("n", ++sequence);
                l.Pending++;
            }
            if (request is LoginRequest)
                Trace(LogLevel.DEBUG, "login " + ((LoginRequest)request).UserName + " to zone " + ((LoginRequest)request).ZoneName);
            try
            {
                lock (l.SendLock) SFSPacket.Write(l.Stream, message);
            }
            catch (Exception e)
            {
                Trace(LogLevel.WARN, "send failed: " + e.Message);
                Close(l, "unknown");
            }
        }

        public void ProcessEvents()
        {
            BaseEvent[] ready;
            lock (gate)
            {
                // Here ProcessEvents can block the caller for up to ReplyWaitMilliseconds while
                // requests still await the server's "ack" message or the reader is mid-frame. The
                // real client's ProcessEvents only hands over what is already queued and never
                // waits for replies. Setting ReplyWaitMilliseconds to 0 skips this wait.
                if (ReplyWaitMilliseconds > 0 && link != null)
                {
                    DateTime until = DateTime.UtcNow.AddMilliseconds(ReplyWaitMilliseconds);
                    while (!link.Closed && (link.Pending > 0 || link.Reading || link.Client.Available > 0))
                    {
                        int left = (int)(until - DateTime.UtcNow).TotalMilliseconds;
                        if (left <= 0)
                        {
                            // The server did not acknowledge in time: stop waiting for those requests.
                            Trace(LogLevel.WARN, link.Pending + " request(s) not acknowledged in " + ReplyWaitMilliseconds + " ms");
                            link.Pending = 0;
                            break;
                        }
                        Monitor.Wait(gate, left);
                    }
                }
                ready = events.ToArray();
                events.Clear();
            }
            foreach (BaseEvent evt in ready)
            {
                EventListenerDelegate[] targets;
                lock (gate)
                {
                    List<EventListenerDelegate> list;
                    if (!listeners.TryGetValue(evt.Type, out list)) continue;
                    targets = list.ToArray();
                }
                foreach (EventListenerDelegate target in targets) target(evt);
            }
        }

        private void Read(Link l)
        {
            try
            {
                while (true)
                {
                    l.Client.Client.Poll(-1, SelectMode.SelectRead);
                    lock (gate) l.Reading = true;
                    ISFSObject m = SFSPacket.Read(l.Stream);
                    if (m == null) break;
                    Receive(l, m);
                    lock (gate) { l.Reading = false; Monitor.PulseAll(gate); }
                }
            }
            catch (Exception e)
            {
                if (!l.Closed) Trace(LogLevel.INFO, "connection ended: " + e.Message);
            }
            Close(l, "unknown");
        }

        private void Receive(Link l, ISFSObject m)
        {
            Hashtable args = new Hashtable();
            switch (m.GetUtfString("a"))
            {
                case "ack":
                    lock (gate)
                    {
                        if (l.Pending > 0) l.Pending--;
                        Monitor.PulseAll(gate);
                    }
                    return;
                case "login":
                    Trace(LogLevel.DEBUG, "logged in as " + m.GetUtfString("u") + " to zone " + m.GetUtfString("z"));
                    SFSUser user = new SFSUser(m.GetUtfString("u"));
                    lock (gate) mySelf = user;
                    args["user"] = user;
                    args["data"] = m.GetSFSObject("p");
                    Enqueue(new SFSEvent(SFSEvent.LOGIN, args));
                    return;
                case "loginError":
                    Trace(LogLevel.DEBUG, "login error " + m.GetShort("c") + ": " + m.GetUtfString("m"));
                    args["errorCode"] = m.GetShort("c");
                    args["errorMessage"] = m.GetUtfString("m");
                    Enqueue(new SFSEvent(SFSEvent.LOGIN_ERROR, args));
                    return;
                case "ext":
                    args["cmd"] = m.GetUtfString("c");
                    args["params"] = m.GetSFSObject("p");
                    Enqueue(new SFSEvent(SFSEvent.EXTENSION_RESPONSE, args));
                    return;
                default:
                    Trace(LogLevel.WARN, "unknown message " + m.GetDump());
                    return;
            }
        }

        private void Close(Link l, string reason)
        {
            lock (gate)
            {
                if (l.Closed) return;
                l.Closed = true;
                mySelf = null;
                Monitor.PulseAll(gate);
            }
            try { l.Client.Close(); } catch (Exception) { }
            Trace(LogLevel.DEBUG, "disconnected (" + reason + ")");
            Hashtable args = new Hashtable();
            args["reason"] = reason;
            Enqueue(new SFSEvent(SFSEvent.CONNECTION_LOST, args));
        }

        private void Enqueue(BaseEvent evt)
        {
            lock (gate) events.Enqueue(evt);
        }

        private void Trace(LogLevel level, string text)
        {
            if (Debug && level >= LogLevel) Console.WriteLine("[SFS2X " + level + "] " + text);
        }
    }
}
