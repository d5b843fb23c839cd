/*
 * Animator state behaviour that, on each visit to a state, sends a message named by signal to the
 * animator's GameObject at most once, once normalized time reaches 1. OnStateEnter clears the
 * flag, and OnStateUpdate sends as soon as the end is reached. OnStateExit sends only if the end
 * was reached but no update had sent it yet.
 */
using UnityEngine;

namespace Galnefen
{
    /// <summary>
    /// Sends a message once the animation state has reached its end, either while updating or when exiting the state.
    /// </summary>
    public class SignalAnimationComplete : StateMachineBehaviour
    {
        public string signal = "Signal_OnAnimationComplete";
        public SendMessageOptions sendOptions;

        /// <summary>
        /// Reset on every enter, so a looping state still signals only once per entry.
        /// </summary>
        bool signaled = false;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            signaled = false;
        }

        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if(!signaled)
            {
                // normalizedTime also counts completed loops, so a value of 1.0 or more means at
                // least one full play.
                if (stateInfo.normalizedTime >= 1.0f)
                {
                    Signal(animator, layerIndex);
                }
            }
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            /// Just as a state may expire and reach normalizedTime = 1.0f, it may be exited
            /// from a transition. In this case, we'd still need to inform others.

            /// We use the `signaled` flag to prevent the animation from invoking two signals in the event
            /// that a state is both seen by OnStateUpdate(), and then exited from OnStateExit()

            if(!signaled)
            {
                if(stateInfo.normalizedTime >= 1.0f)
                {
                    Signal(animator, layerIndex);
                }
            }
        }

        void Signal(Animator animator, int layerIndex)
        {
            // Calls the method named by signal on every MonoBehaviour of the animator's GameObject
            // that has one, with sendOptions deciding whether a missing receiver is an error.
            animator.gameObject.SendMessage(signal, sendOptions);
            signaled = true;
        }
    }
}
