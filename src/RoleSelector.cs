/*
 * Turns a carousel of roles, one per child, with physics torque while a UI button is held, and
 * eases it to a role angle with a DOTween rotation on release. Start adds a Rigidbody without
 * gravity, builds the list of role angles and hooks the button's press and release. FixedUpdate
 * drives the torque while the button is held, and OnButtonUp chooses the neighbouring angle from
 * the drag direction.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class RoleSelector : MonoBehaviour
{
    public float turnSpeed = 60.0f; // 旋轉速度
    public float turnDrag = 5.0f; // 慣性
    public Button btn_RotateArea; // 角色選擇按鈕
    public bool touchObject;
    bool isRotating; // 正在旋轉
    Rigidbody rigid;
    int roleCount;
    float angleBtRoles;
    float nearAngle;
    float filterNear = 360;
    List<float> angleList = new List<float>();

    // Use this for initialization
    void Start()
    {
        rigid = gameObject.AddComponent<Rigidbody>();
        rigid.useGravity = false;
        roleCount = transform.childCount;
        // Integer division: 4 children give 90 and 7 give 51, and zero children throw
        // DivideByZeroException.
        angleBtRoles = 360 / roleCount;
        // The list holds 0 and then each multiple of the step up to roleCount steps, so 4 roles
        // give 0, 90, 180, 270 and 360. A rotation close to a full turn can match the last entry.
        angleList.Add(0);
        for (int i = 0; i < roleCount; i++)
        {
            angleList.Add(angleBtRoles * (i + 1));
        }
        EventTriggerListener.Get(btn_RotateArea.gameObject).onDown = OnButtonDown;
        EventTriggerListener.Get(btn_RotateArea.gameObject).onUp = OnButtonUp;
    }
    // 只有按下時觸發一次
    private void OnButtonDown(GameObject go)
    {
        if (go == btn_RotateArea.gameObject)
        {
            // FixedUpdate measures the torque from this press position until release.
            mouseTouch = Input.mousePosition;
            isRotating = true;
        }
    }
    // 只有放開時觸發一次
    private void OnButtonUp(GameObject go)
    {
        if (go == btn_RotateArea.gameObject)
        {
            isRotating = false;
            rigid.angularVelocity = Vector3.zero;
            mouseEnd = Input.mousePosition;
            // A leftward release snaps to the entry after the closest angle, wrapping from 360 to
            // the first step. A rightward release snaps to the entry before it, wrapping from 0 to
            // the step before 360.
            // At y 95 with 4 roles, left gives 180 and right gives 0.
            if (mouseTouch.x - mouseEnd.x > 0)
            {
                for (int i = 0; i < angleList.Count; i++)
                {
                    float dif;
                    Quaternion dada = transform.rotation;
                    Vector3 dada1 = dada.eulerAngles;
                    dif = Mathf.Abs(dada1.y - angleList[i]);
                    // Only a strictly closer angle replaces the choice, so a tie keeps the earlier
                    // entry. filterNear is not reset here, so it relies on FixedUpdate having set
                    // it back to 360 while the button was held.
                    if (filterNear > dif)
                    {
                        filterNear = dif;
                        int calcID = i + 1;
                        if (calcID >= angleList.Count)
                        {
                            // Wraps to index 1, not 0, because entry 0 and the last entry both
                            // stand for a full turn when the step divides 360.
                            calcID = 1;
                        }
                        nearAngle = angleList[calcID];
                    }
                }
                // The chosen angle is cut to an int and tweened in local space over half a second.
                transform.DOLocalRotate(new Vector3(0, (int)nearAngle, 0), 0.5f);
            }
            else
            {
                for (int i = 0; i < angleList.Count; i++)
                {
                    float dif = Mathf.Abs(transform.rotation.eulerAngles.y - angleList[i]);
                    if (filterNear > dif)
                    {
                        filterNear = dif;
                        int calcID = i - 1;
                        if (calcID < 0)
                        {
                            // Count minus 2 skips the last entry and lands on the step before it.
                            calcID = angleList.Count - 2;
                        }
                        nearAngle = angleList[calcID];
                    }
                }
                transform.DOLocalRotate(new Vector3(0, (int)nearAngle, 0), 0.5f);
            }
        }
    }
    void TouchScreenRotate()
    {
        mouseTouch = Input.mousePosition;
        isRotating = true;
    }
    void TouchObjectRotate()
    {
        RaycastHit hitObj;
        Ray ray2 = Camera.main.ScreenPointToRay(Input.mousePosition);
        if (Physics.Raycast(ray2, out hitObj, 100))
        {
            print("2" + "," + hitObj.collider.transform.name);
            if (hitObj.collider.transform == transform)
            {
                print("3");
                mouseTouch = Input.mousePosition;
                isRotating = true;
            }
        }
    }

    void FixedUpdate()
    {
        // 旋轉驅動
        if (isRotating)
        {
            // Torque follows the pointer's viewport offset since the press and is added every
            // physics step while held. The spin is stopped on release before the snap.
            Vector3 velocity = Camera.main.ScreenToViewportPoint(Input.mousePosition - mouseTouch);
            rigid.angularDrag = turnDrag;
            // VelocityChange adds to the angular velocity directly and ignores mass, while
            // angularDrag set just before slows the spin each step.
            rigid.AddTorque(velocity.x * turnSpeed * transform.up, ForceMode.VelocityChange);
            filterNear = 360;
        }
    }
}
