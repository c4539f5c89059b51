// Stand-in for Steamworks.NET (namespace Steamworks): the types and calls the game's SteamSocial names. No Steam
// client runs here: every request fails, no stat or achievement is read, and no callback ever comes.
using System;

namespace Steamworks
{
    public enum EResult
    {
        k_EResultOK,
        k_EResultInvalidParam
    }

    public struct CGameID
    {
        public ulong m_GameID;

        public CGameID(uint nAppID)
        {
            m_GameID = nAppID;
        }

        public static explicit operator ulong(CGameID that)
        {
            return that.m_GameID;
        }
    }

    public struct UserStatsReceived_t
    {
        public ulong m_nGameID;
        public EResult m_eResult;
    }

    public struct UserStatsStored_t
    {
        public ulong m_nGameID;
        public EResult m_eResult;
    }

    public struct UserAchievementStored_t
    {
        public ulong m_nGameID;
        public string m_rgchAchievementName;
        public uint m_nCurProgress;
        public uint m_nMaxProgress;
    }

    public struct GameOverlayActivated_t
    {
        public byte m_bActive;
    }

    // keeps its handler; without a Steam client nothing is ever dispatched to it
    public class Callback<T>
    {
        public delegate void DispatchDelegate(T param);

        readonly DispatchDelegate m_Func;

        Callback(DispatchDelegate func)
        {
            m_Func = func;
        }

        public static Callback<T> Create(DispatchDelegate func)
        {
            return new Callback<T>(func);
        }
    }

    public static class SteamAPI
    {
        public static void RunCallbacks()
        {
        }
    }

    public static class SteamUtils
    {
        /// <summary>
        /// Fixed at 0 here; Steamworks.NET returns the running game's app ID.
        /// </summary>
        public static uint GetAppID()
        {
            return 0;
        }
    }

    public static class SteamFriends
    {
        /// <summary>
        /// Always empty here; Steamworks.NET gives the signed-in user's display name.
        /// </summary>
        public static string GetPersonaName()
        {
            return string.Empty;
        }
    }

    public static class SteamUserStats
    {
        public static bool RequestCurrentStats()
        {
            return false;
        }

        public static bool GetStat(string pchName, out int pData)
        {
            pData = 0;
            return false;
        }

        public static bool SetStat(string pchName, int nData)
        {
            return false;
        }

        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            pbAchieved = false;
            return false;
        }

        public static bool SetAchievement(string pchName)
        {
            return false;
        }

        public static string GetAchievementDisplayAttribute(string pchName, string pchKey)
        {
            return string.Empty;
        }

        public static bool StoreStats()
        {
            return false;
        }

        public static bool ResetAllStats(bool bAchievementsToo)
        {
            return false;
        }
    }
}
