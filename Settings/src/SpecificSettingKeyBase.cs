/*
 * Alternative base for settings that keep their details as separate values inside their own
 * subkey. A detail Width of a setting named Foo is stored as value Width under the key
 * RegistryKey\Foo, not as FooWidth in the shared key. Registry.SetValue creates the subkey when it
 * is missing, so the first write needs no setup.
 */
using log4net;
using System;
using Microsoft.Win32;

namespace Settings
{
    public abstract class SpecificSettingKeyBase : SpecificSettingBase
    {
        /// <summary>
        /// These members hide rather than override the base ones, so inherited helpers such as
        /// GetRegistryValue keep the flat layout. Conversion failures are not caught here; an
        /// absent subkey, which Registry.GetValue reads as null, yields the default.
        /// </summary>
        protected T GetRegistryValueSpecialization<T>(T defaultValue, string specialization)
        {
            // E.g. detail Width of setting Foo reads value Width under RegistryKey\Foo; a missing
            // value yields defaultValue directly, and a stored DWORD 1 read as bool converts to
            // true.
            return (T)Convert.ChangeType(Registry.GetValue(RegistryKey + @"\" + SettingName, specialization, defaultValue) ?? defaultValue, typeof(T));
        }

        protected bool RegistryKeyExists(string specialization)
        {
            // Compared against null, so a missing subkey and a missing value both count as absent.
            return Registry.GetValue(RegistryKey + @"\" + SettingName, specialization, null) != null;
        }

        protected void SetRegistryKeyValue<T>(T registryValue, string specialization)
        {
            // Same static-type dispatch as the base: bool and int become REG_DWORD, string becomes
            // REG_SZ and byte[] becomes REG_BINARY.
            if (typeof(T).Equals(typeof(bool)) ||
                typeof(T).Equals(typeof(int)))
            {
                m_Logger.Debug(string.Format("Updating {0}\\{1} to value {2}", SettingName, specialization, registryValue));

                Registry.SetValue(RegistryKey + @"\" + SettingName, specialization, registryValue, RegistryValueKind.DWord);
            }
            else if (typeof(T).Equals(typeof(string)))
            {
                m_Logger.Debug(string.Format("Updating {0}\\{1} to value {2}", SettingName, specialization, registryValue));

                Registry.SetValue(RegistryKey + @"\" + SettingName, specialization, registryValue, RegistryValueKind.String);
            }
            else if (typeof(T).Equals(typeof(byte[])))
            {
                m_Logger.Debug(string.Format("Updating {0}\\{1} to value {2}", SettingName, specialization, registryValue));

                Registry.SetValue(RegistryKey + @"\" + SettingName, specialization, registryValue, RegistryValueKind.Binary);
            }
            else
            {
                throw new NotSupportedException(string.Format("This setting does not support type: {0}", typeof(T)));
            }
        }

        protected virtual void DeleteRegistryKeyValue(string specialization)
        {
            if (RegistryKeyExists(specialization))
            {
                // Opens the setting's own subkey writable; the subkey itself stays in place even
                // when its last value is deleted.
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(SubKey + @"\" + SettingName, true))
                {
                    if (key != null)
                    {
                        key.DeleteValue(specialization);
                    }
                }
            }
        }
    }
}
