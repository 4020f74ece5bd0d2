// Stand-in for the SmartFox client library (Sfs2X): ExtensionRequest, a command with parameters for the
// zone's server extension. Its replies come back as EXTENSION_RESPONSE events.
using Sfs2X.Entities.Data;

namespace Sfs2X.Requests
{
    public class ExtensionRequest : IRequest
    {
        public ExtensionRequest(string extCmd, ISFSObject parameters)
        {
            Command = extCmd;
            Parameters = parameters;
        }

        public string Command { get; private set; }
        public ISFSObject Parameters { get; private set; }

        public ISFSObject Message
        {
            get
            {
                ISFSObject m = SFSObject.NewInstance();
                m.PutUtfString("a", "ext");
                m.PutUtfString("c", Command);
                m.PutSFSObject("p", Parameters ?? SFSObject.NewInstance());
                return m;
            }
        }
    }
}
