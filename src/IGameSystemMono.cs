using UnityEngine;

/// <summary>
/// 遊戲元件注入，底層元件腳本
/// </summary>
public abstract class IGameSystemMono : MonoBehaviour
{
    /// <summary>
    /// 啟動函示
    /// </summary>
    public abstract void StartSystem();

    /// <summary>
    /// 摧毀時呼叫
    /// </summary>
    public abstract void DestorySystem();
}
