/*
 * Final customer state: on its first update it raises customerExit, then deactivates and destroys
 * the character's game object.
 */
using ELRENOR;

public class ExitState : CharacterState
{
	public ExitState()
	{}

	public override void begin()
	{
        base.begin();
	}

    public override void OnDeselected() { }

    public override void OnSelected() { }

    public override void update( float deltaTime )
	{
        GameEventSystem.Events.customerExit.Invoke(_context as Customer);

        // Deactivating first hides the object at once, because Unity's Destroy only takes effect
        // at the end of the frame.
        _context.gameObject.SetActive(false);
        UnityEngine.Object.Destroy(_context.gameObject);
    }
}
