// Stand-in for the SmartFox client library (Sfs2X): IRequest, a request SmartFox.Send sends.
using Sfs2X.Entities.Data;

namespace Sfs2X.Requests
{
    public interface IRequest
    {
        /// <summary>The message sent to the server (see Sfs2X.Core.SFSPacket).</summary>
        ISFSObject Message { get; }
    }
}
