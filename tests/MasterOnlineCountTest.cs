/*
 * Starts a local master with CustomModule, signs two clients in as guests, and then disconnects
 * one of them. Message 0 must then report 1, so a guest who has left is no longer counted.
 */
using Barebones.MasterServer;
using Barebones.Networking;
using UnityEngine;
using Xunit;

public class MasterOnlineCountTest
{
    [Fact]
    public void CustomModuleCountsTheGuestsSignedIn()
    {
        EngineLoop.Reset();
        new GameObject("Modules").AddComponent<CustomModule>();
        LocalMaster.Start("127.0.0.1", 15100);
        var other = new MsfClient(new ClientSocket());
        foreach (MsfClient client in new[] { Msf.Client, other })
        {
            client.Connection.Connect("127.0.0.1", 15100);
            Assert.True(EngineLoop.RunUntil(() => client.Connection.IsConnected, 1));
            client.Auth.LogInAsGuest((account, error) => { });
            Assert.True(EngineLoop.RunUntil(() => client.Auth.IsLoggedIn, 1));
        }
        other.Connection.Disconnect();

        // Starts at -1 so the wait ends only when a reply arrives; a real count of 0 would also
        // end it.
        int online = -1;
        Msf.Connection.SendMessage(0, (status, reply) => online = reply.AsInt());
        Assert.True(EngineLoop.RunUntil(() => online >= 0, 1));
        Assert.Equal(1, online);
        Assert.Empty(EngineLoop.Exceptions);
    }
}
