/*
 * Base Animator state bound to the luggage size window, plus a victory state that calls
 * OnGameCompleted on enter and OnGameFinished on exit.
 */
using UnityEngine;

namespace LuggageSizeMiniGame
{
    public abstract class LuggageState : BaseMinigameState<LuggageSizeMiniGameWindow>
    {
    }

    public class LuggageVictory : LuggageState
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
