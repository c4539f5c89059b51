using System;

/// <summary>
/// The game's promotion hooks; each one calls back when the game may go on.
/// </summary>
public interface IPellaNoEventHandler
{
    void OnGameEndPostCredits(Action callback);
    void OnGameEndPreCredits(Action callback);
    void OnLevelFinished(LevelFinishedEventData data, Action callback);
    void OnMainMenu(Action callback);
}
