using UnityEngine;

namespace Host
{
    public static partial class Prefabs
    {
        /// <summary>What the boot loads from the patch: the preloaded object of bundle "gameobject3".</summary>
        static void RegisterBoot()
        {
            AssetRegistry.RegisterPrefab("bundle:gameobject3/Gameobject3", _ => new GameObject("Gameobject3"));
        }
    }
}
