using UnityEngine;

/// <summary>
/// A rule applied to each customer when it is given its parameters. The location, the level
/// balancing and the services can each carry one; Customer applies those with the highest
/// priority.
/// </summary>
public abstract class CustomerConstraint : ScriptableObject
{
    public int priority;

    public abstract void FulFill(Customer customer);
}
