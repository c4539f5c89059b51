namespace ELRENOR
{
    /// <summary>
    /// A float kept in the current profile's PlayerData.
    /// </summary>
    public class SavedFloat : SavedPlayerData<float>
    {
        public SavedFloat(string key, float defaultValue) : base(key, defaultValue, PlayerData.SaveFloat, PlayerData.LoadFloat) { }
    }
}
