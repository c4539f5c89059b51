using UnityEngine;

/// <summary>
/// A base class for ItemButtons that load a result for the Hero to do.
/// Derived classes are ProductButton and RestockButton.
/// </summary>
public abstract class ItemButtonWithResult : ItemButton
{
    /// <summary>
    /// Service executed when the hero finishes working on the button.
    /// </summary>
    public abstract ServiceResult result { get; }
}
