/*
 * Animator state that starts the check-in drawing game when the state is entered, and fires the
 * success trigger on the animator once the game reports it has finished.
 */
using UnityEngine;

namespace CheckInMinigame {

    class CheckInDrawState : CheckInState {

        public string successTrigger = "success";

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
            _context.game.OnGameFinish.AddListener(() => OnGameFinish(animator));
            _context.game.StartToPlay();
        }

        void OnGameFinish(Animator animator) {
            animator.SetTrigger(successTrigger);
        }

    }
}
