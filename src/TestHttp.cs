/*
 * Pushes a cube forward with a physics force when Space is pressed, and holds a coroutine that
 * reads test.txt from the app's persistent data folder through a file URL and logs its text.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class TestHttp : MonoBehaviour
{
    public GameObject cube;

    // 存储文件存放路径
    string LOCAL_RES_PATH = null;
    public int force = 100;


    // Start is called before the first frame update
    void Start()
    {
    }

    IEnumerator LoadTxt()
    {
        LOCAL_RES_PATH = Application.persistentDataPath + "/";

        string url = "file://" + LOCAL_RES_PATH + "test.txt";
        UnityWebRequest request = UnityWebRequest.Get(url);
        DownloadHandlerBuffer download = new DownloadHandlerBuffer();
        request.downloadHandler = download;
        yield return request.Send();

        Debug.Log(download.text);

    }

    // Update is called once per frame
    void Update()
    {

        if (Input.GetKeyDown(KeyCode.Space))
        {
            // With the default force mode, a heavier body gets less acceleration from the same
            // force.
            cube.GetComponent<Rigidbody>().AddForce(Vector3.forward * (float)force);
        }


    }
}
