/*
 * Drives one Animator found among this object's children, setting parameters for movement,
 * grabbing, being hit and generic values passed in by the fighter. Once ResultAction records a
 * fight result, the movement, hit and generic updates return early, so the result animation is not
 * overridden; GrabAction is not blocked.
 */
using UnityEngine;

public class PlayerAnim : MonoBehaviour
{
    [HideInInspector]
    public Animator anim; //宣告動畫

    /// <summary>
    /// Only ResultAction sets this, and nothing in this class sets it back to false.
    /// </summary>
    bool resultAction;

    void Start()
    {
        anim = this.GetComponentInChildren<Animator>();
        anim.SetInteger("Result", 0);
    }

	public void MoveAction(bool isMoving)
	{
        if (resultAction) return;

        anim.SetBool("isMoving", isMoving);
	}
    /// <summary>
    /// 從角色腳本中傳入動畫參數，需再去動畫介面裡設定想要的結果
    /// </summary>
    public void UpdateAnimationValues(AnimType type, string name, int intv = 0, float floatv = 0f, bool boolv = false)
    {
        if (resultAction) return;

        // Looks the Animator up again if this is called before Start has cached it.
        if (anim == null)
        {
            anim = this.GetComponentInChildren<Animator>();
        }

        if (name == string.Empty)
            return;

        switch (type)
        {
            case AnimType.Trigger:
                anim.SetTrigger(name);
                break;
            case AnimType.SetInt:
                anim.SetInteger(name, intv);
                break;
            case AnimType.SetFloat:
                anim.SetFloat(name, floatv);
                break;
            case AnimType.SetBool:
                anim.SetBool(name, boolv == true ? true : false);
                break;
            default:
                break;
        }
    }

    public void GrabAction(bool grab)
    {
        anim.SetBool("Grab", grab);
    }

    public void BeenHit()
    {
        if (resultAction) return;

        UpdateAnimationValues(AnimType.Trigger, "BeenHit");
    }

    public void ResultAction(int value)
    {
        resultAction = true;

        // Value 0 only stops movement and leaves Result at its Start value of 0. Values 1 and 2
        // write Result for the win and lose states. Any other value only raises the block flag.
        switch (value)//動畫狀態 : 0 Fight , 1 Win , 2 Lose
        {
            case 0: anim.SetBool("isMoving", false); 
                break;
            case 1: Debug.Log("Win");
                anim.SetInteger("Result", 1);
                break;
            case 2: Debug.Log("Lose");
                anim.SetInteger("Result", 2);
                break;
        }
    }

    public void SleepAction()
    {
    }

    public void FrozenAction()
    {
    }

    public void StunAciton()
    {
    }
}
