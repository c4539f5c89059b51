/// <summary>
/// Payload of lootToInventory: the loot received and the inventory slot it filled.
/// </summary>
public class LootAndInventorySlot
{
    public LootObject loot;
    public Inventory.Slot slot;
}
