using UnityEngine;

namespace Host
{
    public static class GamePlatformScene
    {
        public static void Build()
        {
        }
    }
}
