/*
 * Logs the game time every frame and, on each left click, logs how long after startTime the click
 * came.
 */
using UnityEngine;

public class TestTime : MonoBehaviour
{
    public float startTime;

    public float loadingTime;
    public float checkTime;
    // Start is called before the first frame update
    void Start()
    {
        startTime = 0f;
        loadingTime = 0f;
        // Both are zeroed first, so this start log always shows 0.
        checkTime = loadingTime - startTime;
        Debug.LogError($"-=-=-=-=-=-=-=-=-=-=--=- start {checkTime}=-=-=-=-=-=-=-=-=-==-=-=-=-=");
    }

    void Update()
    {

        Debug.Log(Time.time);

        if (Input.GetMouseButtonDown(0))
        {
            loadingTime = Time.time;
            checkTime = loadingTime - startTime;
            Debug.LogError($"-=-=-=-=-=-=-=-=-=-=--=- {checkTime}=-=-=-=-=-=-=-=-=-==-=-=-=-=");
        }

    }
}
