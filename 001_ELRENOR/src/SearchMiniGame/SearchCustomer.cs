/*
 * Runs the search phase as an animator state. On entry it hides the cursor and starts the detector
 * sound. Each update asks the magnetometer for a found object, removes that object from the
 * window's list and sends it to the next receptacle slot. When the list is empty it fires the
 * "AllFound" trigger. On exit it stops the sound and shows the cursor again.
 */
using System.Linq;
using UnityEngine;

namespace SearchMiniGame
{

    public class SearchCustomer : SearchMiniGameState
    {
        private int foundCount;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            Cursor.visible = false;

            foundCount = 0;
            _context.magnetoMeter.TurnOn();
        }

        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // Update can run before a context is bound; Unity's bool conversion also treats a
            // destroyed window as false.
            if (!_context)
            {
                return;
            }

            var objectToFind = _context.magnetoMeter.Detect(_context.ToFind);

            if (!objectToFind)
            {
                return;
            }

            // Removing the object keeps Detect from returning it again next frame.
            _context.ToFind.Remove(objectToFind);

            // foundCount rises once per find, so each object gets its own slot index: 0, 1, 2 and
            // so on.
            objectToFind.Found(_context.GetFoundPosition(foundCount++));

            if (_context.ToFind.Any())
            {
                // The last argument is true while objects remain and false for the final find.
                _context.OnGameCorrect(objectToFind.transform, "minigameClickParticlesPool", true);
            }
            else
            {
                _context.OnGameCorrect(objectToFind.transform, "minigameClickParticlesPool", false);
                animator.SetTrigger("AllFound");
            }

        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            _context.magnetoMeter.TurnOff();
            Cursor.visible = true;
        }
    }
}
