using UnityEngine;

namespace Host
{
    public static class BattleScene
    {
        public static void Build()
        {
        }
    }
}
