/*
 * Debug launcher: pressing J, or calling StartMinigame, starts resultGame through a new
 * StartGameWithClient and passes the tutorial flag.
 */
using UnityEngine;

public class MinigameLauncher : MonoBehaviour {

    protected StartGameWithClient aGame;
    public StartGame resultGame;
    public bool IsTutorial;

	private void Update() {
		if (Input.GetKeyDown(KeyCode.J)) {
            StartMinigame();
		}
	}

	public void StartMinigame() {
        aGame = new StartGameWithClient();
        aGame.gameToStart = resultGame;
        aGame.Execute(IsTutorial, false);
	}
}
