namespace InformationDevice
{
    /// <summary>
    /// A boarding time the board can show, as displayed.
    /// </summary>
    [System.Serializable]
    public class BoardTime
    {
        public string timeText;
    }
}
