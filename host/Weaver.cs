using System.Reflection;
using HarmonyLib;
using UnityEngine.Networking;

namespace Host
{
    /// <summary>
    /// The part of UNet's code weaver that the editor's build ran on the game's code, for [TargetRpc] and [ClientRpc]: a call of
    /// such a method on the server becomes a message to the one client named by its first parameter, or to the clients that see
    /// the object. This process plays one client's game (ClientScene.localClient); another client of it (a second phone) has no
    /// game here. So each [TargetRpc] method of the game is patched to run only when its target is the local client's link, and
    /// each [ClientRpc] method only when the object has started on the local client (which sees it), doing nothing otherwise.
    /// </summary>
    public static class Weaver
    {
        static bool applied;

        public static void Apply()
        {
            if (applied) return;
            applied = true;
            var harmony = new Harmony("host.unet.weaver");
            var prefix = new HarmonyMethod(typeof(Weaver).GetMethod(nameof(OnlyToLocalClient), BindingFlags.Static | BindingFlags.NonPublic));
            var seen = new HarmonyMethod(typeof(Weaver).GetMethod(nameof(OnlyWhereSeen), BindingFlags.Static | BindingFlags.NonPublic));
            foreach (System.Type type in typeof(MSFServerManager).Assembly.GetTypes())
                if (typeof(NetworkBehaviour).IsAssignableFrom(type))
                    foreach (MethodInfo m in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.IsDefined(typeof(TargetRpcAttribute), false)) harmony.Patch(m, prefix: prefix);
                        else if (m.IsDefined(typeof(ClientRpcAttribute), false)) harmony.Patch(m, prefix: seen);
        }

        /// <summary>The server's end of a link and the local client's end carry the same connection id.</summary>
        static bool OnlyToLocalClient(object[] __args)
        {
            NetworkConnection target = __args.Length > 0 ? __args[0] as NetworkConnection : null;
            NetworkConnection local = ClientScene.localClient?.connection;
            return target != null && local != null && local.isConnected && target.connectionId == local.connectionId;
        }

        static bool OnlyWhereSeen(NetworkBehaviour __instance) => ClientScene.ready && __instance.isClient;
    }
}
