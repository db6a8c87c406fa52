// Stand-in for the Steam client and Steamworks.NET: the client counts as running, and the
// achievements that are set are kept in memory. It is a sign-in and platform service, so nothing
// more.
using System.Collections.Generic;
using UnityEngine;

public class SteamManager : MonoBehaviour
{
    public static bool Initialized => true;
}

namespace Steamworks
{
    public static class SteamUserStats
    {
        static readonly HashSet<string> achieved = new HashSet<string>();

        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            pbAchieved = achieved.Contains(pchName);
            return true;
        }

        public static bool SetAchievement(string pchName) => achieved.Add(pchName) || true;

        public static bool StoreStats() => true;

        internal static void Reset() => achieved.Clear();
    }
}
