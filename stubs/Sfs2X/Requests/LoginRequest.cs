// Stand-in for the SmartFox client library (Sfs2X): LoginRequest, a login to a zone with a user name,
// a password and extra parameters. Answered by a LOGIN or LOGIN_ERROR event.
using Sfs2X.Entities.Data;

namespace Sfs2X.Requests
{
    public class LoginRequest : IRequest
    {
        public LoginRequest(string userName, string password, string zoneName, ISFSObject parameters)
        {
            UserName = userName;
            Password = password;
            ZoneName = zoneName;
            Parameters = parameters;
        }

        public LoginRequest(string userName, string password, string zoneName) : this(userName, password, zoneName, null)
        {
        }

        public string UserName { get; private set; }
        public string Password { get; private set; }
        public string ZoneName { get; private set; }
        public ISFSObject Parameters { get; private set; }

        public ISFSObject Message
        {
            get
            {
                ISFSObject m = SFSObject.NewInstance();
                m.PutUtfString("a", "login");
                m.PutUtfString("u", UserName ?? string.Empty);
                m.PutUtfString("w", Password ?? string.Empty);
                m.PutUtfString("z", ZoneName ?? string.Empty);
                m.PutSFSObject("p", Parameters ?? SFSObject.NewInstance());
                return m;
            }
        }
    }
}
