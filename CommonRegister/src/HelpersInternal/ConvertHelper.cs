using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace CommonRegister.HelpersInternal
{
    /// <summary>
    /// The machine id sent to the account API, and the log-on data kept as JSON values under
    /// HKEY_CURRENT_USER\Software\CommonRegister.
    /// </summary>
    static class ConvertHelper
    {
        private const string RegistryPath = @"Software\CommonRegister";

        /// <summary>
        /// A stable id of this PC: a GUID made from the MD5 of its name.
        /// </summary>
        internal static string GetComputerUUID()
        {
            var hash = MD5.HashData(Encoding.UTF8.GetBytes(Environment.MachineName.ToUpperInvariant()));
            return new Guid(hash).ToString().ToUpperInvariant();
        }

        internal static T GetRegisterInfo<T>(string key) where T : class
        {
            using (var regKey = Registry.CurrentUser.OpenSubKey(RegistryPath))
            {
                var json = regKey?.GetValue(key) as string;
                return json == null ? null : JsonConvert.DeserializeObject<T>(json);
            }
        }

        internal static void UpdateRegisterInfo(object value, string key)
        {
            using (var regKey = Registry.CurrentUser.CreateSubKey(RegistryPath))
            {
                regKey.SetValue(key, JsonConvert.SerializeObject(value));
            }
        }

        internal static void DeleteRegistryData(List<string> keys)
        {
            using (var regKey = Registry.CurrentUser.OpenSubKey(RegistryPath, true))
            {
                if (regKey == null)
                {
                    return;
                }
                foreach (var key in keys)
                {
                    regKey.DeleteValue(key, false);
                }
            }
        }
    }
}
