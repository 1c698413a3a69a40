// Stands in for the AppsFlyer install-tracking SDK: the start of tracking is logged.
using UnityEngine;

public static class AppsFlyer
{
    public static void initialize(string devKey, string deviceId)
    {
        Debug.Log("AppsFlyer: tracking device " + deviceId);
    }
}
