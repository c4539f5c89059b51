/// <summary>
/// Level data for serving objectives; ServesCount is also the step count.
/// </summary>
public class ServeObjectiveSettings : BaseObjectiveSettings
{
	public Product product;
	public int ServesCount = 4;
	
	public override int GetObjectiveSteps() => ServesCount;
}
