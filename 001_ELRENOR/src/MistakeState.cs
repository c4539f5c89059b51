/*
 * Mistake reaction: the character faces along Vector3.back and plays the mistake trigger, but only
 * when no state is queued, and the state can be interrupted.
 */
using UnityEngine;


public class MistakeState : CharacterState
{
	public MistakeState()
    {
        
	}

	public override void begin()
	{
		base.begin();
		_context.SetLookAt( _context.transform.position + Vector3.back, false );
		
		if(_context.StateQueueCount() > 0)
			return;
		
		_context.Character.AnimatorSetTrigger("mistake");
	}

    public override void OnDeselected() { }

    public override void OnSelected() { }

    public override bool IsInteruptible()
	{
		return true;
	}
}
