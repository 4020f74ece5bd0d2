/*
 * Each physics step reads the movement axes, turns the object toward the input and sets its
 * horizontal velocity, keeping its vertical velocity.
 */
using UnityEngine;

public class MoveTest : MonoBehaviour
{
    [Header("垂直輸入量")]
    [SerializeField]
    private float input_V;

    [Header("水平輸入量")]
    [SerializeField]
    private float input_H;

    [Header("結果角度")]
    [SerializeField]
    private float angle_Sum;

    private Rigidbody rigid;

    public float speed = 1f;

    // Start is called before the first frame update
    void Start()
    {
        rigid = GetComponent<Rigidbody>();
    }

    void FixedUpdate()
    {
        input_V = Input.GetAxis("Vertical");
        input_H = Input.GetAxis("Horizontal");
        // Raw axes gate the update, so with no key held the body keeps its last velocity.
        if (Input.GetAxisRaw("Vertical") != 0 ||
            Input.GetAxisRaw("Horizontal") != 0)
        {
            transform.forward = new Vector3(input_H, 0, input_V);
            rigid.velocity = new Vector3(speed * transform.forward.x, rigid.velocity.y, speed * transform.forward.z);
        }
    }
}
