/// <summary>
/// Direction a swipe gesture asks for. Each step turns the gesture's arrow by 90 degrees
/// counterclockwise, starting from the right.
/// </summary>
public enum SwipeDirection
{
    Right,
    Up,
    Left,
    Down
}
