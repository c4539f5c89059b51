/// <summary>
/// A place a character can be sent to: MoveToState walks the character to the point the
/// destination picks for it.
/// </summary>
public interface ICharacterDestination
{
    string name { get; }

    AnchorPoint GetNearestCharacterPoint(CharacterBehaviour character);
}
