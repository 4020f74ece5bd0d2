/*
 * Keeps a lazily created singleton list of login servers, each numbered by insertion order. It
 * picks the first server after sorting, unless private testing redirects to the configured test
 * server.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// login server manager
/// </summary>

using System.Collections;
using System.Timers;
public class LoginServerManager
{
	private static LoginServerManager pIns = null;
	
	private ArrayList pServers;
	
	public LoginServerManager()
	{
		pServers = new ArrayList();
	}
	
	public static LoginServerManager GetInstance()
	{
		if(pIns == null)
			pIns = new LoginServerManager();
		return pIns;
	}
	public void addServer(string server, int port, string sfsZoneName)
	{
		ServerInfo data = new ServerInfo(pServers.Count, server, port, sfsZoneName);
		pServers.Add(data);
	}
	
	public ServerInfo getServer(int index)
	{
		return pServers[index] as ServerInfo;
	}
	public ServerInfo getFavorableServer()
	{
		//get favorable by sorting
		ArrayList bb = new ArrayList (pServers);
		// Sorting a copy leaves pServers in insertion order. The ordering comes from ServerInfo's
		// own comparison, and an empty list makes bb[0] throw.
		bb.Sort ();
		if(!CheckUpdate.ins().privateTest)
		return bb[0] as ServerInfo;
		return new ServerInfo (0, ConnectionAddr.PrivateSFSIP, ConnectionAddr.PrivateSFSPort, ConnectionAddr.PrivateSFSField);  // test server
	}
	
}
