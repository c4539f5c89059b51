/*
 * Pauses the in-game cinematic scene, without shifting it, while the hint balloon is shown, and
 * resumes it after the base Close.
 */
using ELRENOR;

public class TrayHintBalloon : Balloon {
    public override void ChangeBalloonDisplayedSprite(UnityEngine.Sprite newSprite) {
    }

    private void OnEnable()
    {
        InGameCinematicSceneLoader.Instance.PauseSceneWithoutShift(true);
    }

    public override void Close(bool isForced = false)
    {
        base.Close(isForced);

        InGameCinematicSceneLoader.Instance.PauseSceneWithoutShift(false);
    }
}
