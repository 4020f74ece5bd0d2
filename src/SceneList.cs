/// <summary>
/// Build indexes of the game's scenes.
/// </summary>
public enum SceneList
{
    Game_MainScene = 2,
    Game_PVPScene = 4,
}

/// <summary>
/// Build indexes of the Ex edition's scenes. LOAD is the boot scene.
/// </summary>
public enum sceneType
{
    LOAD = 0,
}
