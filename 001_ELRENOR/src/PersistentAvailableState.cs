/// <summary>
/// When a persistent customer becomes available, it faces the direction of its spawn station's
/// first customer point and plays that station's waiting animation, and nothing more happens while
/// this state lasts.
/// </summary>
public class PersistentAvailableState : CharacterState
{
	protected PersistentAvailableParam myParams;
	protected PersistentCustomer myCustomer;

	public PersistentAvailableState()
	{}

	public override void begin()
	{ 
        base.begin();

		myParams = baseParam as PersistentAvailableParam;
		myCustomer = _context as PersistentCustomer;

        myCustomer.SetLookAt(_context.Character.transformCached.position + myParams.SpawnStation.customerPoints[0].WorldDirection, false);
        myCustomer.SetCurrentWaitingAnimation(myParams.SpawnStation.customerWaitingAnimation);
    }

    public override void OnSelected() { }

    public override void OnDeselected() { }
}
