/// <summary>
/// Stores the float bonus in the static ScoreSystem.MinigameBonusValue, whatever upgradable is
/// passed.
/// </summary>
public class BonusMinigamePoints : BonusWithValue<float>
{
	public override void ApplyToUpgradable(IUpgradable upgradable)
	{
		ScoreSystem.MinigameBonusValue = bonusValue;
	}
}
