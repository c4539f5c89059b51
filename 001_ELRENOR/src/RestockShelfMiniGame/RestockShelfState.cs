/*
 * Common base for restock-shelf states, using a DragMinigameWindow as the shared context.
 */
using UnityEngine;

namespace RestockShelfMiniGame
{
    public abstract class RestockShelfState : BaseMinigameState<DragMiniGame.DragMinigameWindow> { }
}
