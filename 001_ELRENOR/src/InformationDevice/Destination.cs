using UnityEngine;

namespace InformationDevice
{
    /// <summary>
    /// A destination the board can show: its name and its flag.
    /// </summary>
    [System.Serializable]
    public class Destination
    {
        public string name;
        public Sprite flag;
    }
}
