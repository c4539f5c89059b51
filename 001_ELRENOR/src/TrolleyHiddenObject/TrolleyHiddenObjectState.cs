/*
 * Abstract base that binds the shared mini-game state to the trolley window, so states get that
 * window as their context.
 */
using UnityEngine;

namespace TrolleyHiddenObject
{
    public abstract class TrolleyHiddenObjectState : BaseMinigameState<TrolleyHiddenObjectMiniGameWindow>
    {

    }
}
