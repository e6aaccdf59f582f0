/*
 * Static helpers that read typed values from the application's appSettings and that read or write
 * values under registry keys. The appSettings readers give back the caller's default when a key is
 * missing, empty, or fails to parse. The registry readers check their arguments and throw on a
 * null key or an empty name. They return the default when a value is missing or cannot be
 * converted to the wanted type. The registry-key openers return keys the caller must close.
 * CreateAndSetRegistryKey also closes the key it was given.
 */
using System;
using System.Drawing;
using System.Globalization;
using Microsoft.Win32;

namespace Allemex.Utilities {
    public static class ApplicationSettings {

        // NOT appsettings https://msdn.microsoft.com/en-us/library/davy4tc2(v=vs.110).aspx
        public static void CreateAndSetRegistryKey(RegistryKey registryKey, string subKey, string subKeyName, object subKeyValue)
        {
            if (registryKey == null) {
                throw new ArgumentNullException("registryKey");
            }

            if (subKey == null) {
                throw new ArgumentNullException("subKey");
            }

            if (subKey.Length == 0) {
                throw new ArgumentOutOfRangeException("subKey");
            }

            if (subKeyName == null) {
                throw new ArgumentNullException("subKeyName");
            }

            if (subKeyName.Length == 0) {
                throw new ArgumentOutOfRangeException("subKeyName");
            }

            // CreateSubKey opens the subkey if it exists, or creates it, for writing.
            RegistryKey rk = registryKey.CreateSubKey(subKey);
            if (rk != null) {
                rk.SetValue(subKeyName, subKeyValue);
                rk.Close();
                // The caller's key is closed as well, but only when the subkey could be opened.
                // Callers must not use it after a successful call.
                registryKey.Close();
            }
        }

        public static bool GetAppSettingAsBoolean(string keyName, bool defaultValue)
        {
            string keyValue = System.Configuration.ConfigurationManager.AppSettings[keyName];
            if ((keyValue != null) && (keyValue.Length > 0)) {
                try {
                    // "true" or "False" in any letter case parses. Text such as "yes" or "1"
                    // throws FormatException and yields the default.
                    return Convert.ToBoolean(keyValue, System.Globalization.CultureInfo.InvariantCulture);
                } catch (NullReferenceException) {
                    // error reading, default
                } catch (FormatException) {
                    // error reading, default
                }
            }

            return defaultValue;
        }

        public static Color GetAppSettingAsColor(string keyName, Color defaultValue)
        {
            string keyValue = System.Configuration.ConfigurationManager.AppSettings[keyName];
            if ((keyValue != null) && (keyValue.Length > 0)) {
                // A leading '#' is dropped only when something follows it. A lone "#" keeps length
                // 1 and falls back to the default.
                if ((keyValue.Length > 1) && (keyValue[0] == '#')) {
                    keyValue = keyValue.Substring(1);
                }

                // Only six hex digits are read. "#FF8000" gives red 255, green 128 and blue 0 with
                // full alpha, while "F80" or "FF8000AA" return the default.
                if (keyValue.Length == 6) {
                    try {
                        int red = int.Parse(keyValue.Substring(0, 2), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture);
                        int green = int.Parse(keyValue.Substring(2, 2), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture);
                        int blue = int.Parse(keyValue.Substring(4, 2), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture);

                        return Color.FromArgb(red, green, blue);
                    } catch (FormatException) {
                        // error reading, default
                    }
                }
            }

            return defaultValue;
        }

        public static int GetAppSettingAsInteger(string keyName, int defaultValue)
        {
            string keyValue = System.Configuration.ConfigurationManager.AppSettings[keyName];
            if ((keyValue != null) && (keyValue.Length > 0)) {
                try {
                    // "42" gives 42. "abc" throws FormatException, and "99999999999" throws
                    // OverflowException, and both return the default.
                    return Convert.ToInt32(keyValue, System.Globalization.CultureInfo.InvariantCulture);
                } catch (FormatException) {
                } catch (OverflowException) {
                }
            }

            return defaultValue;
        }

        public static string[] GetAppSettingAsArray(string keyName, char delimiter)
        {
            string[] splitStrings = new string[0];

            string keyValue = System.Configuration.ConfigurationManager.AppSettings[keyName];
            // A missing or empty setting gives null, not an empty array.
            if (keyValue == null || keyValue.Length == 0) {
                return null;
            }

            // Line breaks and tabs are removed first, so a value spread over several lines in the
            // config file splits like a single line.
            keyValue = keyValue.Replace("\n", "");
            keyValue = keyValue.Replace("\r", "");
            keyValue = keyValue.Replace("\t", "");
            // With ',' as the delimiter, "a, b,\n c" becomes "a", "b" and "c" after trimming.
            // Empty pieces stay, so "a,,b" gives three entries.
            splitStrings = keyValue.Split(new char[] { delimiter });

            for (int nNdx = 0; nNdx < splitStrings.Length; nNdx++) {
                splitStrings[nNdx] = splitStrings[nNdx].Trim();
            }

            return splitStrings;
        }

        /// <summary>
        /// Gets the contents of AppSettings
        /// </summary>
        /// <param name="keyName">key name for value</param>
        /// <param name="defaultValue">default value to return if key is missing</param>
        /// <returns>value from key, or default value if key is missing</returns>
        public static string GetAppSettingValue(string keyName, string defaultValue)
        {
            var result = System.Configuration.ConfigurationManager.AppSettings[keyName];
            // Only a missing key uses the default. A key present with an empty value returns the
            // empty string.
            if (result == null)
                return defaultValue;
            return result;
        }


        public static RegistryKey OpenRegistryKey(RegistryKey registryKey, string subKey, bool createIfNotFound)
        {
            if (registryKey == null) {
                throw new ArgumentNullException("registryKey");
            }

            if (subKey == null) {
                throw new ArgumentNullException("subKey");
            }

            if (subKey.Length == 0) {
                throw new ArgumentOutOfRangeException("subKey");
            }

            // Opens the subkey for writing, creating it if needed. The caller owns and must close
            // the key returned.
            if (createIfNotFound) {
                return registryKey.CreateSubKey(subKey);
            }

            // Opens the subkey for writing, or returns null when it does not exist.
            return registryKey.OpenSubKey(subKey, true);
        }

        public static string GetRegistryStringValue(RegistryKey registryKey, string key, string defaultValue)
        {
            if (registryKey == null) {
                throw new ArgumentNullException("registryKey");
            }

            if (key == null) {
                throw new ArgumentNullException("key");
            }

            if (key.Length == 0) {
                throw new ArgumentOutOfRangeException("key");
            }

            try {
                // A missing value returns the default. A non-string value such as a DWORD or a
                // multi-string array fails the cast and also returns the default.
                return (string)registryKey.GetValue(key, defaultValue);
            } catch (InvalidCastException) {
                return defaultValue;
            } catch (FormatException) {
                return defaultValue;
            }
        }

        public static int GetRegistryInt32Value(RegistryKey registryKey, string key, int defaultValue)
        {
            if (registryKey == null) {
                throw new ArgumentNullException("registryKey");
            }

            if (key == null) {
                throw new ArgumentNullException("key");
            }

            if (key.Length == 0) {
                throw new ArgumentOutOfRangeException("key");
            }

            try {
                object val = registryKey.GetValue(key);
                if (val == null) {
                    return defaultValue;
                }

                // A DWORD converts directly and a string like "12" is parsed. A QWORD above the
                // Int32 range overflows, and binary data fails the cast. Both return the default.
                return Convert.ToInt32(val, System.Globalization.CultureInfo.InvariantCulture);
            } catch (InvalidCastException) {
                return defaultValue;
            } catch (FormatException) {
                return defaultValue;
            } catch (OverflowException) {
                return defaultValue;
            }
        }

        public static short GetRegistryInt16Value(RegistryKey registryKey, string key, short defaultValue)
        {
            if (registryKey == null) {
                throw new ArgumentNullException("registryKey");
            }

            if (key == null) {
                throw new ArgumentNullException("key");
            }

            if (key.Length == 0) {
                throw new ArgumentOutOfRangeException("key");
            }

            try {
                object val = registryKey.GetValue(key);
                if (val == null) {
                    return defaultValue;
                }

                // Same rules as the Int32 reader. A DWORD of 40000 is out of the Int16 range and
                // returns the default.
                return Convert.ToInt16(val, System.Globalization.CultureInfo.InvariantCulture);
            } catch (InvalidCastException) {
                return defaultValue;
            } catch (FormatException) {
                return defaultValue;
            } catch (OverflowException) {
                return defaultValue;
            }
        }

        public static bool GetRegistryBoolValue(RegistryKey registryKey, string key, bool defaultValue)
        {
            if (registryKey == null) {
                throw new ArgumentNullException("registryKey");
            }

            if (key == null) {
                throw new ArgumentNullException("key");
            }

            if (key.Length == 0) {
                throw new ArgumentOutOfRangeException("key");
            }

            try {
                object val = registryKey.GetValue(key);
                if (val == null) {
                    return defaultValue;
                }

                // A numeric value gives false for zero and true otherwise. A string must be "true"
                // or "false", so "1" as text returns the default.
                return Convert.ToBoolean(val, System.Globalization.CultureInfo.InvariantCulture);
            } catch (InvalidCastException) {
                return defaultValue;
            } catch (FormatException) {
                return defaultValue;
            }
        }
	
        public static object GetRegistryKeyValue(RegistryKey registryKey, string subKey, string keyName)
        {
			if (registryKey == null) {
                throw new ArgumentNullException("registryKey");
            }

            if (subKey == null) {
                throw new ArgumentNullException("subKey");
            }

            if (subKey.Length == 0) {
                throw new ArgumentOutOfRangeException("subKey");
            }

            if (keyName == null) {
                throw new ArgumentNullException("keyName");
            }

            if (keyName.Length == 0) {
                throw new ArgumentOutOfRangeException("keyName");
            }

            // The subkey is opened read-only and closed when this block ends. The caller's key
            // stays open.
            using (RegistryKey rk = registryKey.OpenSubKey(subKey, false)) {
                if (rk != null) {
                    return rk.GetValue(keyName);
                }
            }

            // Null when the subkey is missing. The GetValue call above also gives null when the
            // subkey exists but has no value of that name.
            return null;
        }
    }
}
