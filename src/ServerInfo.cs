/*
 * Holds one login server's host, port, zone name, optional index and connection state, and orders
 * servers for login attempts. A sort puts higher states first, so STATE_PERFECT (5) comes before
 * STATE_LOST_CONNECT (-1). Servers with equal states fall back to a random number fixed when each
 * object is built. setState changes the state that later sorts use.
 */
using System;
 
public class ServerInfo:IComparable
{
    public const int STATE_PERFECT			= 5;  
	public const int STATE_LOST_CONNECT     = -1; 
     
    private int iIndex = 0; 
    private int iLoginServerPort = 0;
    private string strLoginServerhost = String.Empty;
    private string strLoginZoneName = String.Empty;
    private int iServerState = STATE_PERFECT; 
    private static Random RandomSeed = new Random();
    /// <summary>
    /// Drawn once per instance from the shared static Random. Next(0, 100) gives 0 to 99, so two
    /// servers can draw the same value and then compare equal.
    /// </summary>
    private int iRandomOrder = RandomSeed.Next(0, 100);
     

    /// <summary>
    /// Leaves the index at 0; only the four-argument constructor sets it.
    /// </summary>
    public ServerInfo(string host, int port, string zone)
    {
        strLoginServerhost = host;
        iLoginServerPort = port;
        strLoginZoneName = zone; 
    }

    public ServerInfo(int index, string host, int port, string zone)
    {
        iIndex = index; 
        strLoginServerhost = host;
        iLoginServerPort = port;
        strLoginZoneName = zone;
    }
    
    
    public int getIndex()
    {
        return iIndex;
    }

    public string getServerHost()
    {
        return strLoginServerhost;
    }
     
    public int getPort()
    {
        return iLoginServerPort;
    } 

    public string getSFSZone()
    {
        return strLoginZoneName;
    } 

    public void setState(int state)
    {
        iServerState = state;
    }

    public int getState()
    {
        return iServerState;
    }

    // 利用狀態與亂數做 Server 登入的隨機排序
    public int CompareTo(object obj)
    {
        ServerInfo serverInfo = obj as ServerInfo;
        if (serverInfo == null)
        {
            // A null or non-ServerInfo argument makes this server sort first.
            return -1; 
        }

        // Comparing a state-5 server with a state -1 server returns -1, which places the state-5
        // server earlier.
        if (this.iServerState > serverInfo.iServerState)
        {
            return -1;
        }
        else if (this.iServerState < serverInfo.iServerState)
        {
            return 1;
        }
        else
        {
            // Servers of the same state keep the random order drawn for each one, so a sort
            // always sees the same answer for the same pair.
            return iRandomOrder.CompareTo(serverInfo.iRandomOrder);
        }
    }
}
