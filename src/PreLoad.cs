using UnityEngine;
using UnityEngine.SceneManagement;

public class PreLoad : MonoBehaviour
{
    public Transform loadingImg;

    // Start is called before the first frame update
    void Start()
    {
        SceneManager.LoadSceneAsync("InitScene");
    }

    private void FixedUpdate()
    {
        // Spins the loading icon about 200 degrees per second while the scene loads.
        loadingImg.transform.Rotate(Vector3.back * 200 * Time.deltaTime); 
    }
}
