// Stand-in for Steamworks.NET's SteamManager script: no Steam client runs here, so Steam is never initialized
// and the game keeps to its local achievements.
public class SteamManager
{
    public static bool Initialized
    {
        get { return false; }
    }
}
