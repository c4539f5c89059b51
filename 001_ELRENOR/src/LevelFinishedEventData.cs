/// <summary>
/// Payload passed to the promotion handlers when a level ends.
/// </summary>
public class LevelFinishedEventData
{
    /// <summary>
    /// Did the player win the level
    /// </summary>
    public bool                     won;

    /// <summary>
    /// Did the player collect the mouse
    /// </summary>
    public bool                     isMouseCollected;

    /// <summary>
    /// Level
    /// </summary>
    public obrario.Level              level;

    /// <summary>
    /// Number of stars
    /// </summary>
    public int                      stars;

    /// <summary>
    /// Reads level.chapter directly, so a null level throws here.
    /// </summary>
    public override string ToString()
    {
        return "Chapter=" + level.chapter + ", Level=" + level.number + ", Type=" + level.type + ", Won=" + won;
    }
}
