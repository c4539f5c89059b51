namespace ELRENOR
{
    /// <summary>
    /// A bool kept in the current profile's PlayerData, as 1 or 0.
    /// </summary>
    public class SavedBool : SavedPlayerData<bool>
    {
        public SavedBool(string key, bool defaultValue) : base(key, defaultValue, Save, Load) { }

        static void Save(string key, bool value)
        {
            PlayerData.SaveInt(key, value ? 1 : 0);
        }

        static bool Load(string key, bool defaultValue)
        {
            return PlayerData.LoadInt(key, defaultValue ? 1 : 0) != 0;
        }
    }
}
