namespace ELRENOR
{
    /// <summary>
    /// A string kept in the current profile's PlayerData.
    /// </summary>
    public class SavedString : SavedPlayerData<string>
    {
        public SavedString(string key, string defaultValue) : base(key, defaultValue, PlayerData.SaveString, PlayerData.LoadString) { }
    }
}
