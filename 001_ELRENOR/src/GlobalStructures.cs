/// <summary>
/// Values shared across the game's systems.
/// </summary>
public static class GlobalStructures
{
    /// <summary>
    /// Pointer blocker masks for PointerManager.SetBlockTo, on the bits TakeOffPointerManager
    /// lists.
    /// </summary>
    public static class BlockLayers
    {
        public const int Shop = (int)TakeOffPointerManager.eTakeOffBlockedBy.Shop;
    }
}
