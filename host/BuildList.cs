using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
    /// <summary>The build settings of the project: the scenes in build-index order, each with the builder that makes its root objects
    /// as the editor scene holds them, and the prefabs the game loads.</summary>
    public static class BuildList
    {
        public static void Register()
        {
            BuildSettings.Clear();
            BuildSettings.Add("PreLoad", PreLoadScene.Build);           // 0: boot (restart goes here)
            BuildSettings.Add("InitScene", InitScene.Build);            // 1: patch, tables, sign-in
            BuildSettings.Add("Menu", MenuScene.Build);                 // 2: SceneList.Game_MainScene
            BuildSettings.Add("Battle_v3", BattleScene.Build);          // 3: PvE, friend and bot fights
            BuildSettings.Add("ClientPlatform", ClientPlatformScene.Build); // 4: SceneList.Game_PVPScene (PvP and ranked)
            BuildSettings.Add("Novice", NoviceScene.Build);             // 5: the tutorial
            BuildSettings.Add("GamePlatform", GamePlatformScene.Build); // 6: the arena server
            BuildSettings.Add("SkillTest", SkillTestScene.Build);       // 7: the skill test scene
            AssetRegistry.Clear();
            Prefabs.Register();
        }
    }
}
