namespace ELRENOR
{
    /// <summary>
    /// Level-design checks an object runs against the shared level-design settings.
    /// </summary>
    public interface ILDSanityCheck
    {
        void LDSanityCheck(LDSharedSettings settings);
    }
}
