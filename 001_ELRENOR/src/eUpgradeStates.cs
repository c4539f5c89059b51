/// <summary>
/// Saved state of a shop upgrade entry ("Shop_Item_State" + index): not yet unlocked, unlocked but
/// not yet shown, then shown as a new unlock.
/// </summary>
public enum eUpgradeStates
{
    NotUnlocked,
    ReadyToUnlock,
    NewUnlock
}
