/*
 * When its animator state is entered, sets the animator's Close flag and clears its Open flag;
 * per-frame updates do nothing.
 */
using UnityEngine;

public class CloseEyesBehaviour : StateMachineBehaviour
{
  public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
  {
    animator.SetBool("Close", true);
    animator.SetBool("Open", false);
  }

  public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
  {
  }
}
