/*
 * Test product button that launches the next minigame from resultGames in rotation each time
 * OnWorkFinished names it. It can also pop an objective balloon at its anchor for a short delay.
 * Clicking closes any balloon still open before the usual click events.
 */
using ELRENOR;
using System.Collections.Generic;
using UnityEngine;

public class TestMinigames : ProductButton
{
    [SerializeField] private List<StartGame> resultGames;
    [SerializeField] private ObjectiveBallon balloonPrefab;
    [SerializeField] private Transform canvas;

    [AnchorRef(iconName = "balloon")] public AnchorReference balloonPoint;
    private ObjectiveBallon currentBalloon;
    private int currentResultGameIndex;

    public override void OnClicked()
    {
        if (currentBalloon)
        {
            SetBalloon(false);
        }
        OnClickedSFX();

        GameEventSystem.Events.gameButtonClicked.Invoke(this);
        GameEventSystem.Events.productClicked.Invoke(this);
    }

    public void ShowBalloon()
    {
        SetBalloon(true);
        // The close is scheduled with a delay of 2. A second ShowBalloon replaces the balloon, and
        // the first timer then closes whichever balloon is current.
        CustomInvoke.Invoke(this, () => SetBalloon(false), 2);
    }

    protected override void OnWorkFinished(GameButton theItemButton)
    {
        if (theItemButton != this)
        {
            return;
        }

        // Same rotation as the bell: with 3 games, index 4 starts game 1.
        StartGame game = resultGames[currentResultGameIndex % resultGames.Count];
        StartGameWithClient startGame = new StartGameWithClient { gameToStart = game };
        startGame.Execute(false, false);
        currentResultGameIndex++;
    }

    private void SetBalloon(bool open)
    {
        if (open)
        {
            // An open balloon is closed first, so only one is shown at a time.
            if (currentBalloon)
            {
                currentBalloon.Close(false);
            }

            currentBalloon = Instantiate(balloonPrefab, canvas);
            currentBalloon.gameObject.SetActive(true);
            // Placed at the anchor's x and y, with z fixed at -10.
            currentBalloon.transform.position = new Vector3(
            balloonPoint.WorldPosition.x,
            balloonPoint.WorldPosition.y,
            -10);
        }
        else
        {
            currentBalloon.Close(false);
        }
    }
}
