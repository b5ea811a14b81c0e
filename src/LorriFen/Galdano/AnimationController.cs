using UnityEngine;
namespace LorriFen.Galdano
{
    /// <summary>
    /// Sits on Animator states and relays enter and exit to components on the same object.
    /// </summary>
    public class AnimationController : StateMachineBehaviour
    {
        // OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
        override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            AnimationStateManager component = animator.GetComponent<AnimationStateManager>();
            // The hash is forwarded only when an AnimationStateManager is present. Without one,
            // nothing listens.
            if (component != null) component.onEnter(stateInfo.shortNameHash);

            StateManager state = animator.GetComponent<StateManager>();
            // Adds a StateManager on first entry, so timing always works even if none was attached
            // in the scene.
            if (state == null) state = animator.gameObject.AddComponent<StateManager>();
            state.onEnterAnimation(stateInfo);
        }

        // OnStateUpdate is called on each Update frame between OnStateEnter and OnStateExit callbacks
        override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {

        }

        // OnStateExit is called when a transition ends and the state machine finishes evaluating this state
        override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            AnimationStateManager component = animator.GetComponent<AnimationStateManager>();
            // Exit goes only to AnimationStateManager. StateManager detects the end by elapsed
            // time instead.
            if (component != null) component.onExit(stateInfo.shortNameHash); 
        }

        // OnStateMove is called right after Animator.OnAnimatorMove()
        override public void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }
}
