using System.Collections.Generic;

/// <summary>
/// What a simple game (a row of gestures) is played for: it places each gesture, supplies the
/// gesture prefabs and hears the start and the end of the game.
/// </summary>
public interface ISimpleGameDataProvider
{
    void OnStartGame();

    void OnEndGame(int quickActionDeadLine);

    void OnNewGesture(int index, BaseGesture gesture);

    void Randomize(List<int> indexes);

    BaseGesture GetPrefab(GestureType paramGestureType);
}
