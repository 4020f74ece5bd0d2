using System.Collections;
using Xunit;

public class LoginServerOrderTest
{
    [Fact]
    public void ServersInBetterStateComeFirst()
    {
        var servers = new ArrayList
        {
            new ServerInfo(0, "127.0.0.1", 9933, "a"),
            new ServerInfo(1, "127.0.0.1", 9934, "b"),
            new ServerInfo(2, "127.0.0.1", 9935, "c"),
        };
        ((ServerInfo)servers[0]).setState(ServerInfo.STATE_LOST_CONNECT);
        ((ServerInfo)servers[2]).setState(1);
        servers.Sort();
        Assert.Equal(new[] { 1, 2, 0 }, new[] { ((ServerInfo)servers[0]).getIndex(), ((ServerInfo)servers[1]).getIndex(), ((ServerInfo)servers[2]).getIndex() });
    }

    /// <summary>Servers in the same state come in a random order that holds through a sort: a server ties with itself, and two
    /// others compare the same way each time, and the opposite way round.</summary>
    [Fact]
    public void ServersInTheSameStateCompareTheSameWayEachTime()
    {
        ServerInfo a = new ServerInfo(0, "127.0.0.1", 9933, "a"), b = new ServerInfo(1, "127.0.0.1", 9934, "b");
        Assert.Equal(0, a.CompareTo(a));
        int first = a.CompareTo(b);
        for (int i = 0; i < 20; i++)
        {
            Assert.Equal(first, a.CompareTo(b));
            Assert.Equal(-first, b.CompareTo(a));
        }
    }
}
