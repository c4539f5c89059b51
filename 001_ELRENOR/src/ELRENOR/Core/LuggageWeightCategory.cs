namespace ELRENOR.Core
{
    /// <summary>
    /// Weight classes of luggage, lightest first; Weight adds a 0..1 fraction to the value.
    /// </summary>
    public enum LuggageWeightCategory
    {
        Light = 0,
        Medium = 1,
        Heavy = 2
    }
}
