/*
 * Base for tracker assets. Init stores the owning objective before the subclass setup runs. End
 * shuts the tracker down before passing the result to that owner.
 */
using UnityEngine;

public abstract class DataObjectiveTracker : ScriptableObject
{
	protected DataObjective owner;
	public virtual int MaxCount
	{
		get
		{
			return 0;
		}
	}
	protected void End(bool success)
	{
		this.ShutDown();
		this.owner.End(success);
	}
	protected abstract void InitInternal();
	public abstract void ShutDown();
	public void Init(DataObjective dataObjective)
	{
		this.owner = dataObjective;
		this.InitInternal();
	}
}
