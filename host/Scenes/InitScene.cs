using UnityEngine;

namespace Host
{
    public static class InitScene
    {
        public static void Build()
        {
        }
    }
}
