/*
 * On entering its animator state, clears Close and picks a random wait between minNextFrame and
 * maxNextFrame seconds, then sets Open on every update once that much time has passed in the
 * state.
 */
using UnityEngine;

public class OpenEyesBehaviour : StateMachineBehaviour
{
    private float fromStart;
    private float timeToNextFrame = 0.05f;

    [SerializeField]
    private float minNextFrame = 2f;
    [SerializeField]
    private float maxNextFrame = 5f;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        fromStart = 0;
        timeToNextFrame = Random.Range(minNextFrame,maxNextFrame);
        animator.SetBool("Close", false);
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        fromStart += Time.deltaTime;
        if (fromStart > timeToNextFrame)
        {
            animator.SetBool("Open", true);
        }
    }
}
