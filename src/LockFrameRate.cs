/*
 * Keeps the first instance alive across scene loads and destroys later copies. It sets
 * Application.targetFrameRate from frameRate in every Awake, a copy's included.
 */
using UnityEngine;

public class LockFrameRate : MonoBehaviour
{
    private static LockFrameRate pIns;

    public int frameRate = 60;

    private void Awake()
    {
        if (pIns == null)
        {
            pIns = this;
            DontDestroyOnLoad(this);
        }
        else if (this != pIns)
        {
            Destroy(gameObject);
        }
        Application.targetFrameRate = frameRate;
    }
}
