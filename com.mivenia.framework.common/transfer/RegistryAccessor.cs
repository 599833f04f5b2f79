using System;
using Microsoft.Win32;

namespace com.mivenia.transfer.tools
{
    /// <summary>
    /// Reads settings below HKEY_CURRENT_USER; a missing key or value gives the default. Values
    /// may be stored as text, as VB's SaveSetting does, or as numbers.
    /// </summary>
    public static class RegistryAccessor
    {
        public static string HKCUReadString(string subKey, string name, string def = null)
        {
            using (var key = Registry.CurrentUser.OpenSubKey(subKey))
            {
                var value = key == null ? null : key.GetValue(name);
                return value == null ? def : value.ToString();
            }
        }

        public static int HKCUReadInt(string subKey, string name, int def)
        {
            int value;
            return int.TryParse(HKCUReadString(subKey, name), out value) ? value : def;
        }

        public static bool HKCUReadBool(string subKey, string name, bool def)
        {
            var value = HKCUReadString(subKey, name);
            bool result;
            int number;
            if (bool.TryParse(value, out result)) return result;
            if (int.TryParse(value, out number)) return number != 0;
            if (string.Equals(value, "Wahr", StringComparison.OrdinalIgnoreCase)) return true;
            if (string.Equals(value, "Falsch", StringComparison.OrdinalIgnoreCase)) return false;
            return def;
        }
    }
}
