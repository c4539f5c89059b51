/*
 * Binds the shared mini-game state base to SearchMiniGameWindow, so derived states get that window
 * as their context.
 */
namespace SearchMiniGame
{
    public class SearchMiniGameState : BaseMinigameState<SearchMiniGameWindow>
    {

    }
}
