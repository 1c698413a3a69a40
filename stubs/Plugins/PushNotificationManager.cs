// Stands in for the GCM push-notification plugin: registering yields an id made from the sender and the device; nothing is delivered.
using UnityEngine;

public static class PushNotificationManager
{
    private static string _senderId;
    private static string _registrationId = string.Empty;

    public static void Initialize(string appId, string senderId)
    {
        _senderId = senderId;
    }

    public static void RegisterForPushNotifications()
    {
        _registrationId = _senderId + ":" + DeviceUtility.DeviceUtilityManager.GetDeviceAndroidId();
        Debug.Log("Push notifications: registered as " + _registrationId);
    }

    public static string GetGcmRegistrationId()
    {
        return _registrationId;
    }
}
