using Telranix.SolneVo.Core;
using Microsoft.Win32;
using System.Security.AccessControl;
using System.Security.Principal;

namespace Telranix.SolneVo.Core
{
    /// <summary>
    /// This class helps to manipulate the windows registry.
    /// </summary>
    public static class RegistryHelper
    {
        /// <summary>
        /// gets a value in the registry
        /// </summary>
        /// <param name="regKey">path to the key</param>
        /// <param name="valueName">key to get the value of</param>
        /// <param name="defaultValue">default value, it none (not null) a default value with type object)</param>
        /// <returns>returns the value</returns>
        public static object GetValue(string regKey, string valueName, object defaultValue = null)
        {
            // regKey is relative to HKEY_CURRENT_USER, so "Software\X" becomes
            // "HKEY_CURRENT_USER\Software\X". A missing key gives null, while a missing value in
            // an existing key gives defaultValue.
            return Registry.GetValue(Registry.CurrentUser.Name + @"\" + regKey, valueName, defaultValue);
        }

        /// <summary>
        /// sets a value in the registry
        /// </summary>
        /// <param name="regKey">path to the key</param>
        /// <param name="valueName">key to get the value of</param>
        /// <param name="value">value to set</param>
        public static void SetValue(string regKey, string valueName, object value)
        {
            // Creates the key if it does not exist. The value kind is inferred from the runtime
            // type of value.
            Registry.SetValue(Registry.CurrentUser.Name + @"\" + regKey, valueName, value);
        }

        /// <summary>
        /// sets a value in the registry
        /// </summary>
        /// <param name="regKey">path to the key</param>
        /// <param name="valueName">key to get the value of</param>
        /// <param name="value">value to set</param>
        /// <param name="valueKind">kind of the registry value</param>
        public static void SetValue(string regKey, string valueName, object value, RegistryValueKind valueKind)
        {
            // Use this overload when the registry kind must be stated, not inferred.
            Registry.SetValue(Registry.CurrentUser.Name + @"\" + regKey, valueName, value, valueKind);
        }
    }
}
