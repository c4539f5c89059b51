using System;
using System.Collections.Generic;

namespace SettingsMenu
{
    /// <summary>
    /// One block of the credits: the localization key of its heading and the names listed under it.
    /// </summary>
    [Serializable]
    public class CreditInfo
    {
        public string CreditLocaKey;
        public List<string> Names = new List<string>();
    }
}
