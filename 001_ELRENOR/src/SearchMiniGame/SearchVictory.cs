/*
 * Final state of the search game: entering it reports the game as completed, and leaving it runs
 * the window's finish step, which also stops the detector sound.
 */
using UnityEngine;

namespace SearchMiniGame
{
    public class SearchVictory : SearchMiniGameState
    {
        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            _context.OnGameFinished();
        }

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            _context.OnGameCompleted();
        }
    }
}
