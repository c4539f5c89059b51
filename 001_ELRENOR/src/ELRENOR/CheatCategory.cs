namespace ELRENOR
{
    /// <summary>
    /// The groups of the cheat menu.
    /// </summary>
    public enum CheatCategory
    {
        Global,
        Time,
        Data,
        Debug,
        InGame,
    }
}
