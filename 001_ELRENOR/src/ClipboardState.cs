/// <summary>
/// Abstract animator state base bound to the clipboard mini-game window.
/// </summary>
internal abstract class ClipboardState : BaseMinigameState<ClipboardMinigameWindow>
{
}
