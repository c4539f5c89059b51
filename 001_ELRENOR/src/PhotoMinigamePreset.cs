/// <summary>
/// Mini-game preset for photo rounds, adding a difficulty to the base balancing.
/// </summary>
public class PhotoMinigamePreset : MiniGamePreset
{
    /// <summary>
    /// Typed with the top-level MinigameDifficulty, not MiniGamePreset.eMiniGameDifficulty.
    /// </summary>
    public MinigameDifficulty MinigameDifficulty;
}
