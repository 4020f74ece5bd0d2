using UnityEngine;

namespace Host
{
    public static partial class Prefabs
    {
        /// <summary>The sprite sheets the game indexes: the icon list (Resources "Prefabs/Game/IconUI/icon_list", indexed by
        /// SpriteManager.IconListOption, up to 23).</summary>
        static void RegisterIcons()
        {
            AssetRegistry.RegisterSpriteSheet("Prefabs/Game/IconUI/icon_list", 24);
        }
    }
}
