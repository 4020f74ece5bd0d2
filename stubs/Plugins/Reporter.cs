// Stand-in for the in-game log viewer plug-in (global Reporter component). Nothing is shown here; log lines already go to the
// console. reporterCreated tells whether a viewer has been made since the game (re)started.
using UnityEngine;

public class Reporter : MonoBehaviour
{
    public static bool reporterCreated;

    void Awake()
    {
        reporterCreated = true;
    }
}
