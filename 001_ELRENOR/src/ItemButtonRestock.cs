/// <summary>
/// Payload of restockCount: the restocked button and how many items it really gained.
/// </summary>
public class ItemButtonRestock
{
    public ItemButton button;
    public int count;
}
