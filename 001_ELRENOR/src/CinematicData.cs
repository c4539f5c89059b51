/// <summary>
/// Names for the cinematics a level plays, in the values CineDirectorController uses.
/// </summary>
public static class CinematicData
{
    public static class Type
    {
        public const CineDirectorController.eCinematicToPlay Intro = CineDirectorController.eCinematicToPlay.intro;
    }
}
