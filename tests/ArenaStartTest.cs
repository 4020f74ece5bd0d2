/*
 * Starts the host in arena mode with its own temporary data folder. It then connects a separate
 * master client to the in-process master and checks that the arena's game room is registered there
 * and is found by a game search, with the arena's local address and battle type 0. The finally
 * block stops the host even when an assertion fails.
 */
using System.IO;
using Barebones.MasterServer;
using Barebones.Networking;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class ArenaStartTest
{
    /// <summary>The host's --arena: GamePlatform loads beside the game, its UNet server starts and the room is listed by the in-process master.</summary>
    [Fact]
    public void TheArenaRegistersItsRoomWithTheMaster()
    {
        Host.Program.Start(new Host.Options { Arena = true, DataPath = Path.Combine(Path.GetTempPath(), "sumo-arena-test") });
        try
        {
            Assert.NotNull(SpawnArena.ins());
            var client = new MsfClient(new ClientSocket());
            client.Connection.Connect(Host.Servers.PvpMasterIp, Host.Servers.PvpMasterPort);
            Assert.True(EngineLoop.RunUntil(() => NetGameServer.ins().GameRoom.IsRegistered && client.Connection.IsConnected, 5));

            GameInfoPacket game = null;
            // The callback keeps a game only when exactly one is listed, so none or a second room
            // leaves game null and the next wait fails.
            client.Matchmaker.FindGames(games => game = games.Count == 1 ? games[0] : null);
            Assert.True(EngineLoop.RunUntil(() => game != null, 1));
            Assert.Equal("127.0.0.1:" + Host.Servers.ArenaPort, game.Address);
            Assert.Equal(0, game.GameBattleType);
            Assert.Empty(EngineLoop.Exceptions);
        }
        finally { Host.Program.Stop(); }
    }
}
