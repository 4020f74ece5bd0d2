using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Finds the game's systems. A system not in the scene is made on a kept "GameCore" object and
/// started once.
/// </summary>
public static class GameCore
{
    static Dictionary<Type, IGameSystemMono> systems = new Dictionary<Type, IGameSystemMono>();

    public static T GetSystem<T>() where T : IGameSystemMono
    {
        IGameSystemMono system;
        if (systems.TryGetValue(typeof(T), out system) && system != null)
        {
            return (T)system;
        }

        T found = UnityEngine.Object.FindObjectOfType<T>();
        if (found == null)
        {
            GameObject core = GameObject.Find("GameCore");
            if (core == null)
            {
                core = new GameObject("GameCore");
                UnityEngine.Object.DontDestroyOnLoad(core);
            }
            found = core.AddComponent<T>();
        }
        systems[typeof(T)] = found;
        found.StartSystem();
        return found;
    }
}
