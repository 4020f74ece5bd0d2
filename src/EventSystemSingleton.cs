/*
 * Keeps a single instance of this component alive across scene loads. The first one to wake is
 * kept, and ins() returns it.
 */
using UnityEngine;
/// <summary>
/// 按鈕自由區塊Script 
/// </summary>
public class EventSystemSingleton : MonoBehaviour
{
    private static EventSystemSingleton pIns;

    public static EventSystemSingleton ins()
    {
        // This lookup only runs when ins() is called before any instance has set pIns in Awake.
        if (pIns == null)
        {
            pIns = (EventSystemSingleton)FindObjectOfType(typeof(EventSystemSingleton));
            DontDestroyOnLoad(pIns.gameObject);
        }

        return pIns;
    }


    /// <summary>
    /// 初始化
    /// </summary>
    void Awake()
    {
        if (pIns == null)
        {
            pIns = this;
            DontDestroyOnLoad(this);
        }
        else if (this != pIns)
        {
            // A later copy destroys its whole game object, not just this component.
            Destroy(gameObject);
        }
    }
}
