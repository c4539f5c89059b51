namespace Achievements
{
    /// <summary>
    /// A social platform whose achievement progress can be wiped, as the cheat that clears all
    /// achievements does.
    /// </summary>
    public interface IResetable
    {
        void Reset();
    }
}
