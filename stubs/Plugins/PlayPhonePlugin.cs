// Stands in for the PlayPhone plugin: the end of its session tracking is logged.
using UnityEngine;

namespace PlayPhone
{
    public static class Plugin
    {
        public static void DecrementTracking()
        {
            Debug.Log("PlayPhone: tracking decremented");
        }
    }
}
