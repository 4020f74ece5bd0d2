// Stand-in for the SmartFox client library (Sfs2X): BaseEvent, an event with its named parameters.
// Params is a Hashtable: a parameter the event does not carry reads as null.
using System.Collections;

namespace Sfs2X.Core
{
    public delegate void EventListenerDelegate(BaseEvent evt);

    public class BaseEvent
    {
        public BaseEvent(string type, Hashtable args)
        {
            Type = type;
            Params = args ?? new Hashtable();
        }

        public string Type { get; private set; }
        public IDictionary Params { get; private set; }

        public override string ToString()
        {
            return Type;
        }
    }
}
