using UnityEngine;

public class DestroyAfterSec : MonoBehaviour
{
    public float sec;
    // Use this for initialization
    void Start()
    {
        // sec counts from Start; zero or less destroys at the end of the frame.
        Destroy(gameObject, sec);
    }

}
