/// <summary>
/// Side of the pointed button where a tutorial balloon shows its pointer.
/// </summary>
public enum TutorialBalloonSide
{
    Left,
    Right,
    Top,
    Bottom
}
