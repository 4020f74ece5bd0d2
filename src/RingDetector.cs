/*
 * When a collider tagged Player leaves this trigger, passes its NetPlayerController to the
 * assigned msfGroup's DetectPlayer.
 */
using UnityEngine;

public class RingDetector : MonoBehaviour
{
    public MSFGroup msfGroup;
    // Use this for initialization
    void Start ()
    {
		
	}

    private void OnTriggerExit(Collider col)
    {
        if (col.tag == "Player")
        {
            Debug.Log("Oh Oh , I got u " + col.name);
            msfGroup.DetectPlayer(col.GetComponent<NetPlayerController>());
        }
    }

}
