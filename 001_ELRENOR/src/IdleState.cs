/*
 * Idle state: the character faces along Vector3.back, and the state can be interrupted at any
 * time.
 */
using ELRENOR;
using UnityEngine;

public class IdleState : CharacterState
{
	public IdleState()
	{}

	public override void begin()
	{
		_context.SetLookAt( _context.transform.position + Vector3.back, false );

        base.begin();
	}
    public override void OnDeselected() { }

    public override void OnSelected() { }

    public override bool IsInteruptible()
	{
		return true;
	}
}
