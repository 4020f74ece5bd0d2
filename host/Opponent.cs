// Stand-in for a second phone running the vote edition, whose player chose a politician against another and pressed Fight, before
// or while the host's player searches (--arena): its game signs in with the PvP master as a guest, finds the arena's game, gets access to
// the room and joins it over UNet; its fighter then sends what NetPlayerSetup.SendSetup and NetPlayerController.Start send (the
// politician and the skills of its enemy-table row), and once the pair is placed tells its point it sees the opponent, as
// MSFServerManager.AddClientPlayer has the local player do. Its player gives no input: the fighter stands where it is put and
// pushed, and the phone reports where that is every 0.12 s, as NetPlayerMovement.FixedUpdate does for the phone's own fighter.
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using Barebones.MasterServer;
using Barebones.Networking;
using UnityEngine;

namespace Host
{
    public static class Opponent
    {
        /// <summary>The command "opponent &lt;politician&gt; &lt;against&gt;": runs frames until the other device has joined the
        /// arena, sent its fighter and been placed with its opponent (or for 5 s, when nobody it can be paired with waits; it is
        /// placed when one comes).</summary>
        public static string Join(string args)
        {
            int[] ids = args.Split(' ').Select(int.Parse).ToArray();
            int politician = ids[0], against = ids[1];
            var client = new MsfClient(new ClientSocket());
            client.Connection.Connect(Servers.PvpMasterIp, Servers.PvpMasterPort);
            Until(() => client.Connection.IsConnected, "connected to the master");
            client.Auth.LogInAsGuest((account, error) => { });
            Until(() => client.Auth.IsLoggedIn, "signed in");
            GameInfoPacket game = null;
            client.Matchmaker.FindGames(games => game = games.FirstOrDefault());
            Until(() => game != null, "found the arena's game");
            client.Rooms.GetAccess(game.Id, (access, error) => { });
            NetPlayerController fighter = null;
            Until(() => (fighter = MSFServerManager.ins().netPlayers.FirstOrDefault(p => p.msfPlayer.Username == client.Auth.AccountInfo.Username)) != null, "joined the room");

            var enemy = TableManager.ins().get_Enemy(politician);
            fighter.m_Setup.CmdSetup(politician, "", 0, 0, Enumerable.Range(1, 5).Select(i => enemy["s_id_" + i]).ToArray(),
                Enumerable.Range(1, 5).Select(i => int.Parse(enemy["s_" + i + "_lv"])).ToArray());
            fighter.CmdSetPlayerInfo(enemy["name"], 2, 0, politician, against);
            fighter.StartCoroutine(Play(fighter));
            EngineLoop.RunUntil(() => fighter.pointId >= 0, 5f);
            return "opponent " + politician + " against " + against + (fighter.pointId >= 0 ? " joined point " + fighter.pointId : " waits for a match");
        }

        static IEnumerator Play(NetPlayerController fighter)
        {
            yield return new WaitUntil(() => fighter.pointId >= 0);
            fighter.TalkToPoint();
            NetPlayerMovement movement = fighter.movement;
            MethodInfo sync = typeof(NetPlayerMovement).GetMethod("CmdSync", BindingFlags.Instance | BindingFlags.NonPublic);
            while (true)
            {
                yield return new WaitForSeconds(0.12f);
                sync.Invoke(movement, new object[] { movement.transform.localPosition, movement.transform.localRotation });
            }
        }

        static void Until(Func<bool> done, string what)
        {
            if (!EngineLoop.RunUntil(done, 5f)) throw new TimeoutException("the opponent has not " + what);
        }
    }
}
