/*
 * Lets the player drag an object named Actor_M with the left mouse button. A press that hits it
 * starts the drag, each held frame moves it under the cursor, and release ends it.
 */
using UnityEngine;

public partial class ClickObject : MonoBehaviour
{
    RaycastHit hit;
    Ray ray;
    float timer;
    bool dragMode;
    Transform hitObject;

    void Start()
    {

    }

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            if (Physics.Raycast(ray, out hit))
            {
                // Matches on the collider's GameObject name, so any collider with exactly this
                // name can be dragged.
                if (hit.collider.name == "Actor_M")
                {
                    dragMode = true;
                    hitObject = hit.collider.transform;
                    timer = 0.0f;
                    //鼠标点击的位置（Z轴的坐标为摄像机跟物体的距离）  
                    screenPoint = Camera.main.WorldToScreenPoint(hitObject.position);
                }

            }
        }
        if (Input.GetMouseButton(0))
        {
            if (dragMode == true)
            {
                Vector3 nowPosition = new Vector3(Input.mousePosition.x, Input.mousePosition.y, screenPoint.z);//表示物体在游戏界面中的位置  
                //表示物体在世界中的位置  
                Vector3 worldPosition = Camera.main.ScreenToWorldPoint(nowPosition);

                // Sets the position directly, so the object's pivot snaps to the cursor at the
                // depth it had when grabbed.
                hitObject.position = worldPosition;
            }


        }

        if (Input.GetMouseButtonUp(0))
        {
            dragMode = false;
        }
    }
}
