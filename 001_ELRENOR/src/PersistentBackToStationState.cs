/// <summary>
/// Returns a persistent customer to its spawn station: the station links it again, the customer
/// faces the first customer point's direction and plays the station's waiting animation, and then
/// ValidateCurrentOrder(0) is called on it.
/// </summary>
public class PersistentBackToStationState : CharacterState
{
	protected PersistentCustomer _customer;

	public PersistentBackToStationState()
	{}

	public override void begin()
	{ 
		_customer = _context as PersistentCustomer;

        _customer.SpawnStation.LinkPersistentCustomer(_customer);
        _customer.SetLookAt(_context.Character.transformCached.position + _customer.SpawnStation.customerPoints[0].WorldDirection, false);
        _customer.SetCurrentWaitingAnimation(_customer.SpawnStation.customerWaitingAnimation);
        _customer.ValidateCurrentOrder(0);
    }

    public override void OnSelected() { }

    public override void OnDeselected() { }
}
