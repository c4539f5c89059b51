/*
 * When enabled, listens for finished mini-games and starts the "CheatLaunchMinigame" cheat; each
 * finished mini-game starts that cheat again.
 */
using ELRENOR;
using UnityEngine.Events;

public class MiniGameCheatLauncher : ELRENORMono
{
    void OnEnable()
    {
        using(GameEventSystem.Context(this))
        {
            EventHolder events = GameEventSystem.Events;
            events.miniGameFinished.AddListener(OnMinigameFinished);
        }

        CheatManager.Instance.StartCheat("CheatLaunchMinigame");
    }

    void OnMinigameFinished(MiniGame arg0)
    {
        CheatManager.Instance.StartCheat("CheatLaunchMinigame");
    }
}
