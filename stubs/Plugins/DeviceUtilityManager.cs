// Stands in for the device-id plugin: env DEVICE_ID, else a stable id made from the machine name.
using System;
using System.Security.Cryptography;
using System.Text;

namespace DeviceUtility
{
    public static class DeviceUtilityManager
    {
        public static string GetDeviceAndroidId()
        {
            string id = Environment.GetEnvironmentVariable("DEVICE_ID");
            if (!string.IsNullOrEmpty(id))
            {
                return id;
            }
            // 16 hex digits, the shape of an Android id.
            byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(Environment.MachineName));
            return Convert.ToHexString(hash, 0, 8).ToLowerInvariant();
        }
    }
}
