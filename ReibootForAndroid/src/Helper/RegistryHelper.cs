using Microsoft.Win32;
using System;
using System.Linq;

namespace ReibootForAndroid.Helper
{
    public enum OtherOpeartionType
    {
        DiscountCode
    }

    /// <summary>
    /// Registry values of the current user, under a key path as the callers give it.
    /// </summary>
    public static class RegistryHelper
    {
        /// <summary>
        /// Where a "don't show again" flag is kept for each operation, as a value named after it.
        /// </summary>
        private const string NeverAccessKey = "ReibootForAndroid\\NeverAccess";

        public static bool IsRegistryExist(RegistryKey root, string keyPath, string subKeyName)
        {
            using (RegistryKey key = root.OpenSubKey(keyPath))
            {
                return key != null && key.GetSubKeyNames().Contains(subKeyName, StringComparer.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// Gives an empty string when the key or the value is missing.
        /// </summary>
        public static string GetRegistryData(RegistryKey root, string keyPath, string valueName)
        {
            using (RegistryKey key = root.OpenSubKey(keyPath))
            {
                object value = key?.GetValue(valueName);
                return value == null ? string.Empty : value.ToString();
            }
        }

        public static void SetRegistryData(RegistryKey root, string keyPath, string valueName, string value)
        {
            using (RegistryKey key = root.CreateSubKey(keyPath))
            {
                key.SetValue(valueName, value);
            }
        }

        public static bool IsNeverAccess<T>(T operation)
        {
            return GetRegistryData(Registry.CurrentUser, NeverAccessKey, operation.ToString()) == "1";
        }
    }
}
