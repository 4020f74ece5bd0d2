using UnityEngine;

namespace Host
{
    public static class ClientPlatformScene
    {
        public static void Build()
        {
        }
    }
}
