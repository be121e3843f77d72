/*
 * Returns a per-device 16-byte key that persists across runs: the first call makes random bytes
 * and stores them as lowercase hex under "DeviceKey", and later calls decode the stored hex.
 */
using System;
using System.Security.Cryptography;
using org.ElvoMex.Tools.Internal;

namespace SolreTec.Common.Auth
{
    public static class KeyUtils
    {
        public static byte[] GetDeviceKey()
        {
            var key = DataSaver.Load<string>("DeviceKey", false);
            if (string.IsNullOrEmpty(key))
            {
                key = Convert.ToHexStringLower(RandomNumberGenerator.GetBytes(16));
                DataSaver.Save(key, "DeviceKey", false);
            }
            return Convert.FromHexString(key);
        }
    }
}
