/*
 * Plays a once-per-level chain of tutorial balloons on the home screen, once the level in
 * balancingReach has a recorded result. Start checks ShouldShow, stores the shown flag, opens the
 * first balloon after startDelay and locks the chapter controls. Each balloon's click callback
 * closes that balloon and opens the next after balloonDelay. tutorialPlaying turns false as the
 * last balloon is being opened, and CloseLastTutorial is the only place in this class that unlocks
 * the chapter controls.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ELRENOR;

public class HomeScreenTutorial : ELRENORMono
{
    [SerializeField] private List<UITutorialBalloon> tutorialBalloons;
    [SerializeField] private LevelBalancing balancingReach;

    private UITutorialBalloon currentBalloon;

    [SerializeField] private MainScreenController mainScreenController;

    private int count;

    private bool tutorialPlaying;

    private static string HomeScreenTutorialPref = "HomeScreenTutor";
    [SerializeField] private float balloonDelay = 0.3f;

    [SerializeField] private float startDelay;
    // Start is called before the first frame update
    void Start()
    {
        bool shouldShow = ShouldShow();
        if (!shouldShow) return;

        // The flag is saved before any balloon opens, so leaving in the middle of the tutorial
        // still counts as shown.
        PlayerData.SaveInt(HomeScreenTutorialPref + balancingReach.levelNumber, 1);
        currentBalloon = tutorialBalloons[0];
        CustomInvoke.Invoke(this, () => currentBalloon.Init(Click), startDelay);
        tutorialPlaying = true;
        mainScreenController.SetInteractableChaptersControl(false, true);
    }

    private void Click()
    {
        currentBalloon.Close();
        count++;

        if (tutorialBalloons.Count - 1 < count) return;

        StartCoroutine(OpenNextBalloon());
    }

    private IEnumerator OpenNextBalloon()
    {
        currentBalloon = tutorialBalloons[count];

        // With three balloons, the second click sets count to 2, opens index 2 and clears
        // tutorialPlaying; the third click makes count 3 and stops at the bounds check in Click.
        if (tutorialBalloons.Count - 1 <= count)
        {
            tutorialPlaying = false;
        }
        yield return new WaitForSeconds(balloonDelay);

        currentBalloon.Init(Click);
    }

    public bool TutorialPlaying()
    {
        return tutorialPlaying;
    }

    public void SetTutorialPlaying(bool playing)
    {
        this.tutorialPlaying = playing;
    }

    public bool ShouldShow()
    {
        bool result = ScoreSystem.GetLevelResult(balancingReach) is object;
        bool toShow = PlayerData.LoadInt(HomeScreenTutorialPref + balancingReach.levelNumber, 0) > 0;
        return result && !toShow;
    }

    public void CloseLastTutorial()
    {
        if (currentBalloon != null)
        {
            currentBalloon.Close();
        }

        mainScreenController.SetInteractableChaptersControl(true, true);
    }


}
