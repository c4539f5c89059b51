/*
 * Click handler that skips the base ProductButton click, only broadcasting two events and playing
 * the click sound.
 */
using ELRENOR;

public class Phone : ProductButton
{
    public override void OnClicked()
    {
        GameEventSystem.Events.OnAnyGamebuttonClick.Invoke(this);
        OnClickedSFX();
        GameEventSystem.Events.gameButtonClicked.Invoke(this);
    }
}
