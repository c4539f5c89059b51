/// <summary>
/// Empty base that ties the photo states to PhotoMinigameWindow for BaseInit.
/// </summary>
internal abstract class PhotoMinigameState : BaseMinigameState<PhotoMinigameWindow>
{
}
