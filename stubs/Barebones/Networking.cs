// Stand-in for the master-server library's networking layer (Barebones.Networking): IClientSocket and ClientSocket (a connection to a
// master server), IPeer, IIncommingMessage, ResponseStatus and the callbacks. The master servers run in this process (LocalMaster,
// keyed by address): Connect looks the address up during each following frame until a master is there (no master: the socket stays
// connecting, and the caller's own timeout decides), then raises Connected. A message sent to the master is handled during the next
// frame and its response comes back to the callback there; Disconnect raises Disconnected at once, and a master that stops
// disconnects its clients during the next frame. Every callback runs during a frame, on the game's thread.
using System;
using UnityEngine.Networking;
using Barebones.MasterServer;

namespace Barebones.Networking
{
    public enum ResponseStatus { Default, Success, Timeout, Error, Unauthorized, Invalid, Failed, NotConnected, NotHandled }

    public delegate void ResponseCallback(ResponseStatus status, IIncommingMessage response);
    public delegate void IncommingMessageHandler(IIncommingMessage message);

    /// <summary>A client connected to a master server, as the master sees it.</summary>
    public interface IPeer
    {
        int Id { get; }
        bool IsConnected { get; }
    }

    public interface IIncommingMessage
    {
        short OpCode { get; }
        IPeer Peer { get; }
        ResponseStatus Status { get; }
        int AsInt();
        string AsString();
        void Respond(object data, ResponseStatus status);
        void Respond(ResponseStatus status);
    }

    public interface IClientSocket
    {
        bool IsConnected { get; }
        bool IsConnecting { get; }
        string ConnectionIp { get; }
        int ConnectionPort { get; }
        event Action Connected;
        event Action Disconnected;
        IClientSocket Connect(string ip, int port);
        void Disconnect();
    }

    /// <summary>A message and the data it carries (objects of this process, no wire form); a request's Respond answers the sender.</summary>
    public class IncommingMessage : IIncommingMessage
    {
        readonly ResponseCallback reply;
        bool answered;

        internal IncommingMessage(short opCode, IPeer peer, object data, ResponseStatus status, ResponseCallback reply)
        {
            OpCode = opCode;
            Peer = peer;
            Data = data;
            Status = status;
            this.reply = reply;
        }

        public short OpCode { get; }
        public IPeer Peer { get; }
        public ResponseStatus Status { get; }
        public object Data { get; }
        public int AsInt() => Convert.ToInt32(Data);
        public string AsString() => Data as string ?? Data?.ToString();

        public void Respond(ResponseStatus status) => Respond(null, status);
        public void Respond(object data, ResponseStatus status)
        {
            if (answered)
            {
                UnityEngine.Debug.LogError("Message " + OpCode + " was already answered");
                return;
            }
            answered = true;
            reply?.Invoke(status, new IncommingMessage(OpCode, Peer, data, status, null));
        }
    }

    public class ClientSocket : IClientSocket
    {
        LocalMaster master;
        IPeer peer;
        bool connecting;

        public bool IsConnected => master != null;
        public bool IsConnecting => connecting;
        public string ConnectionIp { get; private set; }
        public int ConnectionPort { get; private set; }
        public event Action Connected;
        public event Action Disconnected;

        public IClientSocket Connect(string ip, int port)
        {
            if (IsConnected && ConnectionIp == ip && ConnectionPort == port) return this;
            Disconnect();
            ConnectionIp = ip;
            ConnectionPort = port;
            connecting = true;
            FrameRunner.Post(TryOpen);
            return this;
        }

        void TryOpen()
        {
            if (!connecting) return;
            LocalMaster found = LocalMaster.At(ConnectionIp, ConnectionPort);
            if (found == null)
            {
                FrameRunner.Post(TryOpen);
                return;
            }
            connecting = false;
            master = found;
            peer = found.Accept(this);
            Connected?.Invoke();
        }

        public void Disconnect()
        {
            connecting = false;
            if (master == null) return;
            LocalMaster m = master;
            master = null;
            m.Drop(peer);
            peer = null;
            Disconnected?.Invoke();
        }

        /// <summary>The master dropped this client (it stopped).</summary>
        internal void Dropped()
        {
            if (master == null) return;
            master = null;
            peer = null;
            Disconnected?.Invoke();
        }

        public void SendMessage(short opCode, ResponseCallback responseCallback) => SendMessage(opCode, null, responseCallback);

        /// <summary>Sends a request to the master; its handler runs during the next frame and answers the callback.</summary>
        public void SendMessage(short opCode, object data, ResponseCallback responseCallback)
        {
            if (!IsConnected)
            {
                responseCallback?.Invoke(ResponseStatus.NotConnected, new IncommingMessage(opCode, null, "Not connected", ResponseStatus.NotConnected, null));
                return;
            }
            LocalMaster m = master;
            IPeer from = peer;
            FrameRunner.Post(() => m.Receive(from, opCode, data, responseCallback));
        }
    }
}
