using UnityEngine;

namespace Host
{
    public static class NoviceScene
    {
        public static void Build()
        {
        }
    }
}
