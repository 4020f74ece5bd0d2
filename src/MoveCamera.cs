/*
 * Pans the rig with the horizontal and vertical input axes and zooms the camera with the scroll
 * wheel, both scaled by moveSpeed per second. ChangeCamView switches between an orthographic view
 * tilted 30 degrees at Z 0 and a level perspective view at Z -100. The flag it flips decides
 * whether zoom changes orthographicSize or fieldOfView.
 */
using UnityEngine;

public class MoveCamera : MonoBehaviour
{
    public float moveSpeed = 20;

    public Camera cam;
    bool isTopDownView;

    void Update()
    {
        float yMove = Input.GetAxis("Vertical") * moveSpeed;
        float xMove = Input.GetAxis("Horizontal") * moveSpeed;

        yMove *= Time.deltaTime;
        xMove *= Time.deltaTime;

        transform.Translate(xMove, yMove, 0);
        Vector2 scroll = Input.mouseScrollDelta;
        // Only the sign of the scroll is used. Each frame with scroll input zooms by moveSpeed
        // times frame time, about 0.33 per frame at 20 speed and 60 fps.
        if (scroll.y > 0f)
        {
            if (isTopDownView == true)
            {
                cam.orthographicSize -= 1 * Time.deltaTime * moveSpeed;
            }
            else
            {
                cam.fieldOfView -= 1 * Time.deltaTime * moveSpeed;
            }

        }
        if (Input.mouseScrollDelta.y < 0f)
        {
            if (isTopDownView == true)
            {
                cam.orthographicSize += 1 * Time.deltaTime * moveSpeed;
            }
            else
            {
                cam.fieldOfView += 1 * Time.deltaTime * moveSpeed;
            }

        }
    }

    public void ChangeCamView()
    {
        isTopDownView = !isTopDownView;
        if (isTopDownView == true)
        {
            transform.position = new Vector3(transform.position.x, transform.position.y, 0);
            cam.transform.localRotation = Quaternion.Euler(30, 0, 0);
            cam.orthographic = true;

        }
        else
        {
            transform.position = new Vector3(transform.position.x, transform.position.y, -100);
            cam.transform.localRotation = Quaternion.Euler(0, 0, 0);
            cam.orthographic = false;
        }
    }
}
