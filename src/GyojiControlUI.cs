/*
 * Animates the gyoji figure through animator parameters for the ready and win poses, and through
 * DOTween sequences that turn it and walk it between its starting spot and a waiting spot. Start
 * fills in those positions and rotations, so the walking methods expect Start to have run.
 */
using UnityEngine;
using DG.Tweening;

public partial class GyojiControlUI : MonoBehaviour
{
    public Animator animator;

    private float m_shift = -20f;

    void Start()
    {
        // These are local-space targets: the starting point faces 180 degrees, and the waiting
        // point sits at (9, 5.2, 9) facing -135 degrees.
        posInit = new Vector3(0, 5.2f, 2.5f);
        rotInit = new Vector3(0f, 180f, 0f);

        posWait = new Vector3(9f, 5.2f, 9f);
        rotWait = new Vector3(0, -135f, 0f);
    }

    /// <summary>
    /// 动画控制
    /// </summary>
    public void Rotate180()
    {
        // Sets the parent's rotation outright instead of adding 180 degrees, so repeated calls
        // leave it unchanged.
        transform.parent.rotation = Quaternion.Euler(0, 180, 0);
    }

    public void Ready()
    {
        animator.SetBool("stg_001", true);
    }

    public void LeftWin()
    {
        animator.SetTrigger("lw");
    }

    public void RightWin()
    {
        animator.SetTrigger("rw");
    }

    void Wait(bool value)
    {
        animator.SetBool("wait", value);
    }

    void Move(bool value)
    {
        animator.SetBool("move", value);
    }

    public void leave()
    {
        // Turns toward the waiting spot over 0.5 seconds, walks there over 3 seconds with "move"
        // on, and then switches to the waiting pose.
        transform.DOLocalRotate(rotWait, 0.5f).OnComplete(() =>
       {
           Move(true);
           transform.DOLocalMove(posWait, 3).OnComplete(() =>
           {
               Move(false);
               Wait(true);
           });
       });
    }
    public void comeBack()
    {
        // Mirrors leave but turns faster, in 0.25 seconds, clears "wait", and walks back to the
        // start over 2 seconds.
        transform.DOLocalRotate(rotInit, 0.25f).OnComplete(() =>
        {
            Wait(false);
            Move(true);
            transform.DOLocalMove(posInit, 2).OnComplete(() =>
           {
               Move(false);
               Wait(true);
           });
        });
    }

    void Move()
    {
        Move(true);
        transform.DOLocalMove(posWait, 3).OnComplete(() =>
        {
            Move(false);
            Wait(true);
        });
    }

    void ComeBack()
    {
        Wait(false);
        Move(true);
        transform.DOLocalMove(posInit, 2).OnComplete(() =>
        {
            Move(false);
            Wait(true);
        });
    }

    void OnWaiting()
    {
        Move(false);
        Wait(true);
    }

    void OnArrived()
    {
        Move(false);
        Wait(true);

    }
}
