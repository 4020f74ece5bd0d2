using UnityEngine;

namespace Host
{
    /// <summary>The prefabs the game loads by path (Resources) or from a bundle ("bundle:&lt;bundle&gt;/&lt;asset&gt;").</summary>
    public static partial class Prefabs
    {
        public static void Register()
        {
            RegisterInventory();
            RegisterIcons();
            RegisterBoot();
            RegisterNet();
            RegisterFighters();
            RegisterSumoEx();
        }
    }
}
