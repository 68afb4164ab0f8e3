/*
 * Stores named settings as string values under one subkey of HKEY_LOCAL_MACHINE and converts them
 * to and from ints, longs and dates. Every operation opens the key through CreateSubKey, so a
 * missing key is created instead of causing a failure. Reads and writes catch exceptions and log a
 * warning. As a result, a failed read looks the same as a missing value: -1 for numbers, null for
 * strings and DateTime.MinValue for dates. GetCount exposes the number of values under the key.
 */
using System;
using System.Globalization;
using Microsoft.Win32;

namespace Albeno.Pos.Configuration
{
    internal class RegistrySystemConfigurationManager : ISystemConfigurationManager, IConfigurationEntryCounter
    {
        /// <summary>
        /// Subkey path relative to HKEY_LOCAL_MACHINE; each operation reopens it.
        /// </summary>
        private readonly string path;

        public RegistrySystemConfigurationManager(string path)
        {
            this.path = path;
        }

        /// <summary>
        /// Returns -1 both for a missing value and for a stored "-1". Non-numeric text makes
        /// Convert.ToInt32 throw, because that call sits outside GetValue's try block.
        /// </summary>
        public int GetInt32(string name)
        {
            int value = -1;

            string regValue = this.GetValue(name);

            if (regValue != null)
            {
                value = Convert.ToInt32(regValue);
            }

            return (value);
        }

        public void SetInt32(string name, int value)
        {
            // The invariant culture gives plain digits with a minus sign, so 42 is stored as "42".
            this.SetValue(name, value.ToString(CultureInfo.InvariantCulture));
        }

        public long GetInt64(string name)
        {
            long value = -1;

            string regValue = this.GetValue(name);

            if (regValue != null)
            {
                value = Convert.ToInt64(regValue);
            }

            return (value);
        }

        public void SetInt64(string name, long value)
        {
            // Unlike SetInt32, this formats with the current culture.
            this.SetValue(name, value.ToString());
        }

        public string GetString(string name)
        {
            return (this.GetValue(name));
        }

        public void SetString(string name, string value)
        {
            this.SetValue(name, value);
        }

        /// <summary>
        /// Parses with Convert.ToDateTime under the current culture's rules; a missing or
        /// unreadable value gives DateTime.MinValue.
        /// </summary>
        public DateTime GetDateTime(string name)
        {
            DateTime value = DateTime.MinValue;

            string regValue = this.GetValue(name);

            if (regValue != null)
            {
                value = Convert.ToDateTime(regValue);
            }

            return (value);
        }

        public void SetDateTime(string name, DateTime value)
        {
            // The date part is dot-separated with a literal T before the time; milliseconds and
            // any offset are dropped.
            this.SetValue(name, value.ToString("yyyy.MM.ddTHH:mm:ss"));
        }
       
        /// <summary>
        /// Deletes one named value if it exists and otherwise only logs a warning. Any registry
        /// error is logged and swallowed.
        /// </summary>
        public void RemoveTag(string nameTag)
        {
            bool containsKey = false;
            
            try
            {
                RegistryKey key = this.GetKey();
                string[] valuenames = key.GetValueNames();
                foreach (string valuename in valuenames)
                {
                    // The == comparison is ordinal and case-sensitive, so a name that differs only
                    // in case counts as absent.
                    if (nameTag == valuename)
                    {
                        containsKey = true;
                        break;
                    }
                }
                if (containsKey)
                {
                    // DeleteValue throws for a missing name, and the scan above avoids that case.
                    key.DeleteValue(nameTag);
                }
                else
                {
                    Logger.Log.Warn(string.Format("Cannot remove registry values from \\HKLM\\{0}. nameTag parameter={1}", this.path, nameTag ));
                }
                key.Close();
            }
            catch (Exception ex)
            {
                Logger.Log.Warn(string.Format("Cannot clear registry values from \\HKLM\\{0}.", this.path), ex);
            }
        }

        /// <summary>
        /// Deletes every value under the key but keeps the key itself. A failure partway through
        /// leaves the remaining values in place and is only logged.
        /// </summary>
        public void Clear()
        {
            try
            {
                RegistryKey registryKey = this.GetKey();
                string[] valueNames = registryKey.GetValueNames();

                foreach (string valueName in valueNames)
                {
                    registryKey.DeleteValue(valueName);
                }

                registryKey.Close();
            }
            catch (Exception ex)
            {
                Logger.Log.Warn(string.Format("Cannot clear registry values from \\HKLM\\{0}.", this.path), ex);
            }
        }

        /// <summary>
        /// Counts values, not subkeys, and a missing key is created empty and reads as 0. Unlike
        /// the other members, errors here propagate to the caller.
        /// </summary>
        public int GetCount()
        {
            return (this.GetKey().ValueCount);
        }

        /// <summary>
        /// CreateSubKey opens the key writable and creates it when missing, so even a read can
        /// create the key.
        /// </summary>
        private RegistryKey GetKey()
        {
            return (Registry.LocalMachine.CreateSubKey(this.path));
        }

        /// <summary>
        /// Returns the stored object's ToString text, or null when the value is absent or any
        /// exception is logged.
        /// </summary>
        private string GetValue(string name)
        {
            try
            {
                RegistryKey registryKey = this.GetKey();
                object value = registryKey.GetValue(name);

                if (value != null)
                {
                    return (value.ToString());
                }

                registryKey.Close();
            }
            catch (Exception ex)
            {
                Logger.Log.Warn(string.Format("Cannot get registry value \\HKLM\\{0}\\{1}.", this.path, name), ex);
            }

            return (null);
        }

        /// <summary>
        /// Writes every value as a string; failures are logged, not thrown.
        /// </summary>
        private void SetValue(string name, string value)
        {
            try
            {
                RegistryKey registryKey = this.GetKey();

                registryKey.SetValue(name, value);
                registryKey.Close();
            }
            catch (Exception ex)
            {
                Logger.Log.Warn(string.Format("Cannot set registry value \\HKLM\\{0}\\{1}.", this.path, name), ex);
            }
        }

        /// <summary>
        /// The registry key already stands for one domain, so the value is kept under it.
        /// </summary>
        public void SetValueCustom(string name, string value, int type)
        {
            // The type argument is ignored, so this behaves exactly like SetString.
            this.SetValue(name, value);
        }
    }
}
