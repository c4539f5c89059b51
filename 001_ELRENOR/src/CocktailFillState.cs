/// <summary>
/// Animator state base bound to the cocktail fill window.
/// </summary>
public class CocktailFillState : BaseMinigameState<CocktailFillMinigameWindow>
{
}
