// Stand-in for the SmartFox client library (Sfs2X): SFSUser, the user a LOGIN event reports.
namespace Sfs2X.Entities
{
    public class SFSUser
    {
        public SFSUser(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public override string ToString()
        {
            return "[User: " + Name + "]";
        }
    }
}
