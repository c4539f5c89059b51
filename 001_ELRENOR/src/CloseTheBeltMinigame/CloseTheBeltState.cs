/*
 * Common base for the belt minigame's animator states, using CloseTheBeltMinigameWindow as their
 * shared context.
 */
namespace CloseTheBeltMinigame
{
    public abstract class CloseTheBeltState : BaseMinigameState<CloseTheBeltMinigameWindow>
    { }
}
