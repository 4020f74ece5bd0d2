/*
 * Base for protocol handlers that keep the ProtocolManager passed in, route send through its
 * sendToZone, and must implement onResponse.
 */
using Sfs2X.Entities.Data;

public abstract class BaseProtocol
{
    protected ProtocolManager pParent;

    public abstract bool onResponse(string cmd, Result rs, ISFSObject resp); /* Callback ResponseExtReceived */
     

    public BaseProtocol(ProtocolManager pm)
    {
        pParent = pm;
    }


    public void send(string cmd, string resCmd, ISFSObject param)
    {
        pParent.sendToZone(cmd, resCmd, param);
    }

}
