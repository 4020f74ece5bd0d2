/*
 * Keeps the object turned the same way as the camera tagged MainCamera, re-aiming it every frame
 * from a coroutine started in Start.
 */
using UnityEngine;
using System.Collections;

// This script rotates the GameObject to face the Main Camera.
public class CameraFacingBillboard : MonoBehaviour
{
    Transform m_Camera;

    void Start()
    {
        if (m_Camera == null)
        {
            m_Camera = GameObject.FindGameObjectWithTag("MainCamera").transform;
        }
        StartCoroutine(TowardCam());
    }

	IEnumerator TowardCam()
    {
        while (enabled)
        {
			// Copies the camera's forward and up axes instead of pointing at its position, so the
			// face stays parallel to the view.
			transform.LookAt(transform.position + m_Camera.transform.rotation * Vector3.forward,
				m_Camera.transform.rotation * Vector3.up);
			yield return null;
		}


    }
}
