/*
 * Puts an Animator behind one method that sets triggers, ints, floats or bools by name, and plays
 * a win or lose result. Once ResultAction runs, every later parameter update is ignored. The
 * component syncs no state over the network.
 */
using UnityEngine;
using UnityEngine.Networking;

public class NetPlayerAnim : NetworkBehaviour {
    public Animator animator;
    /// <summary>
    /// Set by ResultAction and never cleared, so later parameter updates are blocked.
    /// </summary>
    bool resultAction;

    // Use this for initialization
    void Start () {
        if (!animator) {
            animator = GetComponent<Animator>();
        }
        // Result 0 is the neutral start; ResultAction sets 1 for a win and 2 for a loss.
        animator.SetInteger("Result", 0);
    }
    
    public void UpdateAnimationValues(AnimType type, string name, int intv = 0, float floatv = 0, bool boolv = false) {
        if (resultAction) return;
        // The Animator is fetched here too, in case this is called before Start.
        if (!animator) {
            animator = GetComponent<Animator>();
        }
        switch (type) {
            case AnimType.Trigger:
                animator.SetTrigger(name);
                break;
            case AnimType.SetInt:
                animator.SetInteger(name, intv);
                break;
            case AnimType.SetFloat:
                animator.SetFloat(name, floatv);
                break;
            case AnimType.SetBool:
                animator.SetBool(name, boolv);
                break;
        }
    }

    public void ResultAction(int value) {
        resultAction = true;
        // Value 0, or any unlisted value, locks further updates without changing Result.
        switch (value) {
            case 0:
                break;
            case 1:
                Debug.Log("Win");
                animator.SetInteger("Result", 1);
                break;
            case 2:
                Debug.Log("Lose");
                animator.SetInteger("Result", 2);
                break;
        }
    }

    void UNetVersion()
    {

    }

    public override bool OnSerialize (NetworkWriter writer, bool forceAll)
    {
        // Returning false means nothing was written for this component.
        return false;
    }

    public override void OnDeserialize (NetworkReader reader, bool initialState)
    {
    }
}
