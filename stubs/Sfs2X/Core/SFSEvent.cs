// Stand-in for the SmartFox client library (Sfs2X): SFSEvent, the event types the client raises.
//   CONNECTION         Params "success" (bool), "errorMessage" (string, on failure)
//   CONNECTION_LOST    Params "reason" (string: "manual" after Disconnect, else "unknown")
//   LOGIN              Params "user" (SFSUser), "data" (SFSObject)
//   LOGIN_ERROR        Params "errorMessage" (string), "errorCode" (short)
//   EXTENSION_RESPONSE Params "cmd" (string), "params" (SFSObject)
using System.Collections;

namespace Sfs2X.Core
{
    public class SFSEvent : BaseEvent
    {
        public const string CONNECTION = "connection";
        public const string CONNECTION_LOST = "connectionLost";
        public const string LOGIN = "login";
        public const string LOGIN_ERROR = "loginError";
        public const string EXTENSION_RESPONSE = "extensionResponse";

        public SFSEvent(string type, Hashtable data) : base(type, data)
        {
        }
    }
}
