using UnityEngine;

/// <summary>
/// Animator state of a mini-game. MiniGameWindow.BaseInit gives the window to every state of its
/// gameplay animator, which then reads it as _context.
/// </summary>
public abstract class BaseMinigameState<T> : StateMachineBehaviour where T : MiniGameWindow
{
	protected T _context;

	public void SetContext(T context)
	{
		_context = context;
	}
}
